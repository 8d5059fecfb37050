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
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(new string[] { Application.ProductVersion }));
        }
    }
}
