/*
 * Entry point: hands one GESCOMService instance to ServiceBase.Run, which runs it under the
 * service control manager.
 */
using System.ServiceProcess;

namespace GESCOMService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] servicesToRun = new ServiceBase[] { new GESCOMService() };
            ServiceBase.Run(servicesToRun);
        }
    }
}
