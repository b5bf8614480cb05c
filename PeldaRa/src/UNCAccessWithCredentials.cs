using System;
using System.Runtime.InteropServices;

namespace PeldaRa
{
    /// <summary>
    /// Connects to a network share with credentials for the time of a using block (Windows
    /// WNetUseConnection / WNetCancelConnection2 of mpr.dll). Elsewhere a share is a mounted
    /// folder: it is used as it is and the connection succeeds when the folder exists.
    /// </summary>
    public class UNCAccessWithCredentials : IDisposable
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NETRESOURCE
        {
            public int dwScope, dwType, dwDisplayType, dwUsage;
            public string lpLocalName, lpRemoteName, lpComment, lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetUseConnection(IntPtr hwndOwner, ref NETRESOURCE lpNetResource, string lpPassword, string lpUserID, int dwFlags, string lpAccessName, string lpBufferSize, string lpResult);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string lpName, int dwFlags, bool fForce);

        private const int RESOURCETYPE_DISK = 1;
        private string _uncPath;

        public bool NetUseWithCredentials(string uncPath, string user, string domain, string password)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return System.IO.Directory.Exists(uncPath);
            var resource = new NETRESOURCE { dwType = RESOURCETYPE_DISK, lpRemoteName = uncPath };
            string userId = string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
            int result = WNetUseConnection(IntPtr.Zero, ref resource, password, userId, 0, null, null, null);
            if (result == 0) _uncPath = uncPath;
            return result == 0;
        }

        public void Dispose()
        {
            if (_uncPath != null) WNetCancelConnection2(_uncPath, 0, true);
            _uncPath = null;
        }
    }
}
