using System;
using System.IO;
using System.Xml.Linq;

namespace OPI
{
    /// <summary>
    /// User preferences kept as attributes of one &lt;Preferences&gt; element in an XML file, written
    /// back on every change.
    /// </summary>
    public static class PreferencesManager
    {
        public static string PreferencesFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Preferences.xml");

        private static XElement Read()
        {
            return File.Exists(PreferencesFile) ? XElement.Load(PreferencesFile) : new XElement("Preferences");
        }

        public static string GetValueOfAttribute(string key)
        {
            return (string)Read().Attribute(key);
        }

        public static void SetAttributeValue(string key, string value)
        {
            var preferences = Read();
            preferences.SetAttributeValue(key, value);
            preferences.Save(PreferencesFile);
        }
    }
}
