using System.IO;
using System.Reflection;
using PeldaRa;
using PeldaRa.Output;
using Xunit;
using static PeldaRa.GESCOMEnum;

namespace Zones.Tests
{
    /// <summary>Sending a document to a folder (OutputWindowsFolder) and GESCOMOutPut's history row.</summary>
    public class OutputTests
    {
        [Fact]
        public void FolderSendFollowsTheConditionAndRenamesOnAClash()
        {
            string root = Pdf.NewOutputRoot();
            string folder = Path.Combine(root, "DUPONT SA");

            var sent = new OutputWindowsFolder().Send(Pdf.OutputArgs("WindowsFolder", "f", 1, "1 234,50"), 8);
            var again = new OutputWindowsFolder().Send(Pdf.OutputArgs("WindowsFolder", "f", 1, "1 234,50"), 8);
            var refused = new OutputWindowsFolder().Send(Pdf.OutputArgs("WindowsFolder", "f", 1, "50,00"), 8);

            Assert.True(sent.SendResponse);
            Assert.Equal("Facture_1001_15-03-2024.pdf", sent.IdNameDocument);
            Assert.Equal(folder, sent.OutputPath);
            Assert.True(File.Exists(Path.Combine(folder, "Facture_1001_15-03-2024.pdf")));
            Assert.Equal("Facture_1001_15-03-2024_0.pdf", again.IdNameDocument);
            Assert.True(File.Exists(Path.Combine(folder, "Facture_1001_15-03-2024_0.pdf")));
            Assert.False(refused.SendResponse);
            Assert.True(refused.ErrorFromCondition);
            Assert.Equal(2, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public void GescomOutPutWritesTheResultIntoTheHistoryRow()
        {
            string root = Pdf.NewOutputRoot(), okId = System.Guid.NewGuid().ToString("N"), koId = System.Guid.NewGuid().ToString("N");
            int archived = DBHelperHistory.AddHistoryItem(new HistoryItem { FileId = okId, Title = "Facture.pdf", Status = StatusDocument.InProgress.ToString() });
            int ignored = DBHelperHistory.AddHistoryItem(new HistoryItem { FileId = koId, Title = "Facture.pdf", Status = StatusDocument.InProgress.ToString() });
            var main = Assembly.Load("GESCOMOutPut").GetType("GESCOMOutPut.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);

            main.Invoke(null, new object[] { Pdf.OutputArgs("WindowsFolder", okId, archived, "1 234,50") });
            main.Invoke(null, new object[] { Pdf.OutputArgs("WindowsFolder", koId, ignored, "50,00") });

            var ok = DBHelperHistory.GetHistoryItem(okId);
            Assert.Equal(StatusDocument.InputArchived.ToString(), ok.Status);
            Assert.Equal("Facture_1001_15-03-2024.pdf", ok.FileNameOrId);
            Assert.Equal(Path.Combine(root, "DUPONT SA"), ok.OutputPath);
            Assert.True(string.IsNullOrEmpty(ok.FileIndex));
            var ko = DBHelperHistory.GetHistoryItem(koId);
            Assert.Equal(StatusDocument.Ignored.ToString(), ko.Status);
            Assert.StartsWith("\"WindowsFolder\" \"1\" \"" + koId + "\"", ko.FileIndex);
        }
    }
}
