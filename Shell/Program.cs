using System;
using System.Windows.Forms;

namespace ZENVAREL.Shell
{
    static class Program
    {
        /// <summary>
        /// Starts the program, on the project file given as the first argument when there is one.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (var App = new Composition { ProjectPath = args.Length > 0 ? args[0] : null })
            {
                Application.Run(new MainWindow(App));
            }
        }
    }
}
