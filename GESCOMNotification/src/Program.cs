/*
 * Starts the notification process by hiding its own console window, setting up localisation and
 * log4net logging, and then running a WPF application whose main window is a notification window.
 * Any exception thrown during setup or while the window runs is logged instead of being shown.
 */
using PeldaRa.Configuration;
using OPI;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace GESCOMNotification
{
    public  class Program
    {
        [DllImport("user32.dll")]
        
        private static extern IntPtr FindWindow(string lpClassName,
            string lpWindowName);
        [DllImport("user32.dll")]
        private static extern Boolean ShowWindow(IntPtr hWnd, Int32 nCmdShow);


        [STAThread]
        private static void Main(string[] args)
        {
            // The console gets a known title so that FindWindow can find this console window by
            // that title.
            Console.Title = "HideApplication";
            var handle = FindWindow(null, "HideApplication");
            if (handle != IntPtr.Zero)
            {
                // Win32 show command 6 minimises the window, and 0 then hides it.
                ShowWindow(handle, 6);
                ShowWindow(handle, 0);
            }

            try
            {
                I18n.Init(GescomConfiguration.Instance.Preferences.Langue, PeldaRa.GESCOMConst.DefaultLang, PeldaRa.GESCOMConst.I18N_FILE, OPISettings.get("ProductName"));
                PeldaRa.GESCOMUtility.InitLog4net(PeldaRa.GESCOMConst.BIN_FOLDER, PeldaRa.GESCOMConst.BIN_FOLDER + @"\GESCOMWatcherValidation.exe.config");

                Application application = new Application();
                
                // Run blocks this STA thread until the window closes, so Main ends when the window
                // does.
                application.Run(new GESCOMValidation.NotificationWindow());
             


            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(Program), ex);
            }
        }
    }
}
