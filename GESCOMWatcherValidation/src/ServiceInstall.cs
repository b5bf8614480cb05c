using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Security.Permissions;
using System.IO;

using PeldaRa;
using OPI;

namespace GESCOMWatcherValidation
{
    [System.ComponentModel.RunInstaller(true)]
    public class ServiceInstall : Installer
    {
        //Componement du service
        private string serviceName;

        //Constructeur
        public ServiceInstall()
        {
            try
            {
                //Installer necessaire au fonctionniment du service + spécifié le compte d'execution du service
                var serviceProcessInstaller = new ServiceProcessInstaller
                {
                    Account = ServiceAccount.LocalSystem
                };
                // The service name is read from this executable's own config, so a missing key
                // throws and the catch below passes it on: the installation fails.
                var config = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);

                //Installer du service spécifié le type de démarrage, ainsi que lenom et la description qui seront visible dans les services window.
                var serviceInstaller = new ServiceInstaller
                {
                    StartType = ServiceStartMode.Automatic,
                    ServiceName = serviceName = config.AppSettings.Settings["ServiceName"].Value,
                    DisplayName = config.AppSettings.Settings["DisplayName"].Value,
                    Description = config.AppSettings.Settings["Description"].Value
                };

                //Ajout des Installers aux ServicesInstaller
                Installers.Add(serviceInstaller);
                // The process installer supplies the LocalSystem account that the service
                // installer needs; both must be in Installers for base.Install to register the
                // service.
                Installers.Add(serviceProcessInstaller);


                //Ajout d'un envent handler au service, si tout c'est bien passé, tenter de démarrer le service.
                serviceInstaller.AfterInstall += ServiceInstaller_AfterInstall;

            }
            catch (Exception)
            {
                throw;
            }
        }

        //Demarrage du service
        private void ServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // The service is installed but not started; it is stopped first if already running, so
            // a reinstall restarts it with the new binaries.
            try
            {
                var sc = new ServiceController(serviceName);
                if (sc != null && sc.Status == ServiceControllerStatus.Running && sc.CanStop)
                {
                    sc.Stop();
                }

                sc.Start();
                // A service that fails on start is waited for 30 s at most; the timeout is logged
                // below.
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                sc.Refresh();
            }
            catch (Exception ex)
            {
                // Failures here are logged and swallowed, so a service that does not start never
                // fails the installation.
                LogFileManager.Error("", typeof(ServiceInstall), ex);
            }
        }

        //Evenements declanchés lors des différentes étapes de l'installation du service.
        [SecurityPermission(SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // Logging is set up from the "targetdir" install parameter before any base step,
                // so errors in that step can be logged; the same setup repeats in each install
                // phase.
                string installPath = Path.Combine(Context.Parameters["targetdir"], "Bin");
                var config = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                GESCOMUtility.InitLog4net(installPath, config.FilePath);

                base.Install(stateSaver);
            }
            catch (Exception ex)
            {
                // The exception is logged and passed on, so the framework rolls the install back
                // when base.Install fails.
                LogFileManager.Error("", typeof(ServiceInstall), ex);
                throw;
            }
        }

        public override void Commit(IDictionary savedState)
        {
            try
            {
                string installPath = Path.Combine(Context.Parameters["targetdir"], "Bin");
                var config = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                GESCOMUtility.InitLog4net(installPath, config.FilePath);

                base.Commit(savedState);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(ServiceInstall), ex);
            }
        }

        public override void Rollback(IDictionary savedState)
        {
            try
            {
                string installPath = Path.Combine(Context.Parameters["targetdir"], "Bin");
                var config = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                GESCOMUtility.InitLog4net(installPath, config.FilePath);

                base.Rollback(savedState);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(ServiceInstall), ex);
            }
        }

        /// <summary>
        /// Uninstall follows the same pattern: set up logging, run the base step, log any error and
        /// pass it on.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                string installPath = Path.Combine(Context.Parameters["targetdir"], "Bin");
                var config = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                GESCOMUtility.InitLog4net(installPath, config.FilePath);

                base.Uninstall(savedState);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(ServiceInstall), ex);
                throw;
            }
        }
    }
}
