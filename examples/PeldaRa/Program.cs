/*
 * Builds a small history tree in the history database: one parent row whose id comes from the
 * current time, then two child rows whose ids add "_1" and "_2". Each child is inserted as
 * InProgress and then updated through the log id that the insert returned. The first child ends
 * archived and the second in error. After each update, the parent's status is rolled up again, and
 * both rows are read back and printed.
 */
using System;
using PeldaRa;
using static PeldaRa.GESCOMEnum;

namespace PeldaRa.Example
{
    /// <summary>
    /// Writes the history of a document split in two parts into the local history database
    /// (&lt;bin&gt;/Historic/ErpManager.db), updates the parts as the output program would, rolls
    /// their statuses up into the parent and prints the rows read back.
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            // Day, month, year and time down to millionths of a second, so two runs give different
            // parent ids unless they start within the same millionth.
            string parentId = DateTime.Now.ToString("ddMMyyyyHHmmssffffff");
            DBHelperHistory.AddHistoryItem(new HistoryItem { FileId = parentId, Title = "scan.pdf", Author = Environment.UserName, Status = StatusDocument.InsertionSgbd.ToString(), InfoMessage = ErrorMessage.None.ToString(), OutputType = OutputType.Unknown.ToString(), NumberOfPages = "4" });

            for (int part = 1; part <= 2; part++)
            {
                string partId = parentId + "_" + part;
                // The returned log id is what the update below passes as LogId, so it rewrites
                // this row rather than adding another.
                int logId = DBHelperHistory.AddHistoryItem(new HistoryItem { FileId = partId, Title = "scan_" + part + ".pdf", ParentFileId = parentId, Status = StatusDocument.InProgress.ToString(), InfoMessage = ErrorMessage.None.ToString(), OutputType = OutputType.Archive.ToString(), NumberOfPages = "2", Model = "Facture" });
                // Only part 1 succeeds, so the parent ends up rolling up one archived child and
                // one failed child.
                bool archived = part == 1;
                DBHelperHistory.UpdateHistoryItem(new HistoryItem
                {
                    LogId = logId, FileId = partId, Model = "Facture", OutputType = OutputType.WindowsFolder.ToString(),
                    Status = (archived ? StatusDocument.InputArchived : StatusDocument.Error).ToString(),
                    InfoMessage = archived ? "NorvaNor.Core.HistoricManager.HistoryElements.DocumentArchived" : "PeldaRa.Output.OutputWindowsFolder.OutputFolderMissing",
                    RootPathOrDmsAdress = "/srv/archive", OutputPath = archived ? "/srv/archive/Facture" : null, FileNameOrId = archived ? "F-0001.pdf" : null
                });
                // This runs inside the loop, so the first roll-up sees only part 1; part 2 does
                // not exist yet.
                HelperHistory.UpdateParentItemStatusAndEndProcessing(parentId, false, true);
                Print(DBHelperHistory.GetHistoryItem(partId));
                Print(DBHelperHistory.GetHistoryItem(parentId));
            }
        }

        private static void Print(HistoryItem item)
        {
            // The columns are left-aligned to widths 4, 24, 12 and 15, so the rows of both parts
            // line up under each other.
            Console.WriteLine("{0,-4} {1,-24} {2,-12} {3,-15} {4} {5}", item.LogId, item.FileId, item.Title, item.Status, item.EndProcessing, item.OutputPath);
        }
    }
}
