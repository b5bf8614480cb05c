using System;
using System.IO;

namespace PeldaRa
{
    /// <summary>
    /// Product constants. Folders are derived
    /// from the folder the running program is installed in (BIN_FOLDER, ending with a separator),
    /// never from a drive letter. The shared-folder sub-folders (TEMP_FILE, CANCEL_FOLDER, ...) end
    /// with a separator because callers append a file name to them. Other areas add their own
    /// members in their own partial file (e.g. GESCOMConst.Portal.cs).
    /// </summary>
    public static partial class GESCOMConst
    {
        private static readonly string Sep = Path.DirectorySeparatorChar.ToString();

        public static readonly string BASE_FOLDER = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Sep;
        public static readonly string BIN_FOLDER = BASE_FOLDER;
        public static readonly string CONFIGURATION_FOLDER = BIN_FOLDER + "Configuration" + Sep;
        public static readonly string HISTORIC_FOLDER = BIN_FOLDER + "Historic" + Sep;

        public static readonly string CONFIGURATION_FILE = CONFIGURATION_FOLDER + "GescomConfiguration.xml";
        public static readonly string I18N_FILE = CONFIGURATION_FOLDER + "I18n.xml";
        public static readonly string CustomisationFile = CONFIGURATION_FOLDER + "Customization.xml";
        public static readonly string MODELESDOCUMENTS_FILE = CONFIGURATION_FOLDER + "ModelesDocuments.xml";
        public static readonly string MODELS_MATCHING_INDEX_FILE = CONFIGURATION_FOLDER + "MatchingModels.xml";
        public static readonly string HISTORIC_SCHEMA_FILE = CONFIGURATION_FOLDER + "ErpManager.sql";
        public static readonly string SQLITE_DATABASE_FILE = HISTORIC_FOLDER + "ErpManager.db";
        public static readonly string SQLITE_CONNECTION_STRING = "Data Source=" + SQLITE_DATABASE_FILE;
        public static readonly string ERP_CSV_DATA_FILE_BACKUP = HISTORIC_FOLDER + "Backup" + Sep + "ErpData.csv";

        // sub-folders of the shared folder
        public static readonly string TEMP_FILE = "TEMP" + Sep;
        public static readonly string CANCEL_FOLDER = "CANCEL" + Sep;
        public static readonly string VALIDATION_FOLDER = "VALIDATION" + Sep;
        public static readonly string ValidationTemp = "ValidationTemp" + Sep;

        public const string DefaultLang = "FR-FR";
        public const string PRODUCT_NAME = "GESCOM";
        public const string SERVICE_NAME = "GESCOMService";
        public const string WATCHER_SERVICE_NAME = "GESCOMWatcherService";
        public const string WATCHER_SERVICE_Validation_NAME = "GESCOMWatcherValidation";
        public const string GescomNotificationProcessName = "GESCOMNotification";
        public const string GESCOMNotificationExe_NAME = "GESCOMNotification.exe";
        public const string GESCOMOutPutExe_NAME = "GESCOMOutPut.exe";
        public const string GESCOM100 = "GESCOM100";
        public const string GESCOM100_FOLDER_PORTAL = "<DO_Type>";

        /// <summary>Separates the values of a multi-value zone (and its rectangles).</summary>
        public const string IdentiferMultiValuesSeparator = "||";
        public const string EmptyZoneCoordinates = "0|0|0|0";

        /// <summary>Passphrase of the stored ERP database passwords (GESCOMUtility.Decryption).</summary>
        public const string Key = "GESCOM-ERP-database";

        /// <summary>The service checks the product licence. Stays true.</summary>
        public static readonly bool HasLicenceActivation = true;
    }
}
