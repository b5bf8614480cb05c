// Stand-in for the OpenBee document server (not the real thing). It answers the JSON requests of the
// OpenBeeApi stand-in on 127.0.0.1 and keeps its store in a folder: store.json (folders, document types
// with metadata, lists, document metadata) and files/<id>/<file> (the uploaded files).
// Start: mono DmsServer.exe <port> <storeFolder> <login> <password>
namespace DmsServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using OpenBeeApi.Common.Serialisation;
    using OpenBeeApi.WSRestV2Response.DocumentTypes;

    public class FolderEntry
    {
        public string idFolder { get; set; }
        public string idParent { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }

    /// <summary>Everything the server keeps, saved as store.json after each change.</summary>
    public class Store
    {
        public int nextId = 2;
        public List<FolderEntry> folders = new List<FolderEntry> { new FolderEntry { idFolder = "1", name = "Root" } };
        public List<DocumentTypeObj> types = new List<DocumentTypeObj>();
        public Dictionary<string, string> metadataLists = new Dictionary<string, string>();
        public Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>();
        public List<DocumentWF> documents = new List<DocumentWF>();
    }

    internal class Failure : Exception
    {
        public Failure(int status, string code, string message) : base(message)
        {
            Status = status;
            Code = code;
        }

        public int Status { get; }
        public string Code { get; }
    }

    internal class Program
    {
        private const string ServerVersion = "2.1.0";
        private readonly string _dir;
        private readonly string _auth;
        private readonly Store _store;

        private Program(string dir, string login, string password)
        {
            _dir = dir;
            _auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password));
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "store.json");
            _store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) : new Store();
        }

        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: DmsServer.exe <port> <storeFolder> <login> <password>");
                return 1;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            var server = new Program(args[1], args[2], args[3]);
            Console.WriteLine("DmsServer " + ServerVersion + " listening on http://127.0.0.1:" + args[0] + "/, store " + Path.GetFullPath(args[1]));
            // One request at a time, so the store needs no locking.
            while (true)
                server.Handle(listener.GetContext());
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            int status = 200;
            string text;
            try
            {
                var auth = req.Headers["Authorization"];
                if (string.IsNullOrEmpty(auth))
                    throw new Failure(401, "MISSING_CREDENTIALS", "no credentials");
                if (auth != _auth)
                    throw new Failure(401, "INVALID_CREDENTIALS", "wrong login or password");
                string body;
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                text = Route(req.HttpMethod, req.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray(), req, body, ctx.Response, ref status);
            }
            catch (Failure f)
            {
                status = f.Status;
                text = JsonConvert.SerializeObject(new { code = f.Code, message = f.Message });
            }
            catch (Exception e)
            {
                status = 500;
                text = JsonConvert.SerializeObject(new { code = "INTERNAL_ERROR", message = e.Message });
            }

            Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + status);
            var bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = text.StartsWith("{") ? "application/json" : "text/plain";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private string Route(string method, string[] p, HttpListenerRequest req, string body, HttpListenerResponse resp, ref int status)
        {
            string route = method + " " + string.Join("/", p.Select((s, i) => i >= 3 && i % 2 == 1 ? "*" : s));
            switch (route)
            {
                case "GET api/v2/version":
                    return Json(new { app = new { version = ServerVersion } });
                case "GET api/v2/folders/*":
                    Folder(p[3]);
                    var kind = req.QueryString["kind"];
                    var children = kind == null || kind == "folder" ? _store.folders.Where(f => f.idParent == p[3]) : Enumerable.Empty<FolderEntry>();
                    return Json(new { folders = children.Select(f => new { folder = new { f.idFolder, f.name } }) });
                case "POST api/v1/folders":
                    // Form post: idParent, name, description; answers the new folder id.
                    var form = HttpUtility.ParseQueryString(body);
                    Folder(form["idParent"]);
                    var folder = new FolderEntry { idFolder = NewId(), idParent = form["idParent"], name = form["name"], description = form["description"] };
                    _store.folders.Add(folder);
                    Save();
                    status = 201;
                    return folder.idFolder;
                case "GET api/v2/documenttypes":
                    return Json(new { types = _store.types.Select(t => new { type = t }) });
                case "POST api/v2/documenttypes":
                    var newType = JsonConvert.DeserializeObject<DocumentTypeObj>(body);
                    if (string.IsNullOrEmpty(newType.name) || _store.types.Any(t => t.name == newType.name))
                        throw new Failure(400, "INVALID_REQUEST_PARAMETER", "document type name empty or already used: " + newType.name);
                    newType.id = NewId();
                    newType.metadatas = new List<Metadatas>();
                    newType.rule = newType.rule ?? new Rule();
                    newType.rule.grammar = newType.rule.grammar ?? new Grammar { name = string.Empty, tree = string.Empty };
                    _store.types.Add(newType);
                    Save();
                    status = 201;
                    return Json(new { type = newType });
                case "POST api/v2/documenttypes/*/metadatas":
                    var type = DocType(p[3]);
                    var m = JObject.Parse(body);
                    var meta = new MetadataObj { id = NewId(), name = (string)m["name"], type = ((string)m["type"] ?? "VARCHAR").ToUpper(), mandatory = (bool?)m["mandatory"] ?? false };
                    type.metadatas.Add(new Metadatas { metadata = meta });
                    if (meta.type == "LIST")
                    {
                        // Each LIST metadata gets its own list, empty at first.
                        var idList = NewId();
                        _store.lists[idList] = new List<string>();
                        _store.metadataLists[meta.id] = idList;
                    }

                    Save();
                    status = 201;
                    return Json(new { metadata = meta });
                case "GET api/v1/documenttypes/*/indexes":
                    return Json(new { IndexList = DocType(p[3]).metadatas.Select(x => new { idIndex = x.metadata.id, idIndexList = ListOf(x.metadata.id) }) });
                case "GET api/v1/lists/*/items":
                    return Json(new { items = List(p[3]).Select(v => new { metadataListValue = v }) });
                case "PUT api/v2/lists/*":
                    var list = List(p[3]);
                    list.Clear();
                    list.AddRange(JObject.Parse(body)["items"].Select(v => (string)v));
                    Save();
                    return Json(new { items = list });
                case "POST api/v2/documents":
                    return AddDocument(JObject.Parse(body), req, resp, ref status);
                case "GET api/v2/documents/*":
                    var doc = _store.documents.FirstOrDefault(d => d.id == p[3]);
                    if (doc == null)
                        throw new Failure(404, "DOCUMENT_NOTFOUND", "no document " + p[3]);
                    return Json(new { document = doc });
            }

            throw new Failure(404, "INVALID_REQUEST_PARAMETER", "unknown request " + method + " " + req.Url.AbsolutePath);
        }

        /// <summary>Checks the checksum, the document type, the folder and the metadata, then stores file and metadata.</summary>
        private string AddDocument(JObject body, HttpListenerRequest req, HttpListenerResponse resp, ref int status)
        {
            var d = (JObject)body["document"];
            var content = Convert.FromBase64String((string)body["content"]);
            if ((string)body["checksumAlgo"] != "SHA256")
                throw new Failure(400, "INVALID_REQUEST_PARAMETER", "unknown checksum algorithm");
            string hash;
            using (var sha = SHA256.Create())
                hash = BitConverter.ToString(sha.ComputeHash(content)).Replace("-", string.Empty);
            if (!hash.Equals((string)body["checksum"], StringComparison.OrdinalIgnoreCase))
                throw new Failure(400, "INVALID_REQUEST_PARAMETER", "checksum does not match the file");
            var type = DocType((string)d["type"]);
            Folder((string)d["idParentFolder"]);
            var metadatas = d["metadatas"]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>();
            foreach (var pair in metadatas)
            {
                if (type.metadatas.All(x => x.metadata.id != pair.Key))
                    throw new Failure(400, "INVALID_REQUEST_PARAMETER", "metadata " + pair.Key + " is not in document type " + type.id);
                var idList = ListOf(pair.Key);
                if (idList != null && !string.IsNullOrEmpty(pair.Value) && !_store.lists[idList].Contains(pair.Value))
                    throw new Failure(400, "INVALID_REQUEST_PARAMETER", "value '" + pair.Value + "' is not on list " + idList);
            }

            var doc = new DocumentWF
            {
                id = NewId(),
                name = (string)d["name"],
                description = (string)d["description"],
                idParentFolder = (string)d["idParentFolder"],
                type = type.id,
                fileName = Path.GetFileName((string)d["fileName"]),
                checksum = hash.ToLowerInvariant(),
                metadatas = metadatas,
            };
            var dir = Path.Combine(_dir, "files", doc.id);
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, doc.fileName), content);
            _store.documents.Add(doc);
            Save();
            status = 201;
            resp.Headers["Location"] = "http://" + req.Url.Authority + "/api/v2/documents/" + doc.id;
            return Json(new { document = doc });
        }

        private DocumentTypeObj DocType(string id)
        {
            return _store.types.FirstOrDefault(t => t.id == id) ?? throw new Failure(404, "INVALID_REQUEST_PARAMETER", "no document type " + id);
        }

        private void Folder(string id)
        {
            if (_store.folders.All(f => f.idFolder != id))
                throw new Failure(404, "INVALID_REQUEST_PARAMETER", "no folder " + id);
        }

        private List<string> List(string id)
        {
            return _store.lists.TryGetValue(id, out var list) ? list : throw new Failure(404, "INVALID_REQUEST_PARAMETER", "no list " + id);
        }

        private string ListOf(string idMetadata)
        {
            return _store.metadataLists.TryGetValue(idMetadata, out var idList) ? idList : null;
        }

        private string NewId()
        {
            return (_store.nextId++).ToString();
        }

        private void Save()
        {
            File.WriteAllText(Path.Combine(_dir, "store.json"), JsonConvert.SerializeObject(_store, Formatting.Indented));
        }

        private static string Json(object o)
        {
            return JsonConvert.SerializeObject(o);
        }
    }
}
