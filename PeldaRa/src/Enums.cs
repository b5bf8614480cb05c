namespace PeldaRa
{
    /// <summary>Kind of a model zone. Index is not the default value (composites skip the default).</summary>
    public enum TypeZone
    {
        Identificateur,
        Index,
        Reference,
        Output
    }

    /// <summary>Type of an index; the name is the metadata type sent to the document server.</summary>
    public enum DMSType
    {
        None,
        VARCHAR,
        TEXTE,
        INT,
        DECIMAL,
        DATE,
        LIST,
        BOOLEAN
    }

    /// <summary>How an index value is obtained.</summary>
    public enum DMSCategory
    {
        SIMPLE,
        STATIC,
        SQL,
        Composite,
        Index,
        IndexNormal
    }

    /// <summary>Where a zone value is searched (stored by name in the model file).</summary>
    public enum SearchChoice
    {
        PageX,
        KeyProximity
    }

    /// <summary>ERP database engine of SqlHelper.</summary>
    public enum DataBaseType
    {
        MYSQL,
        SQLSERVER,
        SQLite,
        ODBC
    }
}

namespace PeldaRa.Configuration
{
    public enum UpdateMode
    {
        Automatic
    }
}
