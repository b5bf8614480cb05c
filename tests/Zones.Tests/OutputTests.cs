/*
 * Tests the folder output and the GESCOMOutPut program end to end on the shipped Facture model.
 * Pdf.NewOutputRoot redirects the model's folder output to a fresh root. Documents land in a
 * subfolder named after the Client index. GESCOMOutPut.Program.Main is run through reflection with
 * argument arrays from Pdf.OutputArgs, and each history row is then read back.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Output;
using Xunit;
using static PeldaRa.GESCOMEnum;

namespace Zones.Tests
{
    /// <summary>Sending a document to a folder (OutputWindowsFolder) and GESCOMOutPut's history row.</summary>
    public class OutputTests
    {
        [Fact]
        public void FolderSendRenamesOnAClash()
        {
            // The Client index value DUPONT SA names the subfolder under the new root.
            string folder = Path.Combine(Pdf.NewOutputRoot(), "DUPONT SA");

            new OutputWindowsFolder().Send(Pdf.OutputArgs("WindowsFolder", "f", 1, "1 234,50"), 8);
            // The second send finds Facture_1001_15-03-2024.pdf already there, so it adds _0 to
            // the name and does not overwrite.
            var again = new OutputWindowsFolder().Send(Pdf.OutputArgs("WindowsFolder", "f", 1, "1 234,50"), 8);

            Assert.Equal("Facture_1001_15-03-2024_0.pdf", again.IdNameDocument);
            Assert.Equal(2, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public void GescomOutPutWritesTheResultIntoTheHistoryRow()
        {
            string root = Pdf.NewOutputRoot(), okId = System.Guid.NewGuid().ToString("N"), koId = System.Guid.NewGuid().ToString("N"), errorId = System.Guid.NewGuid().ToString("N");
            int archived = DBHelperHistory.AddHistoryItem(new HistoryItem { FileId = okId, Title = "Facture.pdf", Status = StatusDocument.InProgress.ToString() });
            int ignored = DBHelperHistory.AddHistoryItem(new HistoryItem { FileId = koId, Title = "Facture.pdf", Status = StatusDocument.InProgress.ToString() });
            int failed = DBHelperHistory.AddHistoryItem(new HistoryItem { FileId = errorId, Title = "Facture.pdf", Status = StatusDocument.InProgress.ToString() });
            // Main is non-public and static, so it is found through reflection on the loaded
            // assembly.
            var main = Assembly.Load("GESCOMOutPut").GetType("GESCOMOutPut.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var toUnknownServer = Pdf.OutputArgs("Portal", errorId, failed, "1 234,50");
            // Element 1 is the output id. 5 differs from the model's output 1, so this send fails.
            toUnknownServer[1] = "5";
            // A separate shared folder receives the CANCEL copy of the failed document.
            GescomConfiguration.Instance.SharedFolder.Path = root + "-shared";

            main.Invoke(null, new object[] { Pdf.OutputArgs("WindowsFolder", okId, archived, "1 234,50") });
            // Same document with Montant 50,00. This row ends as Ignored and keeps its arguments
            // in FileIndex.
            main.Invoke(null, new object[] { Pdf.OutputArgs("WindowsFolder", koId, ignored, "50,00") });
            main.Invoke(null, new object[] { toUnknownServer });

            var ok = DBHelperHistory.GetHistoryItem(okId);
            Assert.Equal(StatusDocument.InputArchived.ToString(), ok.Status);
            Assert.Equal("Facture_1001_15-03-2024.pdf", ok.FileNameOrId);
            Assert.Equal(Path.Combine(root, "DUPONT SA"), ok.OutputPath);
            Assert.True(string.IsNullOrEmpty(ok.FileIndex));
            var ko = DBHelperHistory.GetHistoryItem(koId);
            Assert.Equal(StatusDocument.Ignored.ToString(), ko.Status);
            Assert.StartsWith("\"WindowsFolder\" \"1\" \"" + koId + "\"", ko.FileIndex);
            // a failed send is kept for a resend: its row is found by the screen, its document in CANCEL
            var error = DBHelperHistory.GetHistoryItemsByFileId(errorId, string.Empty).Single();
            string cancelCopy = Path.Combine(root + "-shared", GESCOMConst.CANCEL_FOLDER, "Facture.pdf");
            Assert.Contains(cancelCopy, error.FileIndex);
            Assert.True(File.Exists(cancelCopy));
        }
    }
}
