/*
 * Starts the application on an MTA thread and runs the message loop until FrmMain closes.
 */
using System;
using System.Windows.Forms;

namespace TR3CFManager
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [MTAThread]
        static void Main()
        {
            Application.Run(new FrmMain());
        }
    }
}
