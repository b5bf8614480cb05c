using System.Collections.Generic;
using PeldaRa;

namespace NorvaNor
{
    /// <summary>The history rows of one file (one row per output), grouped by FillDataGridHistory.</summary>
    public class HistoryItemsByFileId
    {
        public string FileId { get; set; }
        public string Title { get; set; }
        public string NbPages { get; set; }
        public string Model { get; set; }
        public List<HistoryItem> HistoryItems { get; set; }
    }

    /// <summary>
    /// A row of the grid to build: a split document (its parent row and its parts), or, with no
    /// parent, one file alone.
    /// </summary>
    public class HistoryItemsByParentId
    {
        public HistoryItemsByParentId(HistoryItem parent, List<HistoryItemsByFileId> children)
        {
            Parent = parent;
            Children = children ?? new List<HistoryItemsByFileId>();
        }

        public HistoryItem Parent { get; private set; }
        public List<HistoryItemsByFileId> Children { get; private set; }
    }
}
