using System;
using System.IO;
using System.Linq;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.font;
using OPI;
using PeldaRa;
using PeldaRa.Input;

namespace Zones.Tests
{
    /// <summary>Test documents and the shipped model pointed at a test output folder.</summary>
    internal static class Pdf
    {
        public static string Example => Path.Combine(GESCOMConst.BIN_FOLDER, "Facture.pdf");

        /// <summary>A Letter-size PDF; each text is (page, left, baseline from the top, text), size 12.</summary>
        public static string Make(params (int page, float x, float y, string text)[] texts)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            using (var doc = new PDDocument())
            {
                for (int p = 1; p <= texts.Max(t => t.page); p++)
                {
                    var page = new PDPage();
                    doc.addPage(page);
                    var stream = new PDPageContentStream(doc, page, false, true);
                    foreach (var t in texts.Where(t => t.page == p))
                    {
                        stream.beginText();
                        stream.setFont(PDType1Font.HELVETICA, 12);
                        stream.newLineAtOffset(t.x, 792 - t.y);
                        stream.showText(t.text);
                        stream.endText();
                    }
                    stream.close();
                }
                doc.save(path);
            }
            return path;
        }

        /// <summary>Points the folder output of the shipped model "Facture" at a new empty folder, with or without manual validation.</summary>
        public static string NewOutputRoot(bool manualValidation = false)
        {
            string root = Path.Combine(Path.GetTempPath(), "zones-" + Guid.NewGuid().ToString("N"));
            var models = ObjectXMLSerializer<Models>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);
            var model = models.Erps.First(e => e.Name == "Other").ZoneModels.First(m => m.Name == "Facture");
            model.OutputsWindowsFolder[0].RootFolder = root;
            model.UseManualValidation = manualValidation.ToString();
            models.Save(GESCOMConst.MODELESDOCUMENTS_FILE);
            return root;
        }

        /// <summary>GESCOMOutPut arguments as 009 builds them for the example document.</summary>
        public static string[] OutputArgs(string type, string fileId, int logId, string montant) => new[]
        {
            type, "1", fileId, logId.ToString(), "Facture.pdf", "Facture", "", Example, "False",
            "Numero=1001==VARCHAR==1=105|108|100|18||==", "Client=DUPONT SA==VARCHAR==1=105|88|200|18||==",
            "Date=15-03-2024==DATE==1=385|108|100|18||=350|108|35|14=", "Montant=" + montant + "==DECIMAL==1===300|380|290|20"
        };
    }
}
