/*
 * Holds one product's licensing state in static fields and runs its activation check through the
 * QLM license library. init stores the product identity and paths, makes each path end in a
 * backslash, loads settings and defines the product on the shared QlmLicense. It then computes
 * MachineID, initialises ClientManager and ProductManager, and calls checkProductLicense. That
 * check passes control to productValid, productDemo or productInvalid, which set isProductActif
 * and isProductDemo and run follow-up chosen by ProductName. createPDFOffLineActivation reads the
 * same static state to write an activation request PDF. Each method catches and logs its own
 * exceptions.
 */
using System;
using InteractiveStudios.QlmLicenseLib;
using OPI;
using Microsoft.Win32;
using PeldaRa;

namespace ActivationAPI
{
    public static class ActivationManager
    {
        #region Properties

        /// <summary>
        /// Product identity, written by init. ProductID, ProductName, both version numbers and both
        /// keys are passed to MyLicense.DefineProduct, and ProductName also picks the branch in the
        /// three outcome switches.
        /// </summary>
        public static int ProductID;
        public static string ProductName;
        public static string ProductFriendlyName;
        public static int ProductMajorVersion;
        public static int ProductMinorVersion;
        public static string ProductEncryptionKey;
        public static string ProductPersistenceKey;
        /// <summary>
        /// Demo text: MessageInfo shows it in its key box, and the offline request PDF prints it
        /// under the email-or-fax line.
        /// </summary>
        public static string ProductDemo;

        /// <summary>
        /// Backing fields for the read-only path properties. Only init writes them, and afterwards
        /// each ends with a backslash, so callers can append a file name directly.
        /// </summary>
        private static string _pathDLL;
        private static string _pathConfig;
        private static string _pathWorkspace;

        public static string PathDLL
        {
            get { return ActivationManager._pathDLL; }
        }

        public static string PathConfig
        {
            get { return ActivationManager._pathConfig; }
        }

        public static string PathWorkspace
        {
            get { return ActivationManager._pathWorkspace; }
        }

        /// <summary>
        /// Outcome of the last license check. productValid sets (actif true, demo false),
        /// productDemo sets (false, true) and productInvalid sets (false, false). Both stay false
        /// until a check finishes.
        /// </summary>
        public static bool isProductDemo;
        public static bool isProductActif;

        /// <summary>
        /// Empty until init computes it. It is printed as "Machine ID" in the offline request PDF.
        /// </summary>
        public static string MachineID = String.Empty;

        /// <summary>
        /// Shared license object. init sets its communication encryption key and defines the
        /// product before the first check, and checkProductLicense asks it IsEvaluation to tell a
        /// valid license from a demo.
        /// </summary>
        public static QlmLicense MyLicense = new QlmLicense();

        /// <summary>
        /// Compared with ProductName in the outcome switches using an exact, case-sensitive string
        /// match. A ProductName that matches none of them gets only the flag changes.
        /// </summary>
        public const string PRODUCT_ZALRIRO = "ZalriRo";
        public const string PRODUCT_RALRONIX = "RalroNix";
        public const string PRODUCT_OBSL = "OBSL";
        public const string PRODUCT_OFFICE_MANAGER = "OfficeManager";
        public const string PRODUCT_CYTENOR_INOT = "CytenorInot";
        public const string PRODUCT_PRIVELIA = "PRIVELIA";
        public const string PRODUCT_ERP_MANAGER = "SyviRio™ ERP Manager";

        /// <summary>
        /// init overwrites this with its isModeAnonyme argument. It holds true only before init
        /// runs.
        /// </summary>
        public static bool isActivationAnonyme = true;

        #endregion Properties

        #region Methodes

