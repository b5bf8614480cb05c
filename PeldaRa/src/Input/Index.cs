namespace PeldaRa.Input
{
    /// <summary>
    /// Value of one index of a document (name, value read, type) as it travels from the zones to
    /// the outputs and the naming.
    /// </summary>
    public class Index
    {
        public Index() { }

        /// <summary>Index known only by a label: used for the naming placeholders (&lt;name&gt;).</summary>
        public Index(string description, string sample, string name)
        {
            Description = description;
            Sample = sample;
            Name = name;
        }

        public Index(string name, string sample, string idIndexDms, string description, string idTypeDocument)
        {
            Name = name;
            Sample = sample;
            IdIndexDms = idIndexDms;
            Description = description;
            IdTypeDocument = idTypeDocument;
        }

        public Index(string name, string sample, string idIndexDms, string description, string idTypeDocument, bool isControl, int page,
            string zoneValueCoordinates, string keyWordCoordinates, string regexZoneCoordinates)
            : this(name, sample, idIndexDms, description, idTypeDocument)
        {
            IsControl = isControl;
            Page = page;
            ZoneValueCoordinates = zoneValueCoordinates;
            KeyWordCoordinates = keyWordCoordinates;
            RegexZoneCoordinates = regexZoneCoordinates;
        }

        /// <summary>Validated value of a zone (validation service); the two flags are not kept.</summary>
        public Index(string description, string sample, string name, bool isMandatory, bool isMultiple, bool isControl, int page)
            : this(description, sample, name)
        {
            IsControl = isControl;
            Page = page;
        }

        public string Name { get; set; }
        public string Sample { get; set; }
        public string IdIndexDms { get; set; }
        public string Description { get; set; }
        public string IdTypeDocument { get; set; }
        public bool IsControl { get; set; }
        public int Page { get; set; }
        public string ZoneValueCoordinates { get; set; }
        public string KeyWordCoordinates { get; set; }
        public string RegexZoneCoordinates { get; set; }
    }
}
