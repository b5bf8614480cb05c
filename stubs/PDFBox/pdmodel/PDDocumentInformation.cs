// Stand-in for org.apache.pdfbox.pdmodel.PDDocumentInformation of Apache PDFBox (through IKVM), not the
// real thing: the document information written by PDDocument.save through PdfPig.
using System.Collections.Generic;
using UglyToad.PdfPig.Writer;

namespace org.apache.pdfbox.pdmodel
{
    /// <summary>
    /// Unlike PDFBox, whose setters write into the document's Info dictionary at once, values wait
    /// here until save calls WriteTo.
    /// </summary>
    public class PDDocumentInformation
    {
        private string _title, _subject, _keywords, _creator, _producer;
        private readonly Dictionary<string, string> _custom = new Dictionary<string, string>();

        public void setTitle(string value) { _title = value; }
        public void setSubject(string value) { _subject = value; }
        public void setKeywords(string value) { _keywords = value; }
        public void setCreator(string value) { _creator = value; }
        public void setProducer(string value) { _producer = value; }
        public void setCustomMetadataValue(string fieldName, string fieldValue) { _custom[fieldName] = fieldValue; }

        internal void WriteTo(PdfDocumentBuilder builder)
        {
            builder.DocumentInformation.Title = _title;
            builder.DocumentInformation.Subject = _subject;
            builder.DocumentInformation.Keywords = _keywords;
            builder.DocumentInformation.Creator = _creator;
            builder.DocumentInformation.Producer = _producer;
            foreach (var field in _custom)
                builder.DocumentInformation.CustomMetadata[field.Key] = field.Value;
        }
    }
}
