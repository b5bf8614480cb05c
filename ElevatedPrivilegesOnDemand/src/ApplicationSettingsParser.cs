/*
 * Turns command-line arguments into settings by matching each one exactly against known switches.
 * Unknown arguments are ignored, and an empty sequence gives all flags false.
 */
namespace ElevatedPrivilegesOnDemand
{
    using System.Collections.Generic;

    internal class ApplicationSettingsParser
    {
        public static ApplicationSettings Parse(IEnumerable<string> args)
        {
            ApplicationSettings settings = new ApplicationSettings();

            foreach (string arg in args)
            {
                switch (arg)
                {
                    case "-?":
                        // Returns a new object instead of settings, so any flags seen before -?
                        // are dropped; for example, "--do -?" gives only UsageFlag true.
                        return new ApplicationSettings { UsageFlag = true };

                    case "--do":
                        settings.DoFlag = true;

                        break;

                    case "--engage":
                        settings.EngageFlag = true;

                        break;
                }
            }

            return settings;
        }
    }
}
