// Stand-in for InteractiveStudios.QlmLicenseLib.QlmLicense, the third-party licence library and its
// licence server (not the real thing). It ALWAYS refuses: no key
// validates, on-line and off-line activation fail, nothing is an evaluation licence. It makes no key.

namespace InteractiveStudios.QlmLicenseLib
{
    public class QlmLicense
    {
        /// <summary>Validation result flag of a refused key (the licence screen reads 8, 16, 32, 128 and 256 as invalid).</summary>
        public const int KeyRefused = 8;

        private const string Refused = "Licence server stand-in: the licence key is refused.";

        public string CommunicationEncryptionKey { get; set; }

        /// <summary>Names the product the keys are checked for; a server that refuses every key needs nothing of it.</summary>
        public void DefineProduct(int productID, string productName, int majorVersion, int minorVersion, string encryptionKey, string persistenceKey)
        {
        }

        /// <summary>Checks a licence key (and the machine key of an off-line activation) for this machine: always refused.</summary>
        public int Validate(string licenceKey, string computerKey, string machineID, out string message)
        {
            message = Refused;
            return KeyRefused;
        }

        /// <summary>Asks the licence server for this machine's key: always refused, no machine key comes back.</summary>
        public bool ActivateOnline(string licenceKey, string machineID, out string computerKey, out string message)
        {
            computerKey = null;
            message = Refused;
            return false;
        }

        public bool IsEvaluation()
        {
            return false;
        }
    }
}
