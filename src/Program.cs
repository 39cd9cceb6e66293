using System;
using System.Windows.Forms;

namespace HIDSP15
{
    internal static class Program
    {
        /// <summary>
        /// The start: runs the main window.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
