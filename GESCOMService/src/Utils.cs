using System;

namespace GESCOMService
{
    internal static class Utils
    {
        /// <summary>True on a 64-bit Windows (32-bit programs are then listed under Wow6432Node).</summary>
        public static bool Is64BitSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
