// A stand-in for the PDFCreator COM host, not the real thing: it keeps the conversion profiles in
// memory, shared by every instance in the process, and offers only the profile calls the callers make.
using System.Collections.Generic;

namespace PDFCreator
{
    public class clsPDFCreatorClass
    {
        private static readonly Dictionary<string, clsPDFCreatorOptions> Profiles = new Dictionary<string, clsPDFCreatorOptions>();

        public bool cProfileExists(string profileName)
        {
            return Profiles.ContainsKey(profileName);
        }

        public bool cAddProfile(string profileName, clsPDFCreatorOptions options)
        {
            if (Profiles.ContainsKey(profileName)) return false;
            Profiles.Add(profileName, options);
            return true;
        }

        public bool cDeleteProfile(string profileName)
        {
            return Profiles.Remove(profileName);
        }

        public bool cRenameProfile(string oldName, string newName)
        {
            if (!Profiles.TryGetValue(oldName, out clsPDFCreatorOptions options) || Profiles.ContainsKey(newName)) return false;
            Profiles.Remove(oldName);
            Profiles.Add(newName, options);
            return true;
        }
    }
}
