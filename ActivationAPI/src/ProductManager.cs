using System;
using System.IO;
using System.Xml.Serialization;
using OPI;

namespace ActivationAPI
{
    /// <summary>
    /// The licence of this product as stored in &lt;PathConfig&gt;Product.xml: licence key, machine key,
    /// activation date. Validation and activation are asked of ActivationManager.MyLicense.
    /// </summary>
    public static class ProductManager
    {
        public static Product MyProduct;

        private static string ProductFile
        {
            get { return ActivationManager.PathConfig + "Product.xml"; }
        }

        public static void init()
        {
            MyProduct = File.Exists(ProductFile) ? ObjectXMLSerializer<Product>.Load(ProductFile) : new Product { Name = ActivationManager.ProductName };
        }

        public static void saveProduct()
        {
            ObjectXMLSerializer<Product>.Save(MyProduct, ProductFile);
        }
    }

    public class Product
    {
        public string Name { get; set; }
        public string ActivationKey { get; set; }
        public string ComputerKey { get; set; }
        public string ActivationDate { get; set; }

        /// <summary>Bit flags of the last validate(): 2 permanent, 4 evaluation (+64 expired), 512 needs activation, 8/16/32/128/256 invalid.</summary>
        [XmlIgnore] public int ValidationRes { get; set; }
        [XmlIgnore] public string ValidationMsg { get; set; }
        [XmlIgnore] public LicenseInfo ActivationOnlineLicenseInfo { get; set; }
        [XmlIgnore] public string ActivationOnlineMsg { get; set; }
        [XmlIgnore] public string ActivationOfflineMsg { get; set; }

        /// <summary>Checks the licence key and machine key against this machine's MachineID.</summary>
        public int validate()
        {
            string message;
            ValidationRes = ActivationManager.MyLicense.Validate(ActivationKey, ComputerKey, ActivationManager.MachineID, out message);
            ValidationMsg = message;
            return ValidationRes;
        }

        /// <summary>Off-line activation: the stored machine key must make the licence key valid (permanent or unexpired trial) on this machine.</summary>
        public bool activateOffLine()
        {
            int res = validate();
            ActivationOfflineMsg = ValidationMsg;
            return (Validator.isTrue(res, 2) || Validator.isTrue(res, 4)) && (res & (8 | 16 | 32 | 64 | 128 | 256 | 512)) == 0;
        }

        /// <summary>On-line activation: the licence server returns the machine key for this MachineID.</summary>
        public bool activateOnLine()
        {
            string computerKey, message;
            bool activated = ActivationManager.MyLicense.ActivateOnline(ActivationKey, ActivationManager.MachineID, out computerKey, out message);
            ActivationOnlineLicenseInfo = new LicenseInfo { ComputerKey = computerKey };
            ActivationOnlineMsg = message;
            if (activated)
                ComputerKey = computerKey;
            return activated;
        }
    }

    /// <summary>What the licence server answered to an on-line activation.</summary>
    public class LicenseInfo
    {
        public string ComputerKey { get; set; }
    }
}
