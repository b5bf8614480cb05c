// Stand-in for the OpenBee DMS REST SDK (not the real thing): the v2 requests and the facade that
// sends them to the server.
namespace OpenBeeApi.WSRestV2Request.DocumentTypes
{
    using OpenBeeApi.Common.Request;
    using OpenBeeApi.WSRestV2Response.DocumentTypes;

    public class ObRequestDocumentTypesGET : ObRequest
    {
        public ObRequestDocumentTypesGET(ObWsRequest ws) : base(ws)
        {
        }
    }

    public class ObRequestDocumentTypesPOST : ObRequest
    {
        public ObRequestDocumentTypesPOST(ObWsRequest ws, string name, Grammar grammar = null, string isActiveRule = null) : base(ws)
        {
            Name = name;
            Grammar = grammar;
            IsActiveRule = isActiveRule;
        }

        public string Name { get; }
        public Grammar Grammar { get; }
        public string IsActiveRule { get; }
    }

    public class ObRequestCreateMetadata : ObRequest
    {
        public ObRequestCreateMetadata(ObWsRequest ws, string idType, string name, string type, string description, string defaultValue, string searchable, string mandatory) : base(ws)
        {
            IdType = idType;
            Body = new { name, type, description, defaultValue, searchable = bool.Parse(searchable), mandatory = bool.Parse(mandatory) };
        }

        public string IdType { get; }
        public object Body { get; }
    }
}

namespace OpenBeeApi.WSRestV2Request.Documents
{
    using System.Collections.Generic;
    using OpenBeeApi.Common;
    using OpenBeeApi.Common.Request;

    /// <summary>A document to create: file is the local path of the file to upload.</summary>
    public class Document2
    {
        public string idParentFolder { get; set; }
        public string name { get; set; }
        public string file { get; set; }
        public string description { get; set; }
        public string type { get; set; }
        public Dictionary<string, string> metadatas { get; set; }
        public string signature { get; set; }
        public string todolist { get; set; }
    }

    public class ObRequestCreateDocumentPost : ObRequest
    {
        public ObRequestCreateDocumentPost(ObWsRequest ws, Document2 document, string checksum, ObChecksumAlgo checksumAlgo) : base(ws)
        {
            Document = document;
            Checksum = checksum;
            ChecksumAlgo = checksumAlgo;
        }

        public Document2 Document { get; }
        public string Checksum { get; }
        public ObChecksumAlgo ChecksumAlgo { get; }
    }

    public class ObRequestDocumentGET : ObRequest
    {
        public ObRequestDocumentGET(ObWsRequest ws, string idDocument) : base(ws)
        {
            IdDocument = idDocument;
        }

        public string IdDocument { get; }
    }
}

namespace OpenBeeApi.WSRestV2Request.Folders
{
    using OpenBeeApi.Common.Request;

    public class ObRequestFolderGet : ObRequest
    {
        /// <summary>Lists the children of idFolder of the given kind ("folder"); sort, start and limit are not used by this stand-in.</summary>
        public ObRequestFolderGet(ObWsRequest ws, string idFolder, string kind, string sort, string start, string limit) : base(ws)
        {
            IdFolder = idFolder;
            Kind = kind;
        }

        public string IdFolder { get; }
        public string Kind { get; }
    }
}

namespace OpenBeeApi.WSRestV2Request
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using OpenBeeApi.Common.Request;
    using OpenBeeApi.Common.Utility;
    using OpenBeeApi.WSRestV2Request.DocumentTypes;
    using OpenBeeApi.WSRestV2Request.Documents;
    using OpenBeeApi.WSRestV2Request.Folders;
    using OpenBeeApi.WSRestV2Response;
    using OpenBeeApi.WSRestV2Response.DocumentTypes;
    using OpenBeeApi.WSRestV2Response.Documents;
    using OpenBeeApi.WSRestV2Response.Folders;

    public class ObRequestVersion : ObRequest
    {
        public ObRequestVersion(ObWsRequest ws) : base(ws)
        {
        }
    }

    /// <summary>Replaces the items of a list; an empty name keeps the list's name.</summary>
    public class ObRequestEditList : ObRequest
    {
        public ObRequestEditList(ObWsRequest ws, string idList, string name, List<string> items) : base(ws)
        {
            IdList = idList;
            Name = name;
            Items = items;
        }

        public string IdList { get; }
        public string Name { get; }
        public List<string> Items { get; }
    }

    public static class WSRestV2Facade
    {
        private static string Id(string id) => Uri.EscapeDataString(id ?? string.Empty);

        public static ObResponseVersion Version(ObRequestVersion r)
        {
            return new ObResponseVersion { Version = ObHttp.Call<VersionObj>(r.Ws, "GET", "/api/v2/version", null) };
        }

        public static ObResponseDocumentTypes DocumentTypes(ObRequestDocumentTypesGET r)
        {
            return new ObResponseDocumentTypes { DocumentTypes = ObHttp.Call<DocumentTypesObj>(r.Ws, "GET", "/api/v2/documenttypes", null) };
        }

        public static ObResponseDocumentTypesPOST AddDocumentType(ObRequestDocumentTypesPOST r)
        {
            var rule = new Rule { active = r.IsActiveRule != null && bool.Parse(r.IsActiveRule), grammar = r.Grammar };
            return new ObResponseDocumentTypesPOST { DocumentType = ObHttp.Call<DocumentType>(r.Ws, "POST", "/api/v2/documenttypes", new { name = r.Name, rule }) };
        }

        public static ObResponseCreateMetadata AddMetadata(ObRequestCreateMetadata r)
        {
            return new ObResponseCreateMetadata { Metadata = ObHttp.Call<Metadatas>(r.Ws, "POST", "/api/v2/documenttypes/" + Id(r.IdType) + "/metadatas", r.Body) };
        }

        public static void EditList(ObRequestEditList r)
        {
            string location;
            ObHttp.Send(r.Ws, "PUT", "/api/v2/lists/" + Id(r.IdList), new { name = r.Name, items = r.Items }, out location);
        }

        /// <summary>Uploads the file named by Document.file with its metadata and checksum.</summary>
        public static ObResponseCreateDocumentPost CreateDocumentPost(ObRequestCreateDocumentPost r)
        {
            var d = r.Document;
            var body = new
            {
                document = new { d.idParentFolder, d.name, d.description, d.type, d.metadatas, d.signature, d.todolist, fileName = Path.GetFileName(d.file) },
                content = Convert.ToBase64String(File.ReadAllBytes(d.file)),
                checksum = r.Checksum,
                checksumAlgo = r.ChecksumAlgo.ToString(),
            };
            string location;
            ObHttp.Send(r.Ws, "POST", "/api/v2/documents", body, out location);
            return new ObResponseCreateDocumentPost { ContentLocation = location };
        }

        public static ObResponseDocumentGet DocumentGet(ObRequestDocumentGET r)
        {
            return new ObResponseDocumentGet { DocumentGET = ObHttp.Call<DocumentGetObj>(r.Ws, "GET", "/api/v2/documents/" + Id(r.IdDocument), null) };
        }

        public static ObResponseFolderGet FolderGet(ObRequestFolderGet r)
        {
            return new ObResponseFolderGet { FolderGetObj = ObHttp.Call<FolderGetObj>(r.Ws, "GET", "/api/v2/folders/" + Id(r.IdFolder) + "?kind=" + Id(r.Kind), null) };
        }
    }
}
