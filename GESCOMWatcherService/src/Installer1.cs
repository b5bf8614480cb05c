/*
 * Registers the watcher as a Windows service running as LocalSystem, with its names and
 * description taken from the installer assembly's configuration file. During install it registers
 * the service and checks whether the MSMQ runtime library can be loaded. When it cannot, it runs
 * the operating system's component setup tool to add MSMQ, then starts the service and sets its
 * startup type to automatic. Install logs and rethrows any exception so the installation fails,
 * while Uninstall only logs.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using OPI;
using PeldaRa;

namespace GESCOMWatcherService
{
    [System.ComponentModel.RunInstaller(true)]
    public class Installer1 : Installer
    {
        public Installer1()
        {
            InitializeComponent();
        }

        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Used only to probe for the MSMQ runtime library; the handle is freed at once when the
        /// load succeeds.
        /// </summary>
        [DllImport("kernel32", SetLastError = false)]
        static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FreeLibrary(IntPtr hModule);


        public override void Install(System.Collections.IDictionary stateSaver)
        {
            // Logging is set up from the installer assembly's own configuration file before
            // anything else, so that later steps can log.
            string binPath = System.IO.Path.Combine(Context.Parameters["targetdir"], "Bin");
            Configuration fileExeConfig = ConfigurationManager.OpenExeConfiguration(this.GetType().Assembly.Location);
            GESCOMUtility.InitLog4net(binPath, fileExeConfig.FilePath);

            // The base call registers the service with the service control manager. The
            // ServiceController below refers to it by name and is disposed when Install returns.
            base.Install(stateSaver);
            using ServiceController sc = new ServiceController(serviceInstaller1.ServiceName);
            try
            {
                //Check if service Msmq for windows exist
                bool result = false;

                try
                {
                    // A zero handle means the MSMQ runtime library could not be loaded, so result
                    // stays false and the setup tools below run.
                    IntPtr ptrDll = LoadLibrary("Mqrt.dll");
                    if (ptrDll == IntPtr.Zero || ptrDll.ToInt64() == 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                        FreeLibrary(ptrDll);
                    }
                }
                catch (Exception ex)
                {
                    LogFileManager.Error("", typeof(Installer1), ex);
                    result = false;
                }
                if (!result)
                {
                    // A major version below 6 selects the older optional-component tool, which
                    // reads its choices from an answer file; version 6 and above selects ocsetup.
                    if (Environment.OSVersion.Version.Major < 6)//XP or earlier
                    {
                        // on prépare le fichier de réponse
                        string fichRep = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "MSMQAnswer.ans");

                        using (StreamWriter sw = new StreamWriter(fichRep))
                        {
                            sw.WriteLine("[Version]");
                            sw.WriteLine("Signature = \"$Windows NT$\"");
                            sw.WriteLine();

                            sw.WriteLine("[Global]");
                            sw.WriteLine("FreshMode = Custom");
                            sw.WriteLine("MaintenanceMode = RemoveAll");
                            sw.WriteLine("UpgradeMode = UpgradeOnly");
                            sw.WriteLine();

                            sw.WriteLine("[Components]");
                            sw.WriteLine("msmq_Core = ON");
                            sw.WriteLine("msmq_LocalStorage = ON");

                        }

                        using (Process p = new Process())
                        {
                            LogFileManager.Info("Process MSMQ XP or earlier");
                            // WaitForExit blocks the install until the setup tool ends, so MSMQ
                            // setup finishes before the service is started.
                            ProcessStartInfo psi = new ProcessStartInfo("sysocmgr.exe", "/i:sysoc.inf /u:\"" + fichRep + "\"");
                            p.StartInfo = psi;

                            p.Start();
                            p.WaitForExit();
                        }


                    }
                    else//Vista et plus
                    {
                        // The four ocsetup calls pass different package lists. Each runs in its
                        // own try, so an exception from one is logged and the next one still runs.
                        try
                        {
                            LogFileManager.Info("Process MSMQ Vista or later");
                            using (Process p = new Process())
                            {
                                ProcessStartInfo psi = new ProcessStartInfo("ocsetup.exe", "MSMQ-Container;MSMQ-Server /passive");
                                p.StartInfo = psi;

                                p.Start();
                                p.WaitForExit();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogFileManager.Error("", typeof(Installer1), ex);
                        }

                        try
                        {
                            LogFileManager.Info("Process MSMQ 2008 R2");

                            using (Process p = new Process())
                            {
                                ProcessStartInfo psi = new ProcessStartInfo("ocsetup.exe", "MSMQ-Server; /Passive");
                                p.StartInfo = psi;

                                p.Start();
                                p.WaitForExit();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogFileManager.Error("", typeof(Installer1), ex);
                        }

                        try
                        {
                            LogFileManager.Info("Process MSMQ Win8");
                            using (Process p = new Process())
                            {
                                ProcessStartInfo psi = new ProcessStartInfo("ocsetup.exe", "MSMQ-Container;MSMQ-Server /Passive");
                                p.StartInfo = psi;
                                p.Start();
                                p.WaitForExit();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogFileManager.Error("", typeof(Installer1), ex);
                        }

                        try
                        {
                            LogFileManager.Info("Process MSMQ Win 2012");
                            using (Process p = new Process())
                            {
                                ProcessStartInfo psi = new ProcessStartInfo("ocsetup.exe", @"MSMQ;MSMQ-Server;MSMQ-Services  /Passive");
                                p.StartInfo = psi;
                                p.Start();
                                p.WaitForExit();
                            }

                        }
                        catch (Exception ex)
                        {
                            LogFileManager.Error("", typeof(Installer1), ex);
                        }

                    }
                }
                

            // The service is started only after MSMQ has been handled, because OnStart stops the
            // service when it cannot open or create its queue.
            sc.Start();
            using var filingWatcherService = new ServiceControllerExtended.ServiceControllerEx(sc.ServiceName);
            // The startup type is passed as the enum's name string, "Automatic".
            filingWatcherService.StartupType = ServiceStartMode.Automatic.ToString();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(Installer1), ex);
                // Rethrowing lets the install framework see the exception, so the installation
                // fails instead of reporting success.
                throw;
            }
        }

        /// <summary>
        /// Sets up logging the same way as Install, then unregisters the service through the base
        /// call. Any exception is logged and not rethrown.
        /// </summary>
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            try
            {
                string binPath = System.IO.Path.Combine(Context.Parameters["targetdir"], "Bin");
                Configuration fileExeConfig = ConfigurationManager.OpenExeConfiguration(this.GetType().Assembly.Location);
                GESCOMUtility.InitLog4net(binPath, fileExeConfig.FilePath);

                base.Uninstall(savedState);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(Installer1), ex);
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// LocalSystem needs no user name or password, so both are left null. The keys Description,
        /// DisplayName and ServiceName must all be present in the installer assembly's config,
        /// because a missing key gives null and reading Value then throws.
        /// </summary>
        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            serviceInstaller1 = new ServiceInstaller();

            serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;

            Configuration exeConfig = ConfigurationManager.OpenExeConfiguration(this.GetType().Assembly.Location);
            serviceInstaller1.Description = exeConfig.AppSettings.Settings["Description"].Value;
            serviceInstaller1.DisplayName = exeConfig.AppSettings.Settings["DisplayName"].Value;
            serviceInstaller1.ServiceName = exeConfig.AppSettings.Settings["ServiceName"].Value;

            Installers.AddRange(new Installer[] { serviceProcessInstaller1, serviceInstaller1 });
        }
    }
}