        /// <summary>
        /// Must run before anything else here is relied on, because it fills the static state the
        /// other methods read. If a path argument is null, EndsWith throws and the exception is
        /// logged. The fields already assigned keep their new values, but settings loading, product
        /// definition, MachineID, manager init and the license check are all skipped.
        /// </summary>
        public static void init(int productID, string productName, string productFriendlyName, int productMajorVersion, int productMinorVersion, string productEncryptionKey, string productPersistenceKey, string productDemo,
            string pathDLL, string pathConfig, string pathWorkspace, bool isModeAnonyme)
        {
            try
            {
                ProductDemo = productDemo;
                ProductEncryptionKey = productEncryptionKey;
                ProductID = productID;
                ProductMajorVersion = productMajorVersion;
                ProductMinorVersion = productMinorVersion;
                ProductName = productName;
                ProductFriendlyName = productFriendlyName;
                ProductPersistenceKey = productPersistenceKey;

                ActivationManager.isActivationAnonyme = isModeAnonyme;

                _pathDLL = pathDLL;
                _pathConfig = pathConfig;
                _pathWorkspace = pathWorkspace;

                //S'assurer que le path se termine par "\"
                if (!_pathDLL.EndsWith("\\")) { _pathDLL += "\\"; };
                if (!_pathConfig.EndsWith("\\")) { _pathConfig += "\\"; };
                if (!_pathWorkspace.EndsWith("\\")) { _pathWorkspace += "\\"; };

                // Loads the config belonging to this assembly's file, named after the namespace.
                // For example, a PathDLL of C:\App\ gives C:\App\ActivationAPI.dll. This has to
                // come before the OPISettings.get calls that follow.
                OPISettings.loadConfigByFileName(_pathDLL + typeof(ActivationManager).Namespace.ToString() + ".dll");

                // The communication key comes from the settings just loaded. The product is then
                // defined with the values stored above, so the license object describes this
                // product before any validation.
                MyLicense.CommunicationEncryptionKey = OPISettings.get("QLMCommunicationEncryptionKey");
                MyLicense.DefineProduct(ActivationManager.ProductID, ActivationManager.ProductName, ActivationManager.ProductMajorVersion, ActivationManager.ProductMinorVersion, ActivationManager.ProductEncryptionKey, ActivationManager.ProductPersistenceKey);

                // Le producID calculant de machine sera composer de PU + IdDisque
                if (GESCOMUtility.IsSpecialActivation)
                    MachineID = OPI.EncryptionDecryption.EncryptString(OPI.MachineInfos.GetProductId() + "@" + OPI.MachineInfos.GetMachineName());
                else
                    MachineID = OPI.MachineInfos.GetCPUId() + "@" + OPI.MachineInfos.GetVolumeSerial();

                // Both managers are initialised before the check because checkProductLicense reads
                // ProductManager.MyProduct.
                ClientManager.init();
                ProductManager.init();

                checkProductLicense();
            }
            catch (System.Exception ex)
            {
                LogFileManager.Error("", typeof(ActivationManager), ex);
            }
        }

