/*
 * Starts the configuration tool by enabling visual styles and running the ProxyConfig form on an
 * STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace BelreTra.ProxyConfig
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ProxyConfig());
        }
    }
}
