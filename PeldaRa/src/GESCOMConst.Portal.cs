namespace PeldaRa
{
    /// <summary>Constants of the document-server (Portal) output.</summary>
    public static partial class GESCOMConst
    {
        /// <summary>Timeout (ms) of the sign-in (version) request.</summary>
        public const int TIMEOUT_AUTHENTICATION = 10000;

        /// <summary>Timeout (ms) of the other document-server requests, uploads included.</summary>
        public const int TIMEOUT_OTHER_REQUEST = 100000;

        /// <summary>Form post that adds a folder (path after address:port) and its field names.</summary>
        public const string REST_METHOD_ADD_FOLDER = "/api/v1/folders";
        public const string REST_IDPARENT = "idParent";
        public const string REST_NAME = "name";
        public const string REST_DESCRIPTION = "description";
    }
}
