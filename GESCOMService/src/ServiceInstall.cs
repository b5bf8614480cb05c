/*
 * Installer that the .NET install framework picks up through RunInstaller. The constructor
 * registers the service under LocalSystem with automatic start, taking its name, display name and
 * description from the assembly's configuration file. Install stops a running copy, kills the UI
 * and output processes, and stops and deletes a fixed set of other service names with sc.exe, then
 * lets the base class register the service. Commit, Rollback and Uninstall each set up logging
 * under the target Bin folder before calling the base class. The Win32 imports support finding,
 * activating and closing installer windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows;
using Microsoft.Win32;
using PeldaRa;
using OPI;

namespace GESCOMService
{
	[RunInstaller(true)]
    public class ServiceInstall : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Window title that DisplayMessageForVersion2_1_6 uses to find the installer dialog.
        /// </summary>
        public static string InstallTitle = "SyviRio ERP Manager";

        #region Using DLLimport
        /// <summary>
        /// SendMessage, FindWindowEx, SetActiveWindow and FindWindow are used together to locate a
        /// dialog's Cancel button and click it.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetActiveWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

        private string installPath = String.Empty;

        /// <summary>
        /// Enumeration of possible states of windows
        /// </summary>
        private enum ShowWindowCommands
        {
            /// <summary>
            /// Hide the window, and pass focus to another.
            /// </summary>
            Hide = 0,
            /// <summary>
            /// Displays the window
            /// </summary>
            Normal = 1,
            /// <summary>
            /// Display a  minimized window
            /// </summary>
            ShowMinimized = 2,
            /// <summary>
            /// Maximize the window.
            /// </summary>
            Maximize = 3,
            /// <summary>
            /// Display a window maximized
            /// </summary>
            ShowMaximized = 3,
            /// <summary>
            /// Shows a window in its most recent size and in its most recent position, without giving it focus.
            /// </summary>
            ShowNoActivate = 4,
            /// <summary>
            /// Displays the window in its current mode.
            /// </summary>
            Show = 5,
            /// <summary>
            /// The minimized window, and pass focus to another.
            /// </summary>
            Minimize = 6,
            /// <summary>
            /// Displays the window in the form of an icon, but do not pass focus.
            /// </summary>
            ShowMinNoActive = 7,
            /// <summary>
            /// Displays the window in its current state, but do not pass focus.
            /// </summary>
            ShowNA = 8,
            /// <summary>
            /// Displays a window in its most recent size and in its most recent position.
            /// </summary>
            Restore = 9,
            /// <summary>
            /// Displays the window in the state given by the program that started the application.
            /// </summary>
            ShowDefault = 10,
            /// <summary>
            /// This operation will act even if the thread that owns the window is not responding
            /// </summary>
            ForceMinimize = 11
        }

        #endregion

        /// <summary>
        /// Builds the two installers that base.Install runs: one for the process account and one
        /// for the service entry.
        /// </summary>
        public ServiceInstall()
        {
            ServiceProcessInstaller process = null;
            ServiceInstaller serviceInstaller = null;

            try
            {
                process = new ServiceProcessInstaller();
                // LocalSystem runs the service under the built-in system account, so no user name
                // or password is prompted for at install time.
                process.Account = ServiceAccount.LocalSystem;

                // Reads the .config file next to this assembly, not the setup host's
                // configuration.
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                serviceInstaller = new ServiceInstaller();
                serviceInstaller.StartType = ServiceStartMode.Automatic;
                // The name is also kept in serviceName so that Install can find and stop a running
                // copy before it reinstalls. If any of the three settings is absent, the exception
                // goes on to the installer framework, which then fails the setup.
                serviceInstaller.ServiceName = serviceName = configuration.AppSettings.Settings[@"ServiceName"].Value;
                serviceInstaller.DisplayName = configuration.AppSettings.Settings[@"DisplayName"].Value;
                serviceInstaller.Description = configuration.AppSettings.Settings[@"Description"].Value;



                // Both installers must be in Installers, because base.Install, Commit, Rollback
                // and Uninstall only act on that collection.
                Installers.Add(serviceInstaller);
                Installers.Add(process);

            }
            catch (Exception ex)
            {
                throw;
            }


        }
        /// <summary>
        /// Set in the constructor and read by Install to find a running copy of this service.
        /// </summary>
        private string serviceName;


        /// <summary>
        /// Needs the "targetdir" parameter passed by the setup: if it is absent, Path.Combine gets
        /// null and throws, failing the install. The steps run in order: kill UI processes, stop
        /// this service, stop and delete the listed services, kill the output processes, and only
        /// then register the service.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {
            string dir = System.IO.Path.Combine(Context.Parameters["targetdir"], "Bin");
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
            GESCOMUtility.InitLog4net(dir, configuration.FilePath);
            //Infinity necessary pour kill en premier sinon les services de l'UIL suffise pas
            foreach (Process p in Process.GetProcessesByName("GESCOMUIL"))
            {
                // Process.Kill ends the process without letting it clean up; this loop has no try,
                // so a failed kill fails Install.
                LogFileManager.Info("Kill GESCOMUIL", typeof(ServiceInstall), null);
                p.Kill();
            }
            LogFileManager.Info("install ...", typeof(ServiceInstall), null);
            // WaitForStatus waits up to 30 seconds for the running service to stop; past that it
            // throws and the setup fails.
            ServiceController s = GESCOMUtility.IsServiceInstalled(serviceName);
            if(s != null && s.Status == ServiceControllerStatus.Running && s.CanStop)
            {
                s.Stop();
                s.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                s.Refresh();
                LogFileManager.Info("stop " + serviceName, typeof(ServiceInstall), null);
            }

            // removeService stops each of these names itself if it is running, then deletes it,
            // and does nothing for a name that is not installed.
            List<string> listeSvcName = new List<string>() { "RalvoNor", "SageDocumentFiler" };

            foreach (var svcName in listeSvcName)
            {
                LogFileManager.Info("remove " + svcName, typeof(ServiceInstall), null);
                removeService(svcName);
            }

            // This one is stopped here before its removal in the next list, so it is stopped even
            // if removeService cannot find it by that exact name.
            var watcherSvcName = "RalvoNorWatcher";

            s = GESCOMUtility.IsServiceInstalled(watcherSvcName);
            if (s != null && s.Status == ServiceControllerStatus.Running && s.CanStop)
            {
                s.Stop();
                s.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                s.Refresh();
                LogFileManager.Info("stop " + watcherSvcName, typeof(ServiceInstall), null);
            }

            listeSvcName = new List<string>() { "RalvoNorWatcherService", "RalvoNorWatcher", "SageDocumentFilerWatcher" };

            foreach (var svcName in listeSvcName)
            {
                LogFileManager.Info("remove " + svcName, typeof(ServiceInstall), null);
                removeService(svcName);
            }

            // Handled on its own, in the same stop-then-remove order as the lists above.
            var validationSvcName = "RalvoNorWatcherValidation";

            s = GESCOMUtility.IsServiceInstalled(validationSvcName);
            if (s != null && s.Status == ServiceControllerStatus.Running && s.CanStop)
            {
                s.Stop();
                s.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                s.Refresh();
                LogFileManager.Info("stop " + validationSvcName, typeof(ServiceInstall), null);
            }

            LogFileManager.Info("remove " + validationSvcName, typeof(ServiceInstall), null);
            removeService(validationSvcName);

            try
            {
                // Unlike the UI kill above, failures here are logged and do not stop the install.
                foreach (Process process in Process.GetProcessesByName("GESCOMOutPut"))
                {
                    LogFileManager.Info("kill GESCOMOutPut", typeof(ServiceInstall), null);
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(ServiceInstall), ex);
            }


            // Registration errors are logged and rethrown, so the setup host rolls the install
            // back when base.Install failed.
            try
            {
                base.Install(stateSaver);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(ServiceInstall), ex);
                throw;
            }

        }


        /// <summary>
        /// Errors are logged and swallowed, so a failing commit does not undo the install.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {
            try
            {
                string dir = System.IO.Path.Combine(Context.Parameters["targetdir"], "Bin");
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                GESCOMUtility.InitLog4net(dir, configuration.FilePath);

                base.Commit(savedState);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(ServiceInstall), ex);
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, so a failing rollback does not stop the setup host from
        /// finishing.
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            try
            {
                string dir = System.IO.Path.Combine(Context.Parameters["targetdir"], "Bin");
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                GESCOMUtility.InitLog4net(dir, configuration.FilePath);

                base.Rollback(savedState);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(ServiceInstall), ex);
            }
        }

        /// <summary>
        /// Unlike Commit and Rollback, errors are rethrown, so a failing uninstall is reported to
        /// the setup host.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                string dir = System.IO.Path.Combine(Context.Parameters["targetdir"], "Bin");
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
                GESCOMUtility.InitLog4net(dir, configuration.FilePath);

                base.Uninstall(savedState);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(ServiceInstall), ex);
                throw;
            }
        }

        /// <summary>
        /// Scans the machine's uninstall registry entries (under Wow6432Node on 64-bit systems) for
        /// one with the display name and version given in the condition. If one matches, it shows a
        /// warning on the default desktop, and after OK clicks the installer dialog's Cancel
        /// button. Any exception is caught and ignored.
        /// </summary>
        private void DisplayMessageForVersion2_1_6()
        {
            //Recuperation dossier Install
            string subkeyPath = Utils.Is64BitSystem() ? @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" : @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(subkeyPath))
            {
                try
                {
                    if (rk != null)
                    {
                        foreach (string skName in rk.GetSubKeyNames())
                        {
                            using (RegistryKey sk = rk.OpenSubKey(skName))
                            {
                                if (sk != null)
                                {
                                    string displayName = sk.GetValue("DisplayName", "").ToString();
                                    string displayVersion = sk.GetValue("DisplayVersion", "").ToString();
                                    if (displayName != "" && displayName == "SyviRio ERP Manager"
                                        && displayVersion != "" && displayVersion == "2.1.6")
                                    {
                                        // DefaultDesktopOnly lets the box show even when the
                                        // installer runs with no interactive window of its own.
                                        MessageBoxResult result = MessageBox.Show("La mise à jour d'une version inférieure à 6.0.7 vers la nouvelle version n'est pas possible. Vous devez d'abord désinstaller votre version et ensuite installez la nouvelle version.", "", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                                        if (result == MessageBoxResult.OK)
                                        {
                                            // If the dialog or button is not found, the handles
                                            // are zero and the following calls act on no window.
                                            IntPtr hWnd = FindWindow("MsiDialogCloseClass", InstallTitle);

                                            IntPtr hCancel = FindWindowEx(hWnd, IntPtr.Zero, "Button", "Cancel");
                                            SetActiveWindow(hWnd);
                                            // 0x00F5 is the Win32 BM_CLICK message, which makes
                                            // the button behave as if it were clicked.
                                            SendMessage(hCancel, 0x00F5, IntPtr.Zero, IntPtr.Zero);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// To remove a service
        /// </summary>
        private void removeService(string svcName)
        {
            // Services are listed outside the try, so a failure to enumerate them reaches Install.
            // The name is matched ignoring case.
            var serviceControllers = ServiceController.GetServices();
            var currentSvcs = serviceControllers.Where(service1 => service1.ServiceName.Equals(svcName, StringComparison.InvariantCultureIgnoreCase)).ToList();

            try
            {
                if (currentSvcs.Count > 0)
                {
                    ServiceController svc = new ServiceController(svcName);
                    if (svc.Status != ServiceControllerStatus.Stopped)
                    {
                        svc.Stop();
                        // WaitForStatus throws after 30 s if the service has not stopped; that
                        // exception is caught below, and the delete is then skipped.
                        svc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                        svc.Refresh();
                        LogFileManager.Info("stop " + svcName, typeof(ServiceInstall), null);
                    }

                    string commandString = "SC DELETE " + svcName;
                    // The name is quoted so that names containing spaces reach sc.exe as one
                    // argument; commandString only feeds the log line.
                    ProcessStartInfo psi = new ProcessStartInfo("sc.exe", "delete \"" + svcName + "\"");
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    Process p = new Process();
                    p.StartInfo = psi;
                    p.Start();
                    p.WaitForExit();
                    LogFileManager.Info("execute commande " + commandString, typeof(ServiceInstall), null);


                    // Forcibly closes every Microsoft Management Console process, such as an open
                    // Services console, which can otherwise keep a deleted service listed as
                    // marked for deletion.
                    commandString = "taskkill /F /IM mmc.exe";
                    psi = new ProcessStartInfo("cmd", "/c " + commandString);
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    p = new Process();
                    p.StartInfo = psi;
                    p.Start();
                    p.WaitForExit();
                    LogFileManager.Info("execute commande " + commandString, typeof(ServiceInstall), null);
                }


            }
            catch (Exception e)
            {
                LogFileManager.Error("", typeof(ServiceInstall), e);
            }
        }

        internal static class WindowHandler
        {
            [DllImport("User32", EntryPoint = "ShowWindow")]
            private static extern int ShowWindow(int hwnd, int nCmdShow);

            /// <summary>
            /// Goes through msiexec processes oldest first, hiding each one's main window and then
            /// killing it. A process with no main window gives a zero handle, and failures to kill
            /// are ignored.
            /// </summary>
            internal static void Terminate()
            {
                var processes = Process.GetProcessesByName("msiexec").OrderBy(x => x.StartTime);

                foreach (var process in processes)
                {
                    var h = process.MainWindowHandle.ToInt32();
                    // The Hide value of the outer ShowWindowCommands enum is passed as an int to
                    // match this import's signature.
                    ShowWindow(h, (int)ShowWindowCommands.Hide);
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }




    }
}
