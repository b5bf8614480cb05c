using JaltaTia.Core;
using Microsoft.Win32;
using OPI;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace JaltaTia.OBVPCommon
{
    /// <summary>
    /// Installs ("i", any action but "u") or uninstalls ("u") the virtual printer on top of PDFCreator.
    /// Codes: install -3 the PDFCreator setup file is not in the setup path, -5 the PDFCreator setup
    /// (install or update) failed, -6 the user refused to update an older PDFCreator; uninstall -3 the
    /// profile could not be removed, -5 PDFCreator could not be uninstalled. After an install,
    /// Program.ToConfigure tells that the profile or the printer could not be made, Program.ToJoinProfil
    /// that the profile could not be tied to the printer.
    /// </summary>
    public class PrinterInstaller
    {
        public static PDFCreator.clsPDFCreatorClass ObjectClsPdfCreatorClass;

        private readonly string setupPath;

        public PrinterInstaller(string path)
        {
            setupPath = path;
        }

        public bool Install(string action, out int code)
        {
            code = 0;
            if (action.Equals("u"))
            {
                ObjectClsPdfCreatorClass = new PDFCreator.clsPDFCreatorClass();
                if (!Helper.DeleteProfil(Const.PROFIL_NAME)) code = -3;
                else
                {
                    RunPrintUi("/dl /n \"" + Const.PRINTER_NAME + "\"");
                    if (!UninstallPdfCreator()) code = -5;
                }
                return code == 0;
            }

            string setupFile = Path.Combine(setupPath, Const.SETUP_FILE);
            if (!File.Exists(setupFile))
            {
                LogFileManager.Error("fichier d'installation introuvable : " + setupFile, typeof(PrinterInstaller));
                code = -3;
                return false;
            }
            string version = Helper.GetCurrentVersion();
            LogFileManager.Info("version de PDFCreator installée : " + (version ?? "aucune"), typeof(PrinterInstaller));
            Version installed;
            if (!Version.TryParse(version, out installed) || installed < new Version(Const.PDFCREATOR_VERSION))
            {
                if (version != null && MessageBox.Show("PDFCreator " + version + " doit être mis à jour en version " + Const.PDFCREATOR_VERSION + ". Continuer ?",
                    Const.PRINTER_NAME, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    code = -6;
                    return false;
                }
                if (!Run(setupFile, Const.SETUP_ARGUMENTS))
                {
                    code = -5;
                    return false;
                }
            }

            ObjectClsPdfCreatorClass = new PDFCreator.clsPDFCreatorClass();
            Program.ToConfigure = !Helper.AddProfil(Const.PROFIL_NAME, Const.AUTOSAVE_FOLDER)
                || !RunPrintUi("/if /b \"" + Const.PRINTER_NAME + "\" /r \"" + Const.PRINTER_PORT + "\" /m \"" + Const.PRINTER_DRIVER + "\"");
            Program.ToJoinProfil = !Program.ToConfigure && !JoinProfil();
            return true;
        }

        public void SharePrinter()
        {
            LogFileManager.Info("partage de l'imprimante " + Const.PRINTER_NAME, typeof(PrinterInstaller));
            RunPrintUi("/Xs /n \"" + Const.PRINTER_NAME + "\" sharename \"" + Const.PRINTER_NAME + "\" attributes +Shared");
        }

        /// <summary>Ties the profile to the printer in PDFCreator's printer list.</summary>
        private static bool JoinProfil()
        {
            try
            {
                using (RegistryKey key = Const.HKLM.CreateSubKey(Const.PDFCREATOR_KEY + "Printers"))
                    key.SetValue(Const.PRINTER_NAME, Const.PROFIL_NAME);
                return true;
            }
            catch (Exception e)
            {
                LogFileManager.Error("Echec de l'affectation du profil " + Const.PROFIL_NAME, typeof(PrinterInstaller), e);
                return false;
            }
        }

        /// <summary>Runs PDFCreator's uninstaller found by its DisplayName; true when there is none.</summary>
        private static bool UninstallPdfCreator()
        {
            using (RegistryKey rk = Const.HKLM.OpenSubKey(Const.SOFTWARE_KEY + @"Microsoft\Windows\CurrentVersion\Uninstall", false))
            {
                if (rk == null) return true;
                foreach (string skName in rk.GetSubKeyNames())
                    using (RegistryKey sk = rk.OpenSubKey(skName, false))
                        if (sk != null && sk.GetValue("DisplayName", "").ToString().StartsWith("PDFCreator"))
                            return Run("cmd.exe", "/c \"" + sk.GetValue("UninstallString", "") + " " + Const.SETUP_ARGUMENTS + "\"");
            }
            return true;
        }

        private static bool RunPrintUi(string arguments)
        {
            return Run("rundll32.exe", "printui.dll,PrintUIEntry " + arguments);
        }

        private static bool Run(string file, string arguments)
        {
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, CreateNoWindow = true }))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception e)
            {
                LogFileManager.Error("Echec de l'exécution de " + file + " " + arguments, typeof(PrinterInstaller), e);
                return false;
            }
        }
    }
}
