using System.Configuration;

namespace OPI
{
    /// <summary>
    /// appSettings of one program or library: the running program's own .config until
    /// loadConfigByFileName points it at "&lt;exe or dll path&gt;.config".
    /// </summary>
    public static class OPISettings
    {
        private static Configuration _config;

        public static void loadConfigByFileName(string exeOrDllPath)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = exeOrDllPath + ".config" };
            _config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        public static string get(string key)
        {
            if (_config == null) return ConfigurationManager.AppSettings[key];
            return _config.AppSettings.Settings[key]?.Value;
        }
    }
}
