/*
 * Holds three boolean switches parsed from the command line. Each one starts false, and each
 * property simply reads or writes its field with no checks.
 */
namespace ElevatedPrivilegesOnDemand
{
    internal class ApplicationSettings
    {
        private bool _doFlag;
        private bool _engageFlag;
        private bool _usageFlag;

        public bool DoFlag
        {
            get { return _doFlag; }
            set { _doFlag = value; }
        }

        public bool EngageFlag
        {
            get { return _engageFlag; }
            set { _engageFlag = value; }
        }

        public bool UsageFlag
        {
            get { return _usageFlag; }
            set { _usageFlag = value; }
        }
    }
}
