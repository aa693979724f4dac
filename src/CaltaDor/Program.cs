using System;
using System.Windows.Forms;

namespace CaltaDor
{
    static class Program
    {
        /// <summary>
        /// Opens the main window, first loading the picture named on the command line, if any
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            MainWindow mainWindow = new MainWindow();
            if (args.Length > 0)
                mainWindow.LoadPicture(args[0]);
            Application.Run(mainWindow);
        }
    }
}
