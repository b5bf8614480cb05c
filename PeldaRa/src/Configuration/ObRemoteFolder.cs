/*
 * Holds the credentials for a network share and the flag that switches them on. The copy
 * constructor copies all four values one by one into a new instance.
 */
namespace PeldaRa.Configuration
{
    public class ObRemoteFolder
    {
        public ObRemoteFolder(ObRemoteFolder obRemoteFolder)
        {
            Domain = obRemoteFolder.Domain;
            Login = obRemoteFolder.Login;
            Pwd = obRemoteFolder.Pwd;
            AuthorizedRemoteFolder = obRemoteFolder.AuthorizedRemoteFolder;
        }

        public ObRemoteFolder()
        {
        }

        public bool AuthorizedRemoteFolder { get; set; }
        public string Domain { get; set; }
        public string Login { get; set; }
        public string Pwd { get; set; }
    }
}
