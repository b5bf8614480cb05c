// Stand-in for the OpenBee DMS REST SDK (not the real thing): connection settings of one request.
namespace OpenBeeApi
{
    using System.Net;

    /// <summary>Server address, credentials, proxy and timeout used by every request of this stand-in.</summary>
    public class ObWsRequest
    {
        public ObWsRequest(string login, string password, string host, string port, bool https, IWebProxy proxy, int timeout, string userAgent, bool useProxy = true)
        {
            Login = login;
            Password = password;
            BaseUrl = (https ? "https://" : "http://") + host + ":" + port;
            // Without a proxy the request goes straight to the server (no system proxy).
            Proxy = useProxy ? proxy : null;
            Timeout = timeout;
            UserAgent = userAgent;
        }

        public string Login { get; }
        public string Password { get; }
        public IWebProxy Proxy { get; }
        public int Timeout { get; }
        public string UserAgent { get; }

        /// <summary>Base URL, e.g. http://127.0.0.1:8085.</summary>
        public string BaseUrl { get; }
    }
}
