using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;

namespace JaltaTia.OBVPCommon
{
    /// <summary>
    /// Constants of the virtual-printer installer. BIN_FOLDER is the folder of the running program
    /// without a trailing separator (callers append @"\file"); OS_TYPE is "64" or "86".
    /// </summary>
    public static class Const
    {
        public static readonly string BIN_FOLDER = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        public static readonly string I18N_FILE = Path.Combine(BIN_FOLDER, "Configuration", "I18n.xml");
        public static readonly string culture = CultureInfo.CurrentUICulture.Name;
        public static readonly string OS_TYPE = Environment.Is64BitOperatingSystem ? "64" : "86";
        public static readonly RegistryKey HKLM = Registry.LocalMachine;

        public const string PRINTER_NAME = "SyviRioVirtualPrinter";
        public const string PROFIL_NAME = "SyviRioVirtualPrinter";
        public const string AUTOSAVE_FOLDER = @"C:\PDFs\<REDMON_MACHINE>\<REDMON_USER>";

        /// <summary>PDFCreator setup program expected in the setup path, and the PDFCreator version
        /// (ApplicationVersion) the profile settings of Helper.AddProfil are written for.</summary>
        public const string SETUP_FILE = "PDFCreatorSetup.exe";
        public const string SETUP_ARGUMENTS = "/SILENT";
        public const string PDFCREATOR_VERSION = "1.2.3";

        /// <summary>The printer is made on the driver and port of PDFCreator's own printer.</summary>
        public const string PRINTER_DRIVER = "PDFCreator";
        public const string PRINTER_PORT = "PDFCreator:";
        /// <summary>HKLM software key of a 32-bit program such as PDFCreator (Wow6432Node on 64-bit Windows).</summary>
        public static readonly string SOFTWARE_KEY = OS_TYPE == "64" ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\";
        public static readonly string PDFCREATOR_KEY = SOFTWARE_KEY + @"PDFCreator\";
    }
}
