using System.IO;
using OPI;

namespace ActivationAPI
{
    /// <summary>
    /// Contact details of the licensee, kept in &lt;PathConfig&gt;Client.xml; printed on the off-line
    /// activation request.
    /// </summary>
    public static class ClientManager
    {
        public static Client Client;

        private static string ClientFile
        {
            get { return ActivationManager.PathConfig + "Client.xml"; }
        }

        public static void init()
        {
            Client = File.Exists(ClientFile) ? ObjectXMLSerializer<Client>.Load(ClientFile) : new Client();
        }

        /// <summary>A manual activation needs a name and a way to send the machine key back: e-mail or fax.</summary>
        public static bool isClientValid()
        {
            return !string.IsNullOrEmpty(Client.FullName) && (Validator.isMail(Client.Mail) || !string.IsNullOrEmpty(Client.Fax));
        }

        /// <summary>Errors are logged; the licence screen passes false (no message of its own).</summary>
        public static void saveClientInXML(bool showMessage)
        {
            try
            {
                ObjectXMLSerializer<Client>.Save(Client, ClientFile);
            }
            catch (System.Exception ex)
            {
                LogFileManager.Error("", typeof(ClientManager), ex);
            }
        }
    }

    public class Client
    {
        public string FullName { get; set; }
        public string Company { get; set; }
        public string Adresse { get; set; }
        public string CodePostal { get; set; }
        public string Ville { get; set; }
        public string Pays { get; set; }
        public string Mail { get; set; }
        public string Tel { get; set; }
        public string Fax { get; set; }
    }
}
