using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using OPI;

namespace PeldaRa.Input
{
    /// <summary>
    /// Set of association models data by ERP client
    /// </summary>
    public class MatchingModels
    {
        #region constructors
        
        /// <summary>
        /// ctor
        /// </summary>
        public MatchingModels()
        {
            // Starts with an empty list so that a missing file or a failed load still yields a
            // usable, iterable set.
            MatchModels = new List<MatchingModel>();
        }
        
        #endregion

        #region properties
        
        /// <summary>
        /// association models data by ERP client
        /// </summary>
        [XmlElement("MatchingModel")]
        public List<MatchingModel> MatchModels { get; set; }

        #endregion

        #region methods
        
        /// <summary>
        /// Static method to get the set of association models data by ERP client path
        /// </summary>
        /// <returns>the set of association models data by ERP client</returns>
        public static MatchingModels Load()
        {
            // Always reads the fixed index file path; Save takes an explicit path, so a save to
            // another path is not what Load reads back.
            return ObjectXMLSerializer<MatchingModels>.Load(GESCOMConst.MODELS_MATCHING_INDEX_FILE);
        }

        /// <summary>
        /// Set of association models data by ERP client instance save.
        /// </summary>
        /// <param name="path">path to the file to save</param>
        public void Save(string path)
        {
            ObjectXMLSerializer<MatchingModels>.Save(this, path);
        }
        
        /// <summary>
        /// Get MatchingModels
        /// </summary>
        public static MatchingModels GetMatchingModels
        {
            get
            {
                // The empty instance is the fallback returned when the file is absent or loading
                // throws, so callers never get an exception from this getter.
                MatchingModels matchingModels = new MatchingModels();
                try
                {
                    // Without this check, a missing file would go through the catch block and be
                    // logged as an error, even though an absent file is a normal case.
                    if (System.IO.File.Exists(GESCOMConst.MODELS_MATCHING_INDEX_FILE))
                    {
                        // If deserialisation returns null, null is returned instead of the empty
                        // fallback.
                        matchingModels = Load();
                    }
                }
                catch (Exception ex)
                {
                    // The log is tagged with MatchingModel, not MatchingModels.
                    LogFileManager.Error("", typeof(MatchingModel), ex);
                }
                return matchingModels;
            }
        }

        #endregion
    }

    /// <summary>
    /// Set of association models data by ERP client
    /// </summary>
    public class MatchingModel
    {
        #region constructors
        
        /// <summary>
        /// ctor
        /// </summary>
        public MatchingModel()
        {
        }
        
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="name">name of the erp client</param>
        /// <param name="listMatchIndex">set od matching indexes</param>
        public MatchingModel(string name, List<MatchIndex> listMatchIndex)
        {
            this.Name = name;
            // Stores the caller's list itself, not a copy, so later changes to that list are seen
            // here.
            MatchingIndex = listMatchIndex;
        }
        
        #endregion

        #region properties
        
        /// <summary>
        /// name of the erp client
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Set of matchings indexes
        /// </summary>
        [XmlElement("MatchingIndex")]
        public List<MatchIndex> MatchingIndex { get; set; }

        #endregion

        #region methods
        
        /// <summary>
        /// Static method to get the MatchingModel by ERP client name
        /// </summary>
        /// <param name="modelName">name of the ERP client</param>
        /// <param name="matchingModels">MatchingModels</param>
        /// <returns></returns>
        public static MatchingModel GetMatchingModelByModelName(string modelName, MatchingModels matchingModels)
        {
            MatchingModel objOut = null;
            try
            {
                // The name comparison is exact and case-sensitive. If names are duplicated, the
                // first one in file order wins. Returns null when nothing matches. A null
                // matchingModels or MatchModels is caught, logged, and also gives null.
                objOut = matchingModels.MatchModels.Where(n => n.Name == modelName).FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(MatchingModel), ex);
            }

            return objOut;
        }
        
        #endregion

    }

    /// <summary>
    /// Associate the OPI/ERP index
    /// </summary>
    public class MatchIndex
    {
        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public MatchIndex()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="idMatchIndex">OPI id index</param>
        /// <param name="idErpIndex">ERP id index</param>
        public MatchIndex(string idMatchIndex, string idErpIndex)
        {
            // IdMatchIndex holds the capture-side id and IdErpIndex the management-system id. Both
            // are serialised as attributes, so swapping them reverses the mapping.
            IdMatchIndex = idMatchIndex;
            IdErpIndex = idErpIndex;
        }
        #endregion
        /// <summary>
        /// OPI id index
        /// </summary>
        [XmlAttribute]
        public string IdMatchIndex { get; set; }
        /// <summary>
        /// ERP id index
        /// </summary>
        [XmlAttribute]
        public string IdErpIndex { get; set; }
    }

    /// <summary>
    /// Fichier d'index des documents Gescom (ancienne version avant gescom 6.4.5)
    /// </summary>
    [XmlRoot("Modeles")]
    public class ModelsBefore645
    {
        #region constructors
        
        /// <summary>
        /// ctor
        /// </summary>
        public ModelsBefore645()
        {
            // Erps is initialised so that an ERP-less file or a new instance serialises and
            // iterates without null checks.
            Erps = new List<ERPBefore645>();
        }
        #endregion

        #region propriétés
        
        /// <summary>
        /// liste des documents/erp
        /// </summary>
        [XmlElement("ERP")]
        public List<ERPBefore645> Erps { get; set; }
        
        #endregion

        #region méthodes
        
        /// <summary>
        /// Charge le fichier d'index des documents Gescom déserialisé en instance de <see cref="ModelsBefore645"/>.
        /// </summary>
        /// <returns>instance de la classe ModelsBefore645</returns>
        public static ModelsBefore645 Load()
        {
            // Reads the fixed legacy file path. The root element must be "Modeles", as set by
            // XmlRoot, or deserialisation fails.
            return ObjectXMLSerializer<ModelsBefore645>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);
        }

        /// <summary>
        /// Serialise cette instance de ModelsBefore645 pour enregistrer le fichier d'index des documents Gescom.
        /// </summary>
        public void Save(string path)
        {
            ObjectXMLSerializer<ModelsBefore645>.Save(this, path);
        }
        #endregion
    }

    /// <summary>
    /// ERP definition before gescom 6.4.5
    /// </summary>
    public class ERPBefore645
    {
        #region constructors
        
        /// <summary>
        /// ctor
        /// </summary>
        public ERPBefore645()
        {
            // Starts empty so an ERP element with no Modele children still gives an iterable list.
            ZoneModels = new List<ZoneModelBefore645>();
        }
        
        #endregion

        #region propriétés
        
        /// <summary>
        /// liste des modèles
        /// </summary>
        [XmlElement("Modele")]
        public List<ZoneModelBefore645> ZoneModels { get; set; }

        /// <summary>
        /// nom de l'ERP
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
        
        #endregion
    }
}
