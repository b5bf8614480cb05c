/*
 * Plain data class for rows of the T_HISTORIC set in ErpManagerEntities: a file, its processing
 * times, status and output destination. Entity Framework fills its properties.
 */
using System;

namespace GESCOMDAL
{
    public class T_HISTORIC
    {
        public long Id { get; set; }
        public string FileId { get; set; }
        public string Title { get; set; }
        public string ParentFileId { get; set; }
        public string Author { get; set; }
        public Nullable<System.DateTime> PrintDate { get; set; }
        public Nullable<System.DateTime> BeginProcessing { get; set; }
        public Nullable<System.DateTime> EndProcessing { get; set; }
        public string Status { get; set; }
        public string InfoMessage { get; set; }
        public string OutputType { get; set; }
        public string RootPathOrDmsAdress { get; set; }
        public string IdOutput { get; set; }
        public string OutputPath { get; set; }
        public string FileNameOrId { get; set; }
        /// <summary>
        /// Nullable, so a row can lack a page count; check HasValue before reading Value.
        /// </summary>
        public Nullable<long> NumberOfPages { get; set; }
        public string FileIndex { get; set; }
        /// <summary>
        /// Three-state flag: null means nothing was stored, which is distinct from false.
        /// </summary>
        public Nullable<bool> IsFileSplitted { get; set; }
        public string Model { get; set; }
    }
}
