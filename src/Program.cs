/*
 * Starts the Windows Forms application and runs the message loop on a main form kept in a static
 * property so other code can reach it.
 */
using System;
using System.Windows.Forms;
using DASY.UI;

namespace DASY
{
    static class Program
    {
        public static MainForm MainForm
        { get; private set; }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm = new MainForm();
            Application.Run(MainForm);
        }
    }
}
