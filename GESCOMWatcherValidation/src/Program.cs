/*
 * Sets up translations for the configured language and log4net from the bin folder's configuration
 * file, then hands one validation service to ServiceBase.Run, which blocks until the service
 * stops.
 */
using PeldaRa;
using PeldaRa.Configuration;
using System.ServiceProcess;

namespace GESCOMWatcherValidation
{
    class Program
    {
        #region :Entry Point:

        static void Main(string[] args)
        {

            OPI.I18n.Init(GescomConfiguration.Instance.Preferences.Langue, GESCOMConst.DefaultLang, GESCOMConst.I18N_FILE, OPI.OPISettings.get("ProductName"));
            GESCOMUtility.InitLog4net(GESCOMConst.BIN_FOLDER, GESCOMConst.BIN_FOLDER + "\\GESCOMWatcherValidation.exe.config");
            ServiceBase[] servicesToRun = new ServiceBase[]
				{
					new GescomWatcherValidationService()
				};
            ServiceBase.Run(servicesToRun);
        }
        #endregion

    }
}
