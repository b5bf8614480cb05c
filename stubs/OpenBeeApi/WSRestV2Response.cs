// Stand-in for the OpenBee DMS REST SDK (not the real thing): the v2 answers read by PortalRest and
// GESCOMNaming.
namespace OpenBeeApi.WSRestV2Response
{
    public class AppObj
    {
        public string version { get; set; }
    }

    public class VersionObj
    {
        public AppObj app { get; set; }
    }

    public class ObResponseVersion
    {
        public VersionObj Version { get; set; }
    }
}

namespace OpenBeeApi.WSRestV2Response.DocumentTypes
{
    using System.Collections.Generic;

    /// <summary>Naming rule of a document type: document name and folder tree.</summary>
    public class Grammar
    {
        public string name { get; set; }
        public string tree { get; set; }
    }

    public class Rule
    {
        public bool active { get; set; }
        public Grammar grammar { get; set; }
    }

    public class MetadataObj
    {
        public string id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public bool mandatory { get; set; }
    }

    public class Metadatas
    {
        public MetadataObj metadata { get; set; }
    }

    public class DocumentTypeObj
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<Metadatas> metadatas { get; set; }
        public Rule rule { get; set; }
    }

    public class DocumentType
    {
        public DocumentTypeObj type { get; set; }
    }

    public class DocumentTypesObj
    {
        public List<DocumentType> types { get; set; }
    }

    public class ObResponseDocumentTypes
    {
        public DocumentTypesObj DocumentTypes { get; set; }
    }

    public class ObResponseDocumentTypesPOST
    {
        public DocumentType DocumentType { get; set; }
    }

    public class ObResponseCreateMetadata
    {
        public Metadatas Metadata { get; set; }
    }
}

namespace OpenBeeApi.WSRestV2Response.Documents
{
    using OpenBeeApi.Common.Serialisation;

    public class ObResponseCreateDocumentPost
    {
        /// <summary>URL of the created document; its last segment is the document id.</summary>
        public string ContentLocation { get; set; }
    }

    public class DocumentGetObj
    {
        public DocumentWF document { get; set; }
    }

    public class ObResponseDocumentGet
    {
        public DocumentGetObj DocumentGET { get; set; }
    }
}

namespace OpenBeeApi.WSRestV2Response.Folders
{
    using System.Collections.Generic;

    public class FolderObj
    {
        public string idFolder { get; set; }
        public string name { get; set; }
    }

    public class Folder
    {
        public FolderObj folder { get; set; }
    }

    public class FolderGetObj
    {
        public List<Folder> folders { get; set; }
    }

    public class ObResponseFolderGet
    {
        public FolderGetObj FolderGetObj { get; set; }
    }
}
