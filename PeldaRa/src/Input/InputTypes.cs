using System.Collections.Generic;
using System.Xml.Serialization;

namespace PeldaRa.Input
{
    /// <summary>Naming pattern of a document or folder ("&lt;Index&gt;_..."), the element text in the model file.</summary>
    public class Naming
    {
        public Naming() { Value = string.Empty; }

        public Naming(string value) { Value = value; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>Condition an index value must meet for an output to be sent (element Condition).</summary>
    public class SendingCondition
    {
        public string IndexName { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Rectangle of a keyword or search zone on a page.</summary>
    public class VisualArea
    {
        public VisualArea() { }

        /// <summary>Copy; a null source gives an empty area.</summary>
        public VisualArea(VisualArea visualArea)
        {
            if (visualArea == null) return;
            X = visualArea.X;
            Y = visualArea.Y;
            Width = visualArea.Width;
            Height = visualArea.Height;
        }

        [XmlAttribute] public int X { get; set; }
        [XmlAttribute] public int Y { get; set; }
        [XmlAttribute] public int Width { get; set; }
        [XmlAttribute] public int Height { get; set; }

        public bool Equals(VisualArea visualArea)
        {
            return visualArea != null && X == visualArea.X && Y == visualArea.Y && Width == visualArea.Width && Height == visualArea.Height;
        }
    }

    /// <summary>Model of the document file before version 6.4.5 (element Modele).</summary>
    public class ZoneModelBefore645
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public Naming DocumentNaming { get; set; }
        public Naming FolderNaming { get; set; }

        [XmlArray("Zones"), XmlArrayItem(ElementName = "ZoneIndex")]
        public List<ZoneIndex> Zones { get; set; }
    }
}
