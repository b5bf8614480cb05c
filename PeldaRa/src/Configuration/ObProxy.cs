namespace PeldaRa.Configuration
{
    /// <summary>Proxy used to reach the document servers (UseProxy false: direct).</summary>
    public class ObProxy
    {
        public bool UseProxy { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
