namespace OPI
{
    /// <summary>
    /// Keyword holder imported by PeldaRa's ZoneModel (`using static OPI.MotsCles`); no member is used.
    /// </summary>
    public static class MotsCles
    {
    }
}
