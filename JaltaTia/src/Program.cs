/*
 * Entry point and installer hook for setting up or removing the virtual printer. As an Installer,
 * it stores the target directory at install time and, on rollback, hides and kills running
 * JaltaTia processes through WindowHandler. Main hides its console window, then loads log4net, OPI
 * settings and translations from files in Const.BIN_FOLDER, in that order. It then needs exactly
 * two arguments, a path handed to PrinterInstaller and an action letter, and logs the outcome. A
 * successful install also shares the printer.
 */
using JaltaTia.Core;
using JaltaTia.OBVPCommon;
using OPI;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JaltaTia
{
    /// <summary>
    /// RunInstaller(true) lets the .NET installer tooling find this class. Of the overrides below,
    /// only Install and Rollback add anything to the base behaviour.
    /// </summary>
    [RunInstaller(true)]
    internal class Program : Installer
    {
        /// <summary>
        /// Static flags read after a successful install to choose the log message; when both are
        /// set, ToJoinProfil takes precedence over ToConfigure.
        /// </summary>
        public static bool ToConfigure, ToJoinProfil;

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // Copies the DP_TargetDir context parameter into the saved state under the key
            // TargetDir, after the base install has run.
            stateSaver.Add("TargetDir", Context.Parameters["DP_TargetDir"]);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            // After the base rollback, kills every running JaltaTia process so nothing is left on
            // screen once the setup is undone.
            WindowHandler.Terminate();
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Main returns no exit code. Results are reported only through the log and, when the
        /// argument count is wrong, the console.
        /// </summary>
        public static void Main(string[] args)
        {
            #region hide console
            //hide the console with its title name
            Console.Title = "HideApplication";
            // Finds the console window by the title just set. ShowWindow is then called with 5
            // (show) and 0 (hide), leaving the window hidden.
            IntPtr findWindow = FindWindow(null, Console.Title);
            if (findWindow != IntPtr.Zero)
            {
                ShowWindow(findWindow, 5);
                ShowWindow(findWindow, 0);
            }
            #endregion

            #region configuration obvp
            //log
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(Const.BIN_FOLDER + @"\JaltaTia.exe.config"));

            // ProductName from the loaded settings is passed to I18n.Init, so the settings must be
            // loaded before the translations.
            OPISettings.loadConfigByFileName(Const.BIN_FOLDER + @"\JaltaTia.exe");
            I18n.Init(Const.culture, "FR-FR", Const.I18N_FILE, OPISettings.get("ProductName"));

            LogFileManager.Info("la machine est une machine " + Const.OS_TYPE, typeof(Program));
            #endregion

            #region obvp installation or uninstallation
            // Any count other than two leads to the console message below. With two arguments but
            // an empty path, Main returns after logging only the start-up lines.
            if (args.Length == 2)
            {
                if (!string.IsNullOrEmpty(args[0]))
                {
                    LogFileManager.Info("chemin : " + args[0], typeof(Program));
                    PrinterInstaller printerInstaller = new PrinterInstaller(args[0]);
                    LogFileManager.Info("install/uninstall : " + args[1], typeof(Program));
                    int installResponse;
                    // args[1] is passed unchanged. The logging below treats only "u" as uninstall,
                    // so any other value, "i" included, follows the install branch.
                    if (!printerInstaller.Install(args[1], out installResponse))
                    {
                        if (args[1].Equals("u"))
                        {

                            // On uninstall, only codes -3 and -5 produce a message; any other
                            // failure code goes unlogged.
                            switch (installResponse)
                            {
                                case -3:
                                    LogFileManager.Error("Une erreur est survenue lors de la désinstallation d'SyviRioVirtualPrinter.Veuillez contacter votre administrateur", typeof(Program));
                                    break;
                                case -5:
                                    LogFileManager.Error("Une erreur est survenue lors de la désinstallation d'SyviRioVirtualPrinter.Essayer de désinstaller PDFCreator manuellement", typeof(Program));
                                    break;
                            }
                        }
                        else
                        {
                            // On install, -6 is logged as information rather than as an error,
                            // because it records that the user declined the update.
                            switch (installResponse)
                            {
                                case -3:
                                    LogFileManager.Error("Une erreur est survenue lors de l'installation d'SyviRioVirtualPrinter,fichier de configuration introuvable", typeof(Program));
                                    break;
                                case -5:
                                    LogFileManager.Error("Une erreur est survenue lors de l'installation d'SyviRioVirtualPrinter,erreur survenue lors de la mise à jour", typeof(Program));
                                    break;
                                case -6:
                                    LogFileManager.Info("l'utilisateur à refusé de mettre à jour son pdfcreator", typeof(Program));
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (args[1].Equals("u")) LogFileManager.Info("La désinstallation d'SyviRioVirtualPrinter est effectuée avec succès.", typeof(Program));
                        else
                        {
                            if (ToJoinProfil)
                                LogFileManager.Info(string.Format("L'installation d'SyviRioVirtualPrinter est effectuée avec succès.\n" +
                                "Veuillez affecter le profil [{0}] à l'imprimante {1} manuellement", Const.PROFIL_NAME, Const.PRINTER_NAME), typeof(Program));

                            else if (ToConfigure) LogFileManager.Info(string.Format("L'installation d'SyviRioVirtualPrinter est effectuée avec succès." +
                                    "Veuillez configurer votre imprimante {0}", Const.PRINTER_NAME), typeof(Program));
                            else LogFileManager.Info("L'installation d'SyviRioVirtualPrinter est effectuée avec succès.", typeof(Program));
                            // The printer is shared only after a successful install, never after
                            // an uninstall or a failure.
                            printerInstaller.SharePrinter();
                        }
                    }
                }
            }
            else
            {
                // Because the console was hidden earlier, this prompt still waits on ReadLine for
                // Enter before the argument error is logged.
                Console.WriteLine("L'imprimante [SyviRioVirtualPrinter] n'a pas pu être installée.Veuillez vérifier vos paramètres");
                Console.WriteLine("Cliquez sur Entrée pour continuer...");
                Console.ReadLine();
                LogFileManager.Error("Number of Argument #2 " + "\n 1-Path 2-action i(install) or u (uninstall).", typeof(Program));
            }
            #endregion



        }
        #region WindowHandler
        /// <summary>
        /// Used only by Rollback to hide and close running JaltaTia processes.
        /// </summary>
        internal static class WindowHandler
        {
            [DllImport("User32")]
            private static extern int ShowWindow(int hwnd, int nCmdShow);

            #region interface Implementation
            internal static void Terminate()
            {
                // Processes named JaltaTia are handled oldest first by start time. Reading
                // StartTime can throw for a process that has already exited or that cannot be
                // read, and nothing here catches that.
                var processes = Process.GetProcessesByName("JaltaTia").OrderBy(x => x.StartTime);
                foreach (var process in processes)
                {
                    // The window is hidden with ShowWindow(0) before Kill. A process with no main
                    // window gives a zero handle.
                    int hWnd = process.MainWindowHandle.ToInt32();
                    ShowWindow(hWnd, 0);
                    process.Kill();
                }
            }
            #endregion
        }
        #endregion


    }

}
