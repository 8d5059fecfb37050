using System;
using System.Windows.Forms;

namespace ConfigEditor {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            // No WinForms SynchronizationContext: under Mono a repository (WCF) call made on the UI
            // thread now and then waits for a continuation posted to it until the call times out.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MDIParent());
        }
    }
}
