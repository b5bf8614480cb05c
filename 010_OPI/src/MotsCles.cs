namespace OPI
{
    /// <summary>
    /// Keyword holder imported by PeldaRa's ZoneModel (`using static OPI.MotsCles`); no member is used.
    /// </summary>
    public static class MotsCles
    {
    }
}

namespace OPI.Helpers
{
    /// <summary>
    /// Keeps the namespace OPI.Helpers, imported by GESCOMProcess; nothing of it is used.
    /// </summary>
    public static class HelpersInfo
    {
    }
}
