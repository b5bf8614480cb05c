using System;
using System.IO;

namespace PeldaRa.Input
{
    /// <summary>
    /// A document handed to the processing: its path and name, its history ids, and the author and
    /// print date recorded in the history (owner of the file session and the file's creation time,
    /// written "yyyy-MM-dd HH:mm:ss" so any culture parses it).
    /// </summary>
    public class FileInputEventArgs : EventArgs
    {
        public FileInputEventArgs() { }

        public FileInputEventArgs(string fullPath, string fileName)
        {
            FullPath = fullPath;
            FileName = fileName;
            Author = Environment.UserName;
            PrintDate = (File.Exists(fullPath) ? File.GetCreationTime(fullPath) : DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
        }

        public FileInputEventArgs(string fullPath, string fileName, string fileId) : this(fullPath, fileName)
        {
            FileId = fileId;
        }

        public string FullPath { get; private set; }
        public string FileName { get; private set; }
        public string FileId { get; set; }
        public int LogId { get; set; }
        public string ParentFileId { get; set; }
        public string Author { get; private set; }
        public string PrintDate { get; private set; }
    }
}
