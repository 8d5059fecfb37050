using System;
using System.Windows.Forms;

namespace TemplateEditor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. MainForm takes the program's version as its
        /// first argument.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // No WinForms SynchronizationContext: under Mono a repository (WCF) call made on the UI
            // thread now and then waits for a continuation posted to it until the call times out.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(new string[] { Application.ProductVersion }));
        }
    }
}
