// Stand-in for the OpenBee DMS REST SDK (not the real thing): shared types and the HTTP/JSON transport
// spoken with stubs/DmsServer.
namespace OpenBeeApi.Common
{
    using System;

    public enum ObChecksumAlgo
    {
        SHA256,
    }

    /// <summary>Error answered by the server: code (e.g. DOCUMENT_NOTFOUND) and message.</summary>
    public class ObException : Exception
    {
        public ObException(string code, string message) : base(message)
        {
            this.code = code;
            this.message = message;
        }

        public string code { get; }
        public string message { get; }
    }
}

namespace OpenBeeApi.Common.Request
{
    /// <summary>Base of every request: the connection it goes through.</summary>
    public abstract class ObRequest
    {
        protected ObRequest(ObWsRequest ws)
        {
            Ws = ws;
        }

        public ObWsRequest Ws { get; }
    }
}

namespace OpenBeeApi.Common.Response
{
    /// <summary>Body of an error answer.</summary>
    public class ObError
    {
        public string code { get; set; }
        public string message { get; set; }
    }
}

namespace OpenBeeApi.Common.Serialisation
{
    using System.Collections.Generic;

    /// <summary>A stored document as the server describes it.</summary>
    public class DocumentWF
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string idParentFolder { get; set; }
        public string type { get; set; }
        public string fileName { get; set; }
        public string checksum { get; set; }
        public Dictionary<string, string> metadatas { get; set; }
    }
}

namespace OpenBeeApi.Common.Utility
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using Newtonsoft.Json;
    using OpenBeeApi.Common.Response;

    /// <summary>Sends one JSON request with basic authentication; an error answer becomes an ObException.</summary>
    public static class ObHttp
    {
        public static T Call<T>(ObWsRequest ws, string method, string path, object body)
        {
            string location;
            return JsonConvert.DeserializeObject<T>(Send(ws, method, path, body, out location));
        }

        public static string Send(ObWsRequest ws, string method, string path, object body, out string location)
        {
            var req = (HttpWebRequest)WebRequest.Create(ws.BaseUrl + path);
            req.Method = method;
            req.Timeout = ws.Timeout;
            req.Proxy = ws.Proxy;
            req.Accept = "application/json";
            if (ws.UserAgent != null)
                req.UserAgent = ws.UserAgent;
            req.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ws.Login + ":" + ws.Password));
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                req.ContentType = "application/json";
                using (var s = req.GetRequestStream())
                    s.Write(bytes, 0, bytes.Length);
            }

            try
            {
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                {
                    location = resp.Headers["Location"];
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                ObError error = null;
                try
                {
                    using (var reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8))
                        error = JsonConvert.DeserializeObject<ObError>(reader.ReadToEnd());
                }
                catch (Exception)
                {
                }

                if (error?.code == null)
                    throw;
                throw new ObException(error.code, error.message);
            }
        }
    }
}
