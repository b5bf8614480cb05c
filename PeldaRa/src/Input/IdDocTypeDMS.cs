/*
 * Maps a server identifier to a document type value, both written as XML attributes, with an
 * optional set of sending conditions. Those conditions serialize as a ListConditions element
 * holding repeated Condition elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PeldaRa.Input
{
    [XmlRoot("IdDocTypeDMS")]
    public class IdDocTypeDMSObject
    {
        [XmlAttribute("idServer")]
        public string IdServer { get; set; }
        [XmlAttribute("idDocTypeDMS")]
        public string Value { get; set; }
        public Conditions ListConditions { get; set; }

        public IdDocTypeDMSObject() { }

        public IdDocTypeDMSObject(string idServer, string idDocTypeDms, Conditions conditions = null)
        {
            IdServer = idServer;
            Value = idDocTypeDms;
            // Passing null leaves ListConditions null, not an empty Conditions, so no
            // ListConditions element is written.
            if (conditions != null)
                ListConditions = conditions;
        }
    }

    [XmlType("Conditions")]
    public class Conditions
    {
        [XmlElement("Condition")]
        public List<SendingCondition> Condition { get; set; }

        public Conditions()
        {
            Condition = new List<SendingCondition>();
        }

        public Conditions(IEnumerable<SendingCondition> conditions)
        {
            // Copies the sequence into a new list, so later changes to the source do not affect
            // it. A null argument throws ArgumentNullException.
            Condition = new List<SendingCondition>(conditions);
        }
    }
}
