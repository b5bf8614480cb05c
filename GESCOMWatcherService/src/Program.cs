/*
 * Entry point that hands one ErpManagerWatcherService instance to the service control manager,
 * which then calls its OnStart and OnStop.
 */
using System.ServiceProcess;
using System.Messaging;
using System.Timers;
using OPI;
using PeldaRa;
using PeldaRa.Configuration;

namespace GESCOMWatcherService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] { new ErpManagerWatcherService() };

            ServiceBase.Run(ServicesToRun);
        }
    }
}
