using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace OPI
{
    /// <summary>
    /// Input checks of the settings screens.
    /// </summary>
    public static class Validator
    {
        public static bool isMail(string text)
        {
            return text != null && Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }

        /// <summary>
        /// A full IPv4 dotted quad or an IPv6 literal (IPAddress.TryParse alone would take "12").
        /// </summary>
        public static bool IsValidateIPAddressV4AndV6(string text)
        {
            if (text == null || !IPAddress.TryParse(text, out IPAddress address)) return false;
            return address.AddressFamily == AddressFamily.InterNetworkV6 || Regex.IsMatch(text, @"^\d{1,3}(\.\d{1,3}){3}$");
        }

        /// <summary>
        /// A host name: dot-separated labels of letters, digits and inner hyphens.
        /// </summary>
        public static bool IsValidateMachineName(string text)
        {
            return text != null && text.Length <= 255 && Regex.IsMatch(text, @"^[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?)*$");
        }

        /// <summary>
        /// True when every bit of flag is set in value (licence validation results).
        /// </summary>
        public static bool isTrue(int value, int flag) { return (value & flag) == flag; }
    }
}
