using System;
using System.IO;
using System.Xml.Serialization;

using OPI;

namespace PeldaRa
{
    /// <summary>
    /// Classe de gestion des fichiers annulés
    /// </summary>
    [XmlRoot("CancelledFile")]
    public class CancelledFile
    {
        /// <summary>
        /// Identifiant du fichier
        /// </summary>
        public String FileId { get; set; }

        /// <summary>
        /// Nom du fichiers
        /// </summary>
        public String FileName { get; set; }

        /// <summary>
        /// Auteur du fichier
        /// </summary>
        public String FileAutor { get; set; }

        /// <summary>
        /// Date d'impression
        /// </summary>
        public String PrintDate { get; set; }

        /// <summary>
        /// Date de première tentative d'envoie
        /// </summary>
        public String FirstTimeSent { get; set; }

        /// <summary>
        /// Date de dernière tentatives d'envoie
        /// </summary>
        public String LastTimeSent { get; set; }

        /// <summary>
        /// Description de l'erreur
        /// </summary>
        public String ErrorMsg { get; set; }

        /// <summary>
        /// chaîne de caractères contenant les valeurs des index
        /// </summary>
        public String DataIndexesValues { get; set; }

        /// <summary>
        /// Dossier de la sortie associée
        /// </summary>
        public String OutputPath { get; set; }

        /// <summary>
        /// Nombre de pages du fichiers non traitées
        /// </summary>
        public int? FilePageNumber { get; set; }

        /// <summary>
        /// Détermine si le fichier est sélectionné ou non (pour action groupées CF OPIBEE-367)
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Boolean IsSelected { get; set; }

        /// <summary>
        /// Constructeur vide
        /// </summary>
        public CancelledFile() { }

        /// <summary>
        /// Constructeur paramètré
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="fileName"></param>
        /// <param name="fileAutor"></param>
        /// <param name="printDate"></param>
        /// <param name="firstTimeSent"></param>
        /// <param name="lastTimeSent"></param>
        /// <param name="errorMsg"></param>
        /// <param name="dataIndexesValues"></param>
        /// <param name="filePageNbr"></param>
        /// <param name="outputPath"></param>
        public CancelledFile(String fileId, String fileName, String fileAutor, String printDate, String firstTimeSent, String lastTimeSent, String errorMsg, String dataIndexesValues, int filePageNbr, String outputPath)
        {
            this.FileId = fileId;
            this.FileName = fileName;
            this.FileAutor = fileAutor;
            this.PrintDate = printDate;
            this.FirstTimeSent = firstTimeSent;
            this.LastTimeSent = lastTimeSent;
            this.ErrorMsg = errorMsg;
            // Only OutputPath and DataIndexesValues get a null-to-empty fallback. The other
            // strings keep whatever was passed, null included.
            this.OutputPath = outputPath != null ? outputPath : String.Empty;
            this.DataIndexesValues = dataIndexesValues != null ? dataIndexesValues : String.Empty;
            // This constructor always sets a page count. FilePageNumber is null only when the
            // object comes from the empty constructor and the value is never set.
            this.FilePageNumber = filePageNbr;
        }

        /// <summary>
        /// Méthode de création du fichier Xml pour les fichiers annulés
        /// </summary>
        /// <param name="dirPath">emplacement du repertoire ou sera transformé cancelledFile</param>
        /// <param name="cancelledFile">objet de type cancelledFile</param>
        /// <returns></returns>
        public static Boolean CreateXMLforCancelledFile(String dirPath, CancelledFile cancelledFile)
        {
            // Any exception, including a null cancelledFile or a FileName with invalid path
            // characters, is logged and turned into a false return, so callers must check the
            // result.
            try
            {
                // The path is built by plain concatenation, so dirPath must already end with a
                // separator. For example "C:\out\" with FileName "scan.pdf" and FileId "42" gives
                // "C:\out\scan_42.xml". The FileId suffix keeps files with the same name apart.
                ObjectXMLSerializer<CancelledFile>.Save(cancelledFile, dirPath + Path.GetFileNameWithoutExtension(cancelledFile.FileName) + "_" + cancelledFile.FileId + ".xml");
                // This is reached only when Save returned without throwing.
                LogFileManager.Info("Enregistrement avec succès du fichier : '" + cancelledFile.FileName + "'", typeof(CancelledFile));
            }
            catch (Exception e)
            {
                LogFileManager.Error("", typeof(CancelledFile), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Méthode de création d'un objet cancelledFile à partir d'un nom de fichier Xml
        /// </summary>
        /// <param name="filePath">nom absolu du fichier;</param>
        public static CancelledFile CreateCancelledFilefromXML(String filePath)
        {
            try
            {
                CancelledFile cancelledFile = ObjectXMLSerializer<CancelledFile>.Load(filePath);
                LogFileManager.Info("chargement avec succès du fichier : '" + filePath + "'", typeof(CancelledFile));
                return cancelledFile;
            }
            catch (Exception e)
            {
                LogFileManager.Error("", typeof(CancelledFile), e);
                // Null means the load failed for any reason, so callers must test for it before
                // use.
                return null;
            }
        }
    }
}
