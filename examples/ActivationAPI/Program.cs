// Example for ActivationAPI: ActivationManager.init as GESCOMService calls it at start (licence
// server stand-in: it always refuses), then an off-line activation try with the licence key given
// on the command line, then the off-line activation request PDF in <bin>/Configuration/.
// Usage: ActivationAPI.Example.exe [licence key]
using System;
using System.IO;
using ActivationAPI;
using OPI;
using PeldaRa;

class Program
{
    static int Main(string[] args)
    {
        log4net.Config.BasicConfigurator.Configure();
        I18n.Init("FR-FR", GESCOMConst.DefaultLang, GESCOMConst.I18N_FILE, ActivationManager.PRODUCT_ERP_MANAGER);

        // product settings as shipped in 019 GESCOMUIL.exe.config
        ActivationManager.init(1, ActivationManager.PRODUCT_ERP_MANAGER, "ERP Manager", 6, 0, "", "", "false",
            GESCOMConst.BIN_FOLDER, GESCOMConst.CONFIGURATION_FOLDER, GESCOMConst.CONFIGURATION_FOLDER, true);
        Console.WriteLine("Machine ID: " + ActivationManager.MachineID);
        Console.WriteLine("Product activated: " + Security.IsProductActivated() + " (" + ProductManager.MyProduct.ValidationMsg + ")");

        Product product = ProductManager.MyProduct;
        product.ActivationKey = args.Length > 0 ? args[0] : "";
        Console.WriteLine("Off-line activation: " + product.activateOffLine() + " (" + product.ActivationOfflineMsg + ")");

        ClientManager.Client.FullName = "Jeanne Martin";
        ClientManager.Client.Company = "Example SARL";
        ClientManager.Client.Mail = "jeanne.martin@example.org";
        ActivationManager.createPDFOffLineActivation(product);
        string pdf = GESCOMConst.CONFIGURATION_FOLDER + OPISettings.get("FileClientPDF");
        Console.WriteLine("Activation request: " + pdf + (File.Exists(pdf) ? " written" : " NOT written"));
        return Security.IsProductActivated() ? 1 : 0;
    }
}
