/*
 * Base for connections to a document portal. It holds the server id, address, port, credentials
 * and last error text, and offers virtual authentication, send, browse and document-type
 * operations. Each operation returns false or null here, so a derived class such as PortalRest
 * supplies the real behavior. Constructing any instance also hooks server certificate validation
 * for the whole process.
 */
#region

using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using PeldaRa.Configuration;
using PeldaRa.Input;

#endregion

namespace PeldaRa.Portal
{
    /// <summary>
    /// XmlInclude lets XmlSerializer read and write a PortalRest wherever an IPortal is declared.
    /// </summary>
    [XmlInclude(typeof(PortalRest))]
    public class IPortal
    {
        /// <summary>
        /// Sets every string property to empty text rather than null; unlike the other constructor,
        /// it sets LastError too.
        /// </summary>
        protected IPortal()
        {
            IdServer = string.Empty;
            IPAddress = string.Empty;
            Port = string.Empty;
            Login = string.Empty;
            Password = string.Empty;
            LastError = string.Empty;
            // The handler joins a static, process-wide callback, so each construction adds one
            // more subscription.
            System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                ValidateServerCertificate;
        }

        /// <summary>
        /// IdServer stays null when no id is passed, and LastError is left unset.
        /// </summary>
        protected IPortal(string ipAddress, string port, string login, string password, string id = null)
        {
            IdServer = id;
            IPAddress = ipAddress;
            Port = port;
            Login = login;
            Password = password;
            System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                ValidateServerCertificate;
        }

        public string IdServer{ get; set; }

        public string IPAddress{ get; set; }

        public string Port{ get; set; }

        public string Login{ get; set; }

        public string Password{ get; set; }

        /// <summary>
        /// Kept out of the XML, so it is not restored on deserialization.
        /// </summary>
        [XmlIgnore]
        public string LastError{ get; set; }

        public virtual string GetLastError()
        {
            return LastError;
        }

        public virtual bool Authentification()
        {
            return false;
        }

        public virtual bool Authentification(ObProxy useProxy)
        {
            return false;
        }

        /// <summary>
        /// Stores the given connection values, but this base version still reports failure.
        /// </summary>
        public virtual bool Authentification(string ipAddress, string port, string login, string password)
        {
            IPAddress = ipAddress;
            Port = port;
            Login = login;
            Password = password;
            return false;
        }

        public virtual bool Authentification(string ipAddress, string port, string login, string password, ObProxy useProxy)
        {
            IPAddress = ipAddress;
            Port = port;
            Login = login;
            Password = password;
            return false;
        }

        public virtual bool Send(string[] args, int startIndexForArgs)
        {
            return false;
        }

        public override string ToString()
        {
            return IPAddress + ":" + Port + "/" + Login + ":" + Password;
        }

        private static bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when SSL reported no policy error of any kind.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public virtual bool Send(string[] args, int startIndexForArgs, string typeDoc)
        {
            return false;
        }

        public virtual Dictionary<string, string> Browse(PortalRest portal, ObProxy useProxy, string racine)
        {
            return null;
        }

        /// <summary>
        /// The ref list lets an override hand back the full zone list along with the returned one;
        /// this base leaves it untouched.
        /// </summary>
        public virtual List<ZoneModel> GetDocumentTypes(string ipAddress, string port, string login,
            string password, ObProxy useProxy, ref List<ZoneModel> allZonesModel)
        {
            return null;
        }

        public virtual object GetAllDocumentTypes(string ipAddress, string port, string login, string password, ObProxy useProxy)
        {
            return null;
        }

        public virtual object AddDocumentType(string nameDocumentType)
        {
            return null;
        }

        public virtual bool AddDocumentTypeMetadata(ZoneIndex index, string idType)
        {
            return false;
        }
    }
}
