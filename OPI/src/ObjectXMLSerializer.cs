/*
 * Generic XmlSerializer wrapper: Load and XmlToObject read a T from a file path or XML text, and
 * Save writes a T to a path. Each call builds its own serializer for T and disposes its reader or
 * writer.
 */
using System.IO;
using System.Xml.Serialization;

namespace OPI
{
    /// <summary>
    /// XmlSerializer helper: objects to and from XML files or XML text.
    /// </summary>
    public static class ObjectXMLSerializer<T>
    {
        /// <summary>
        /// A missing or malformed file throws here; GescomConfiguration.Load catches that and falls
        /// back to defaults.
        /// </summary>
        public static T Load(string path)
        {
            using (var reader = new StreamReader(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static void Save(T obj, string path)
        {
            // StreamWriter replaces any existing file at path rather than appending.
            using (var writer = new StreamWriter(path))
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
        }

        public static T XmlToObject(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
