using System;
using System.Windows.Forms;

namespace Findbuch_Merge
{
    /// <summary>
    /// Starts the form on an STA thread, which Windows Forms and its file dialogs require.
    /// </summary>
    internal sealed class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new MainForm());
        }

    }
}
