/*
 * Holds search criteria for history entries: text fields that may be null or empty, plus nullable
 * From/To bounds for processing end date and page count.
 */
using System;

namespace PeldaRa.History.Core
{
    public class FilterObject
    {
        public FilterObject()
        {
        }

        public string Status { get; set; }
        public string Title { get; set; }
        public DateTime? EndProcessingFrom { get; set; }
        public DateTime? EndProcessingTo { get; set; }
        public int? NumberOfPagesFrom { get; set; }
        public int? NumberOfPagesTo { get; set; }
        public string Output { get; set; }
        public string InfoMessage { get; set; }
        public string Model { get; set; }

        /// <summary>
        /// True only when all nine criteria are unset. For example, a Title of "" still counts as
        /// unset, while NumberOfPagesFrom = 0 counts as set.
        /// </summary>
        public bool isNullFilterObject()
        {
            return string.IsNullOrEmpty(Status) && string.IsNullOrEmpty(Title) &&
                   !EndProcessingFrom.HasValue && !EndProcessingTo.HasValue && !NumberOfPagesFrom.HasValue &&
                   !NumberOfPagesTo.HasValue && string.IsNullOrEmpty(Output) && string.IsNullOrEmpty(InfoMessage) &&
                   string.IsNullOrEmpty(Model);
        }
    }
}
