using System;
using System.IO;
using System.Linq;
using ActivationAPI;
using OPI;
using UglyToad.PdfPig;
using Xunit;

// ActivationManager is static: the tests of this class run one after the other.
public class ActivationTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for every test, so each test gets its own
    /// workspace, and init runs again in the constructor.
    /// </summary>
    private readonly string _workspace = Path.Combine(Path.GetTempPath(), "ActivationTests-" + Guid.NewGuid().ToString("N"));

    public ActivationTests()
    {
        Directory.CreateDirectory(_workspace);
        // the product settings 019 ships (GESCOMUIL.exe.config), ActivationAPI.dll.config next to the binaries
        ActivationManager.init(1, ActivationManager.PRODUCT_ERP_MANAGER, "ERP Manager", 6, 0, "", "", "false",
            AppDomain.CurrentDomain.BaseDirectory, _workspace, _workspace, true);
    }

    public void Dispose()
    {
        // A recursive delete, so the PDF a test writes into the workspace goes with it.
        Directory.Delete(_workspace, true);
    }

    [Fact]
    public void InitEndsNotActivated()
    {
        Assert.NotEmpty(ActivationManager.MachineID);
        Assert.NotNull(ProductManager.MyProduct);
        Assert.False(Security.IsProductActivated());
    }

    [Fact]
    public void OffLineRequestPdfHoldsMachineIdAndProduct()
    {
        // The client name sits on shared static state and must be set before the PDF is generated
        // for it to appear there.
        ClientManager.Client.FullName = "Jeanne Martin";
        ActivationManager.createPDFOffLineActivation(ProductManager.MyProduct);

        // The request is expected in the workspace passed to init, under the file name of the
        // FileClientPDF setting.
        string pdf = Path.Combine(_workspace, OPISettings.get("FileClientPDF"));
        using (PdfDocument doc = PdfDocument.Open(pdf))
        {
            // GetWords splits on spaces, so "Jeanne Martin" and "ERP Manager" come out as separate
            // words; the asserts look for single words in the joined text.
            string text = string.Join("\n", doc.GetPage(1).GetWords().Select(w => w.Text));
            Assert.Contains(ActivationManager.MachineID, text);
            Assert.Contains("Martin", text);
            Assert.Contains("ERP", text);
        }
    }
}
