/*
 * Carries a string identifier and value, with an optional file name. The constructors fill none,
 * two or all three of these fields and leave the rest null.
 */
namespace PeldaRa.History.Core
{
    public class CustomObject
    {
        public string ID { get; set; }
        public string Value { get; set; }
        public string FileName { get; set; }

        public CustomObject()
        {

        }

        public CustomObject(string id, string value)
        {
            ID = id;
            Value = value;
        }

        public CustomObject(string id, string value, string fileName)
        {
            ID = id;
            Value = value;
            FileName = fileName;
        }
    }
}
