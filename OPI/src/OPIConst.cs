using System;
using System.IO;

namespace OPI
{
    /// <summary>
    /// OPI-wide values. ProductName is the name given to I18n.Init; the group-box colour comes from the
    /// customisation file (black when it has none).
    /// </summary>
    public static class OPIConst
    {
        public static string CustomisationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", "Customisation.xml");

        public static string ProductName { get; set; }

        public static string ForegroundGroupbox { get { return Customisation.OPICustomization.ForegroundGroupBox ?? "Black"; } }
    }
}
