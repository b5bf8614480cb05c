using System;
using System.Xml.Serialization;
using OPI;

namespace PeldaRa.Configuration
{
    /// <summary>
    /// Settings of the product, read
    /// once from GESCOMConst.CONFIGURATION_FILE (shipped in the configuration folder) and written
    /// back by Save(). When the file cannot be read, the defaults below are used. The document
    /// servers (ListSyvirioDms, GetDMS) are in GescomConfiguration.Portal.cs.
    /// </summary>
    [XmlRoot("GescomConfiguration")]
    public partial class GescomConfiguration
    {
        private static readonly object Lock = new object();
        private static GescomConfiguration _instance;

        public static GescomConfiguration Instance
        {
            get
            {
                lock (Lock)
                {
                    if (_instance == null) _instance = Load();
                    return _instance;
                }
            }
        }

        public GescomConfiguration()
        {
            Preferences = new ConfigurationPreferences();
            SharedFolder = new SharedFolder();
            DataBaseConnexion = new DataBaseConnexion();
            UseProxy = new ObProxy();
            LoadPdfFileTryTimes = 5;
            LoadPdfFileSleepTime = 1;
            WebExceptionSendTryTimes = 3;
            DatabaseQueryTimeout = 30;
        }

        public ConfigurationPreferences Preferences { get; set; }
        public SharedFolder SharedFolder { get; set; }
        /// <summary>true when the ERP is SAGE (its database is DataBaseConnexion), false for the zoning ERP "Other".</summary>
        public bool ErpSelected { get; set; }
        public DataBaseConnexion DataBaseConnexion { get; set; }
        public ObProxy UseProxy { get; set; }
        public int LoadPdfFileTryTimes { get; set; }
        /// <summary>Seconds between two tries to open an incoming PDF.</summary>
        public int LoadPdfFileSleepTime { get; set; }
        public int WebExceptionSendTryTimes { get; set; }
        /// <summary>CommandTimeout (seconds) of the ERP queries.</summary>
        public int DatabaseQueryTimeout { get; set; }

        /// <summary>"SAGE" or "Other", the ERP of the processing.</summary>
        public static string GetErp()
        {
            return Instance.ErpSelected ? "SAGE" : "Other";
        }

        public void Save()
        {
            ObjectXMLSerializer<GescomConfiguration>.Save(this, GESCOMConst.CONFIGURATION_FILE);
        }

        private static GescomConfiguration Load()
        {
            try
            {
                return ObjectXMLSerializer<GescomConfiguration>.Load(GESCOMConst.CONFIGURATION_FILE);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("error loading file: " + GESCOMConst.CONFIGURATION_FILE, typeof(GescomConfiguration), ex);
                return new GescomConfiguration();
            }
        }
    }

    /// <summary>Connection to the ERP (SAGE) SQL Server database; used as its connection string.</summary>
    public class DataBaseConnexion
    {
        public bool IsEnabled { get; set; }
        public string ConnectionString { get; set; }

        public override string ToString()
        {
            return ConnectionString;
        }

        public static implicit operator string(DataBaseConnexion dataBaseConnexion)
        {
            return dataBaseConnexion?.ConnectionString;
        }
    }
}
