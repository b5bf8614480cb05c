/*
 * Adds a DirectoryInfo extension that creates a directory and any missing parents, root first.
 */
using System.IO;

namespace Updater
{
    public static class DirectoryInfoExtensions
    {
        public static void CreateDirectory(this DirectoryInfo dirInfo)
        {
            if (dirInfo.Parent != null) CreateDirectory(dirInfo.Parent);
            if (!dirInfo.Exists) dirInfo.Create();
        }
    }
}
