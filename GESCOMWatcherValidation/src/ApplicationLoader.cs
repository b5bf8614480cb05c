/*
 * Under Mono the program is started with Process.Start and only its id is returned. Otherwise the
 * token of the user in the active console session is duplicated as a primary token, that user's
 * environment block is built, and the program is created on the interactive desktop with that
 * token. The finally block releases the tokens and environment block in every case, and also
 * closes the process and thread handles returned in procInfo.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using OPI;

namespace GESCOMWatcherValidation
{
    /// <summary>
    /// Starts a program on the desktop of the user logged on to the console, from the service
    /// (LocalSystem, session 0, which shows no window): the program runs under that user's token
    /// in that user's session. Windows only: under Mono (no sessions) the program is started
    /// plainly.
    /// </summary>
    public static class ApplicationLoader
    {
        /// <summary>
        /// Sequential layout must match the native PROCESS_INFORMATION that CreateProcessAsUser
        /// fills; field order and types cannot change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        /// <summary>
        /// Unicode marshalling matches the Unicode CreateProcessAsUser import, so the string fields
        /// reach it as wide strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            /// <summary>
            /// Must hold the size of the struct; it is set from Marshal.SizeOf when the struct is
            /// built.
            /// </summary>
            public int cb;
            public string lpReserved, lpDesktop, lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        /// <summary>
        /// Requests whatever access the caller may have on the duplicated token.
        /// </summary>
        private const uint MAXIMUM_ALLOWED = 0x02000000;
        private const int SecurityIdentification = 1, TokenPrimary = 1;
        /// <summary>
        /// CREATE_UNICODE_ENVIRONMENT is needed because CreateEnvironmentBlock produces a Unicode
        /// block; without it the block would be read as ANSI.
        /// </summary>
        private const uint CREATE_NEW_CONSOLE = 0x00000010, CREATE_UNICODE_ENVIRONMENT = 0x00000400;

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        /// <summary>
        /// Succeeds only for a caller running as LocalSystem, and fails when no user is logged on
        /// to the console session.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr token, uint access, IntPtr attributes, int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll")]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes,
            bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>Starts appPath in the console user's session; false when it could not be started.</summary>
        public static bool StartProcessAndBypassUAC(string appPath, out PROCESS_INFORMATION procInfo)
        {
            procInfo = new PROCESS_INFORMATION();
            // The Mono.Runtime type exists only under Mono.
            if (Type.GetType("Mono.Runtime") != null)
            {
                using (var process = Process.Start(new ProcessStartInfo(appPath) { UseShellExecute = false }))
                    procInfo.dwProcessId = (uint)process.Id;
                return true;
            }

            IntPtr userToken = IntPtr.Zero, primaryToken = IntPtr.Zero, environment = IntPtr.Zero;
            try
            {
                // Short-circuits: DuplicateTokenEx runs only once a user token was obtained, so
                // the logged error code belongs to whichever call failed.
                if (!WTSQueryUserToken(WTSGetActiveConsoleSessionId(), out userToken)
                    || !DuplicateTokenEx(userToken, MAXIMUM_ALLOWED, IntPtr.Zero, SecurityIdentification, TokenPrimary, out primaryToken))
                {
                    LogFileManager.Error("No user token for " + appPath + " (error " + Marshal.GetLastWin32Error() + ")", typeof(ApplicationLoader), null);
                    return false;
                }
                // Passing false builds the block from the user's own profile without the service's
                // variables.
                CreateEnvironmentBlock(out environment, primaryToken, false);
                // winsta0\default is the interactive desktop; without it the window would not show
                // for the user.
                var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = @"winsta0\default" };
                // The application name is null, so the program is taken from the quoted command
                // line, which keeps paths with spaces whole; it runs in its own folder.
                bool started = CreateProcessAsUser(primaryToken, null, "\"" + appPath + "\"", IntPtr.Zero, IntPtr.Zero, false,
                    CREATE_NEW_CONSOLE | CREATE_UNICODE_ENVIRONMENT, environment, System.IO.Path.GetDirectoryName(appPath), ref startupInfo, out procInfo);
                if (!started)
                    LogFileManager.Error("CreateProcessAsUser " + appPath + " (error " + Marshal.GetLastWin32Error() + ")", typeof(ApplicationLoader), null);
                return started;
            }
            finally
            {
                if (environment != IntPtr.Zero) DestroyEnvironmentBlock(environment);
                if (primaryToken != IntPtr.Zero) CloseHandle(primaryToken);
                if (userToken != IntPtr.Zero) CloseHandle(userToken);
                // the caller keeps only the ids
                if (procInfo.hThread != IntPtr.Zero) CloseHandle(procInfo.hThread);
                if (procInfo.hProcess != IntPtr.Zero) CloseHandle(procInfo.hProcess);
                // Zeroed so the returned struct carries no values of handles that are already
                // closed.
                procInfo.hThread = procInfo.hProcess = IntPtr.Zero;
            }
        }
    }
}
