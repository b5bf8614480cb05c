/*
 * Tests the history table through DBHelperHistory and HelperHistory. Rows are inserted with Add,
 * changed with UpdateHistoryItem, and read back by file id or through a paged, filtered request.
 * Parent rows are expected to take a status rolled up from their child rows. The table is not
 * emptied between tests, so each test uses fresh GUID file ids or titles that rows from other
 * tests or runs cannot match. Parallel runs are disabled for the assembly because the tests share
 * the table, the configuration singleton and the configuration file.
 */
using System;
using System.IO;
using System.Linq;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.History.Core;
using Xunit;
using static PeldaRa.GESCOMEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeldaRa.Tests
{
    /// <summary>Document history in the local SQLite table T_HISTORIC (created from the shipped schema).</summary>
    public class HistoryTests
    {
        /// <summary>
        /// Gives 32 hex digits without dashes ("N" format), used as a file id or title that only
        /// the calling test can match.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString("N");

        /// <summary>
        /// Inserts one row with fixed author, print time, page count and Archive output type, and
        /// returns the log id AddHistoryItem reports. Tests pass that id back as LogId to update
        /// the same row. A null parentFileId makes a top-level row.
        /// </summary>
        private static int Add(string fileId, string status, string parentFileId = null, string title = "doc.pdf", string infoMessage = "x", string model = "Facture")
        {
            return DBHelperHistory.AddHistoryItem(new HistoryItem
            {
                FileId = fileId, Title = title, ParentFileId = parentFileId, Author = "test", PrintDate = "2024-03-01 10:00:00",
                Status = status, InfoMessage = infoMessage, OutputType = OutputType.Archive.ToString(), NumberOfPages = "2", Model = model
            });
        }

        [Fact]
        public void RowIsAddedUpdatedAndRolledUpIntoItsParent()
        {
            // The parent starts at InsertionSgbd and its one child at InProgress. The child is
            // then archived to a Windows folder before the roll-up runs.
            string parent = NewId(), child = NewId();
            int parentLogId = Add(parent, StatusDocument.InsertionSgbd.ToString());
            int childLogId = Add(child, StatusDocument.InProgress.ToString(), parent, "doc_1.pdf");

            // The child row is expected to change in place rather than gain a second row: it is
            // read back below with the same LogId and with the new status and output path.
            DBHelperHistory.UpdateHistoryItem(new HistoryItem
            {
                LogId = childLogId, FileId = child, Status = StatusDocument.InputArchived.ToString(),
                InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.DocumentArchived", OutputType = OutputType.WindowsFolder.ToString(),
                RootPathOrDmsAdress = "/srv/out", OutputPath = "/srv/out/2024", FileNameOrId = "F-1.pdf", Model = "Facture"
            });
            // With its only child at InputArchived, the parent is expected to become Success and
            // get an EndProcessing value.
            HelperHistory.UpdateParentItemStatusAndEndProcessing(parent, false, true);

            // GetHistoryItem looks a row up by its file id.
            var row = DBHelperHistory.GetHistoryItem(child);
            Assert.Equal(childLogId, row.LogId);
            Assert.Equal(StatusDocument.InputArchived.ToString(), row.Status);
            Assert.Equal("/srv/out/2024", row.OutputPath);
            Assert.Equal(parent, row.ParentFileId);
            var parentRow = DBHelperHistory.GetHistoryItem(parent);
            Assert.Equal(parentLogId, parentRow.LogId);
            Assert.Equal(StatusDocument.Success.ToString(), parentRow.Status);
            Assert.False(string.IsNullOrEmpty(parentRow.EndProcessing));
        }

        [Fact]
        public void EveryStatusWrittenParsesBack()
        {
            // Every StatusDocument value is written on its own row, and all the rows share one
            // fresh title so the title filter returns exactly these rows.
            string title = NewId();
            foreach (StatusDocument status in Enum.GetValues(typeof(StatusDocument)))
                Add(NewId(), status.ToString(), null, title);

            var filter = new FilterObject { Title = title };
            // Asks for page 1 with room for 100 rows, sorted on Status. A row count equal to the
            // number of enum values shows that every stored status is read back.
            var rows = DBHelperHistory.GetHistoryItems(DBHelperHistory.GetHistoryItemsRequest(null, "1", "100", "Status", true, filter));

            Assert.Equal(Enum.GetValues(typeof(StatusDocument)).Length, rows.Count);
            // None of these rows has children, so none is expected to be flagged as split.
            Assert.All(rows, r => Assert.False(r.IsFileSplitted));
        }

        [Fact]
        public void ParentOfMixedPartsIsWarningAndOfFailedPartsError()
        {
            string parent = NewId();
            // One child is archived and one has failed, so the mix is expected to roll up to
            // Warning rather than Success or Error.
            Add(parent, StatusDocument.InsertionSgbd.ToString());
            Add(NewId(), StatusDocument.InputArchived.ToString(), parent);
            Add(NewId(), StatusDocument.Error.ToString(), parent);

            HelperHistory.UpdateParentItemStatusAndEndProcessing(parent, false, true);
            Assert.Equal(StatusDocument.Warning.ToString(), DBHelperHistory.GetHistoryItem(parent).Status);

            // a split parent whose parts all ended as Warning is itself an Error
            string splitParent = NewId();
            int splitLogId = Add(splitParent, StatusDocument.InProgress.ToString());
            Add(NewId(), StatusDocument.Warning.ToString(), splitParent);
            // The update asks for Success with the DocumentSplited error message, yet the
            // assertion below expects the stored status to be Error.
            DBHelperHistory.UpdateHistoryItem(new HistoryItem
            {
                LogId = splitLogId, FileId = splitParent, Status = StatusDocument.Success.ToString(),
                InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.Error." + ErrorMessage.DocumentSplited
            });
            Assert.Equal(StatusDocument.Error.ToString(), DBHelperHistory.GetHistoryItem(splitParent).Status);
        }

        [Fact]
        public void PagesListFilesNotRows()
        {
            string title = NewId();
            string first = NewId();
            // Four rows cover three distinct files, because the first file has two rows.
            Add(first, StatusDocument.InputArchived.ToString(), null, title);
            Add(first, StatusDocument.Error.ToString(), null, title);   // second output of the same file
            Add(NewId(), StatusDocument.InputArchived.ToString(), null, title);
            Add(NewId(), StatusDocument.InputArchived.ToString(), null, title);
            var filter = new FilterObject { Title = title };

            // Three files at two per page give ceil(3 / 2) = 2 pages.
            Assert.Equal("2", DBHelperHistory.GetNumberOfPages("2", null, filter));
            // Page 2, sorted on FileId with a page size of 2, holds the single file left over
            // after page 1.
            var page2 = DBHelperHistory.GetHistoryItems(DBHelperHistory.GetHistoryItemsRequest(null, "2", "2", "FileId", true, filter));
            // Every row on page 2, including both rows if the duplicated file lands there, is
            // expected to carry one FileId.
            Assert.Single(page2.Select(r => r.FileId).Distinct());
        }

        [Fact]
        public void ModelFilterCountsTheSplitParentsItLists()
        {
            string title = NewId(), model = NewId(), parent = NewId();
            // The parent row has no model. Of its child and a separate top-level row, each carries
            // the fresh model.
            Add(parent, StatusDocument.Success.ToString(), null, title, model: "");
            Add(NewId(), StatusDocument.InputArchived.ToString(), parent, title, model: model);
            Add(NewId(), StatusDocument.InputArchived.ToString(), null, title, model: model);
            var filter = new FilterObject { Title = title, Model = model };

            // Out of the three rows, the model filter is expected to list two entries.
            Assert.Equal(2, DBHelperHistory.GetHistoryItems(DBHelperHistory.GetHistoryItemsRequest(null, "1", "10", "FileId", true, filter)).Count);
            // At one entry per page, two listed entries give "2" pages, so the page count agrees
            // with the list.
            Assert.Equal("2", DBHelperHistory.GetNumberOfPages("1", null, filter));
        }

        [Fact]
        public void PurgeRunsOnItsDayKeepsErrorsAndSetsTheNextDay()
        {
            // This is the live preferences object of the singleton, so the changes below are what
            // PurgeHistoric sees.
            var preferences = GescomConfiguration.Instance.Preferences;
            string done = NewId(), failed = NewId();
            Add(done, StatusDocument.InputArchived.ToString());
            Add(failed, StatusDocument.Error.ToString());

            // The file text is kept so that the finally block can put it back after the
            // preferences are changed.
            string settings = File.ReadAllText(GESCOMConst.CONFIGURATION_FILE);
            try
            {
                preferences.PurgeDay = 7;
                // With the next purge still a day away, the purge returns an empty string and
                // deletes nothing.
                preferences.DateNextPurge = DateTime.Today.AddDays(1);
                Assert.Equal(string.Empty, DBHelperHistory.PurgeHistoric(false));
                Assert.Equal(done, DBHelperHistory.GetHistoryItem(done).FileId);

                // Once the purge is due today, the archived row is removed while the Error row
                // stays. The next date moves on by PurgeDay: today + 7 days.
                preferences.DateNextPurge = DateTime.Today;
                Assert.Equal(string.Empty, DBHelperHistory.PurgeHistoric(false));
                // For a removed row, GetHistoryItem returns an object whose FileId is null, not
                // null itself.
                Assert.Null(DBHelperHistory.GetHistoryItem(done).FileId);
                Assert.Equal(failed, DBHelperHistory.GetHistoryItem(failed).FileId);
                Assert.Equal(DateTime.Today.AddDays(7), preferences.DateNextPurge);
            }
            finally
            {
                File.WriteAllText(GESCOMConst.CONFIGURATION_FILE, settings);
            }
        }

        [Fact]
        public void ErrorRowKeepsItsDocumentInTheCancelFolder()
        {
            string share = Path.Combine(Path.GetTempPath(), NewId());
            // The document the row refers to is placed in the TEMP_FILE folder of a fresh shared
            // folder, under the same name as the row's title.
            Directory.CreateDirectory(Path.Combine(share, GESCOMConst.TEMP_FILE));
            File.WriteAllText(Path.Combine(share, GESCOMConst.TEMP_FILE, "scan_2.pdf"), "%PDF");
            // This changes the shared folder on the singleton, which stays changed for later tests
            // in the same process.
            GescomConfiguration.Instance.SharedFolder.Path = share;
            string fileId = NewId();
            int logId = Add(fileId, StatusDocument.InProgress.ToString(), null, "scan_2.pdf");

            // Setting the row to Error with the NoModel message is expected to leave the document
            // in the CANCEL_FOLDER of the shared folder.
            DBHelperHistory.UpdateHistoryItem(new HistoryItem
            {
                LogId = logId, FileId = fileId, Title = "scan_2.pdf", Status = StatusDocument.Error.ToString(),
                InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.Error." + ErrorMessage.NoModel
            });

            Assert.True(File.Exists(Path.Combine(share, GESCOMConst.CANCEL_FOLDER, "scan_2.pdf")));
            // The update still leaves exactly one row for the file id.
            Assert.Single(DBHelperHistory.GetHistoryItemsByFileId(fileId, string.Empty));
        }
    }
}
