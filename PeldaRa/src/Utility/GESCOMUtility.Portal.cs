using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using OPI;
using PeldaRa.Configuration;
using PeldaRa.Portal;

namespace PeldaRa
{
    /// <summary>Helpers of the document-server (Portal) output.</summary>
    public static partial class GESCOMUtility
    {
        /// <summary>The server address without its http:// or https:// scheme, e.g. "https://dms.local" gives "dms.local".</summary>
        public static string GetIpAdress(string ipAddress)
        {
            if (ipAddress.ToLower().StartsWith("https://"))
                return ipAddress.Substring("https://".Length);
            if (ipAddress.ToLower().StartsWith("http://"))
                return ipAddress.Substring("http://".Length);
            return ipAddress;
        }

        /// <summary>The proxy of the settings, or null (direct) when it is not in use; isProxyUsed tells whether it is.</summary>
        public static IWebProxy CreatProxy(ObProxy useProxy, out bool isProxyUsed)
        {
            isProxyUsed = useProxy != null && useProxy.UseProxy && !string.IsNullOrEmpty(useProxy.Address);
            if (!isProxyUsed)
                return null;
            var proxy = new WebProxy(useProxy.Address, useProxy.Port);
            if (!string.IsNullOrEmpty(useProxy.Login))
                proxy.Credentials = new NetworkCredential(useProxy.Login, useProxy.Password);
            return proxy;
        }

        /// <summary>True when the server answers with the document of that id.</summary>
        public static bool IsDocumentExist(PortalRest portal, ObProxy useProxy, string idDocument)
        {
            return portal.GetDocumentInfo(portal, useProxy, idDocument) != null;
        }

        /// <summary>SHA-256 of the file's bytes, as lower-case hex.</summary>
        public static string GetSHA256HashFromFile(string path)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
        }

        /// <summary>Posts the values as a form with basic authentication and returns the answer; on failure lastError gets the message and the result is empty.</summary>
        public static string ExecutePOSTRequest(string login, string password, string url, NameValueCollection values, ref string lastError, ObProxy useProxy)
        {
            try
            {
                using (var client = new WebClient())
                {
                    bool isProxyUsed;
                    client.Proxy = CreatProxy(useProxy, out isProxyUsed);
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password));
                    return Encoding.UTF8.GetString(client.UploadValues(url, "POST", values));
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                LogFileManager.Error("ExecutePOSTRequest " + url, typeof(GESCOMUtility), ex);
                return string.Empty;
            }
        }
    }
}
