using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PeldaRa.Portal;

namespace PeldaRa.Configuration
{
    /// <summary>The configured document servers (OpenBee portals).</summary>
    public partial class GescomConfiguration
    {
        [XmlArray("ListSyvirioDms"), XmlArrayItem("Dms")]
        public List<PortalRest> ListSyvirioDms { get; set; } = new List<PortalRest>();

        /// <summary>The server of that id, or null when it is not configured.</summary>
        public static PortalRest GetDMS(string idServer)
        {
            return Instance.ListSyvirioDms.FirstOrDefault(dms => dms.IdServer == idServer);
        }
    }
}
