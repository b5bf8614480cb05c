using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace OPI
{
    /// <summary>
    /// Translations. The file (shipped as Configuration\I18n.xml) holds one &lt;Language name="FR-FR"&gt;
    /// element per language, each with &lt;Text key="..."&gt;translation&lt;/Text&gt; entries. A key missing
    /// in the chosen language is taken from the default language; an unknown key gives null, and
    /// callers then fall back to the key itself.
    /// </summary>
    public static class I18n
    {
        private static Dictionary<string, string> _texts = new Dictionary<string, string>();
        private static Dictionary<string, string> _defaultTexts = new Dictionary<string, string>();

        public static void Init(string lang, string defaultLang, string i18nFile, string productName)
        {
            var doc = XDocument.Load(i18nFile);
            _texts = ReadLanguage(doc, lang);
            _defaultTexts = ReadLanguage(doc, defaultLang);
            OPIConst.ProductName = productName;
        }

        private static Dictionary<string, string> ReadLanguage(XDocument doc, string lang)
        {
            var texts = new Dictionary<string, string>();
            foreach (var language in doc.Root.Elements("Language"))
                if (string.Equals((string)language.Attribute("name"), lang, StringComparison.OrdinalIgnoreCase))
                    foreach (var text in language.Elements("Text"))
                        texts[(string)text.Attribute("key")] = text.Value;
            return texts;
        }

        public static string _(string key)
        {
            if (key == null) return null;
            if (_texts.TryGetValue(key, out string text)) return text;
            return _defaultTexts.TryGetValue(key, out text) ? text : null;
        }
    }

    /// <summary>
    /// The string-extension form, key._(). It lives apart from I18n because `using static OPI.I18n`
    /// would not let callers write _(key) if I18n._ were an extension method.
    /// </summary>
    public static class I18nExtensions
    {
        public static string _(this string key) { return I18n._(key); }
    }
}
