/*
 * Shares the parsed settings process-wide through a static property and reports whether the
 * current Windows identity is in the built-in Administrators role.
 */
namespace ElevatedPrivilegesOnDemand
{
    using System.Security.Principal;

    internal static class Core
    {
        private static ApplicationSettings _settings;

        public static bool IsElevated
        {
            get
            {
                // Builds a new principal on every read, so nothing is cached.
                WindowsPrincipal currentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                return currentPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        public static ApplicationSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }
    }
}
