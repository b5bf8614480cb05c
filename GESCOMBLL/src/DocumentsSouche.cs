using System.Collections.Generic;
using System.Xml.Serialization;
using OPI;
using PeldaRa;

namespace GESCOMBLL
{
    /// <summary>
    /// Souche configuration of the SAGE documents, one entry per document type, from the shipped
    /// file Configuration/DocumentsSouches.xml.
    /// </summary>
    public class DocumentsSouche
    {
        public static readonly string DOCUMENTS_SOUCHES_FILE = GESCOMConst.CONFIGURATION_FOLDER + "DocumentsSouches.xml";

        [XmlArray("DocumentsSouches"), XmlArrayItem("DocumentSouche")]
        public List<DocumentSouche> DocumentsSouches { get; set; }

        /// <summary>A missing or unreadable file throws.</summary>
        public static DocumentsSouche GetDocumentsSouches()
        {
            return ObjectXMLSerializer<DocumentsSouche>.Load(DOCUMENTS_SOUCHES_FILE);
        }
    }

    /// <summary>Souches of one document type.</summary>
    public class DocumentSouche
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlArray("Souches"), XmlArrayItem("Souche")]
        public List<Souche> Souches { get; set; }
    }

    /// <summary>Text printed before a document number (Name) and the length of that number.</summary>
    public class Souche
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Length { get; set; }
    }
}
