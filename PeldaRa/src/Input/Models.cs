using System.Collections.Generic;
using System.Xml.Serialization;
using OPI;

namespace PeldaRa.Input
{
    /// <summary>The models file: root Modeles, one ERP element per ERP ("Other", "SAGE") holding its Modele elements.</summary>
    [XmlRoot("Modeles")]
    public class Models
    {
        public Models() { Erps = new List<ERP>(); }

        [XmlElement("ERP")]
        public List<ERP> Erps { get; set; }

        public void Save(string path)
        {
            ObjectXMLSerializer<Models>.Save(this, path);
        }
    }

    public class ERP
    {
        public ERP() { ZoneModels = new List<ZoneModel>(); }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Modele")]
        public List<ZoneModel> ZoneModels { get; set; }
    }
}
