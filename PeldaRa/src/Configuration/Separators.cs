/*
 * Gives decimal and digit-grouping separator choices. The parameterless constructor fills
 * '|'-separated option lists. The culture constructor takes the currency separators of the named
 * culture, with user overrides ignored because useUserOverride is false.
 */
using System.Globalization;

namespace PeldaRa.Configuration
{
    public class Separators
    {
        public string Decimal { get; set; }
        public string DigitGrouping { get; set; }

        public Separators()
        {
            Decimal = ",|.";
            DigitGrouping = ",|.|space";
        }
        public Separators(string langue)
        {
            // An unknown culture name throws CultureNotFoundException here.
            CultureInfo ci = new CultureInfo(langue, false);

            Decimal = ci.NumberFormat.CurrencyDecimalSeparator;
            DigitGrouping = ci.NumberFormat.CurrencyGroupSeparator;
        }
    }

}
