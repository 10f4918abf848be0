using System;
using System.Windows.Forms;

namespace mjcheck4
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイント/The main entry point for the application
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