        /// <summary>
        /// Can be called again after init to refresh the outcome flags. It relies on
        /// ProductManager.MyProduct and MyLicense being prepared by init.
        /// </summary>
        public static void checkProductLicense()
        {
            try
            {
                int TrialDaysRemaining = ProductManager.MyProduct.validate();

                // activateOffLine returning false leads to productInvalid whatever the evaluation
                // status. True with an evaluation license leads to productDemo, and true otherwise
                // to productValid. If validate or activateOffLine throws, no outcome method runs
                // and the flags keep their previous values.
                bool ProductActBit = ProductManager.MyProduct.activateOffLine();

                if (!ProductActBit)
                {
                    productInvalid();
                }
                else
                {
                    if (MyLicense.IsEvaluation())
                    {
                        productDemo();
                    }
                    else
                    {
                        productValid();
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogFileManager.Error("", typeof(ActivationManager), ex);
            }
        }

        /// <summary>
        /// Marks the product as fully active, then runs the follow-up tied to ProductName. For the
        /// three user-count products this is checkNbrUsers, and for the CytenorInot, PRIVELIA and
        /// ERP-manager constants it is ResetLicenseParameters.
        /// </summary>
        public static void productValid()
        {
            try
            {
                isProductActif = true;
                isProductDemo = false;

                switch (ActivationManager.ProductName)
                {
                    // ZalriRo, RalroNix and OBSL share one user-count check.
                    case PRODUCT_ZALRIRO:
                        DedicatedOBSL_ZalriRo_RalroNix.checkNbrUsers();
                        break;
                    case PRODUCT_RALRONIX:
                        DedicatedOBSL_ZalriRo_RalroNix.checkNbrUsers();
                        break;
                    case PRODUCT_OBSL:
                        DedicatedOBSL_ZalriRo_RalroNix.checkNbrUsers();
                        break;
                    case PRODUCT_OFFICE_MANAGER:
                        // Only this branch of productValid runs the assistance-months check, and
                        // it runs before the registry flag is written.
                        DedicatedOfficeManager.checkNbrMoisAssistance();

                        // Creates or opens the product's key under HKEY_LOCAL_MACHINE with
                        // read-write access and stores the encrypted string "true" as
                        // Activationkey. Writing under LocalMachine needs rights the process may
                        // not have; if it lacks them, CreateSubKey throws and the catch below logs
                        // it.
                        string key1 = "SOFTWARE\\SyviRio\\" + ActivationManager.ProductName;
                        RegistryKey OPI1 = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key1, RegistryKeyPermissionCheck.ReadWriteSubTree);
                        OPI1.SetValue("Activationkey", EncryptionDecryption.EncryptString("true"));
                        break;
                    case PRODUCT_CYTENOR_INOT:
                        DedicatedCytenorInot.ResetLicenseParameters();
                        break;
                    case PRODUCT_PRIVELIA:
                        DedicatedPRIVELIA.ResetLicenseParameters();
                        break;
                    case PRODUCT_ERP_MANAGER:
                        DedicatedGescom100.ResetLicenseParameters();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                LogFileManager.Error("", typeof(ActivationManager), ex);
            }
        }

        /// <summary>
        /// Takes the same per-product actions as productValid, except that the office-manager
        /// branch skips checkNbrMoisAssistance. That branch still writes an encrypted "true", so
        /// the registry value alone does not separate a demo from a full activation.
        /// </summary>
        public static void productDemo()
        {
            try
            {
                isProductActif = false;
                isProductDemo = true;

                switch (ActivationManager.ProductName)
                {
                    case PRODUCT_ZALRIRO:
                        DedicatedOBSL_ZalriRo_RalroNix.checkNbrUsers();
                        break;
                    case PRODUCT_RALRONIX:
                        DedicatedOBSL_ZalriRo_RalroNix.checkNbrUsers();
                        break;
                    case PRODUCT_OBSL:
                        DedicatedOBSL_ZalriRo_RalroNix.checkNbrUsers();
                        break;
                    case PRODUCT_OFFICE_MANAGER:
                        string key = "SOFTWARE\\SyviRio\\" + ActivationManager.ProductName;
                        RegistryKey OPI1 = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree);
                        OPI1.SetValue("Activationkey", EncryptionDecryption.EncryptString("true"));
                        break;
                    case PRODUCT_CYTENOR_INOT:
                        DedicatedCytenorInot.ResetLicenseParameters();
                        break;
                    case PRODUCT_PRIVELIA:
                        DedicatedPRIVELIA.ResetLicenseParameters();
                        break;
                    case PRODUCT_ERP_MANAGER:
                        DedicatedGescom100.ResetLicenseParameters();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                LogFileManager.Error("", typeof(ActivationManager), ex);
            }
        }

        /// <summary>
        /// Only two products get follow-up after the flags are cleared. The office-manager registry
        /// value is set to an encrypted "false", and the ERP-manager branch resets its license
        /// parameters as it does in the other outcomes. The other listed products do nothing extra.
        /// </summary>
        public static void productInvalid()
        {
            try
            {
                isProductActif = false;
                isProductDemo = false;

                switch (ActivationManager.ProductName)
                {
                    case PRODUCT_ZALRIRO:
                        break;

                    case PRODUCT_RALRONIX:
                        break;

                    case PRODUCT_OBSL:
                        break;

                    case PRODUCT_OFFICE_MANAGER:
                        // Same key path as in the other outcomes, so this overwrites the earlier
                        // "true" with the encrypted "false".
                        string key = "SOFTWARE\\SyviRio\\" + ActivationManager.ProductName;
                        RegistryKey OPI1 = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree);
                        OPI1.SetValue("Activationkey", EncryptionDecryption.EncryptString("false"));
                        break;
                    case PRODUCT_CYTENOR_INOT:
                        break;

                    case PRODUCT_PRIVELIA:
                        break;

                    case PRODUCT_ERP_MANAGER:
                        DedicatedGescom100.ResetLicenseParameters();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                LogFileManager.Error("",typeof(ActivationManager), ex);
            }
        }

        /// <summary>
        /// Builds a one-page PDF with PDFBox and saves it in the workspace under the file name from
        /// the FileClientPDF setting, then opens it. The page carries the demo text, the contact
        /// fields of ClientManager.Client, the given product's activation key and name, MachineID
        /// and the machine name. init must have run first so that PathWorkspace, the settings and
        /// ClientManager.Client are in place.
        /// </summary>
        public static void createPDFOffLineActivation(Product product)
        {
            try
            {
                org.apache.pdfbox.pdmodel.PDDocument prmDocument = new org.apache.pdfbox.pdmodel.PDDocument();
                org.apache.pdfbox.pdmodel.PDPage page = new org.apache.pdfbox.pdmodel.PDPage();
                prmDocument.addPage(page);

                // Lines containing only NewLine act as blank spacers between blocks. Every
                // WriteText call passes Helvetica and the same final argument 50, with size 18 for
                // the title and 14 elsewhere.
                String retourDeLigne = System.Environment.NewLine;
                GESCOMUtility.SetMetadatas(prmDocument, "Request Activation Key For " + ProductName, "Request Activation Key For " + ProductName, "Activation Key, " + ProductName, ProductName, ProductName, "Expires", "0");

                GESCOMUtility.WriteText(prmDocument, page, "Request Activation Key For " + ProductName, 18, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, retourDeLigne, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, retourDeLigne, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, OPI.I18n._("ActivationAPI.email.or.fax"), 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, ProductDemo, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, retourDeLigne, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, retourDeLigne, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Full Name : " + ClientManager.Client.FullName, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Company : " + ClientManager.Client.Company, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Adress : " + ClientManager.Client.Adresse, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Zip Code : " + ClientManager.Client.CodePostal, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Town : " + ClientManager.Client.Ville, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Country : " + ClientManager.Client.Pays, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Email : " + ClientManager.Client.Mail, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Phone : " + ClientManager.Client.Tel, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Fax : " + ClientManager.Client.Fax, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, retourDeLigne, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, retourDeLigne, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "License Key : " + product.ActivationKey, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Machine ID : " + MachineID, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Machine Name : " + System.Environment.MachineName, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);
                GESCOMUtility.WriteText(prmDocument, page, "Product Name : " + product.Name, 14, org.apache.pdfbox.pdmodel.font.PDType1Font.HELVETICA, 50);

                // The document is saved and closed before the file is opened, so the complete file
                // is on disk when the viewer reads it.
                prmDocument.save(ActivationManager.PathWorkspace + OPISettings.get("FileClientPDF"));
                prmDocument.close();

                // Only a file name is set, so Start hands the PDF to the application associated
                // with that file type. If no such application exists, the exception is logged.
                System.Diagnostics.Process fileProgram = new System.Diagnostics.Process();
                fileProgram.StartInfo.FileName = ActivationManager.PathWorkspace + OPISettings.get("FileClientPDF");
                fileProgram.Start();
            }
            catch (System.Exception ex)
            {
                LogFileManager.Error("", typeof(ActivationManager), ex);
            }
        }
        #endregion Methodes
    }
}
