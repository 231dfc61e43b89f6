/*
 * Entry point that hands a single ProxyService instance to the Windows service control manager
 * through ServiceBase.Run.
 */
using System.ServiceProcess;
using BelreTra.Loger;

namespace BelreTra.ProxyService
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] 
			{ 
				new ProxyService()
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
