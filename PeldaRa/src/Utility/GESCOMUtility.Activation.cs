using System;
using System.Runtime.CompilerServices;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.font;

namespace PeldaRa
{
    /// <summary>
    /// Members of the licence activation (ActivationAPI): machine id mode and the off-line activation
    /// request PDF.
    /// </summary>
    public static partial class GESCOMUtility
    {
        /// <summary>
        /// True: the machine id is the encrypted Windows product id + machine name instead of
        /// CPU id + volume serial. Fixed in this build, as GESCOMConst.HasLicenceActivation.
        /// </summary>
        public static readonly bool IsSpecialActivation = false;

        /// <summary>Document information of a new PDF, plus one custom field (name, value).</summary>
        public static void SetMetadatas(PDDocument doc, string title, string subject, string keywords, string creator, string producer, string customField, string customValue)
        {
            PDDocumentInformation info = doc.getDocumentInformation();
            info.setTitle(title);
            info.setSubject(subject);
            info.setKeywords(keywords);
            info.setCreator(creator);
            info.setProducer(producer);
            info.setCustomMetadataValue(customField, customValue);
        }

        /// <summary>Next baseline (points from the bottom) of each page written by WriteText.</summary>
        private static readonly ConditionalWeakTable<PDPage, float[]> TextLines = new ConditionalWeakTable<PDPage, float[]>();

        /// <summary>
        /// Appends text below what WriteText wrote before on the page, from the top margin down, one
        /// PDF line per text line; a text of line breaks only leaves blank lines.
        /// </summary>
        public static void WriteText(PDDocument doc, PDPage page, string text, int fontSize, PDFont font, int margin)
        {
            float[] y = TextLines.GetValue(page, p => new[] { p.getMediaBox().getHeight() - margin });
            string[] lines = (text ?? "").Replace("\r\n", "\n").Split('\n');
            if (text != null && text.EndsWith("\n")) Array.Resize(ref lines, lines.Length - 1);
            foreach (string line in lines)
            {
                y[0] -= fontSize * 1.2f;
                if (line.Length == 0) continue;
                PDPageContentStream content = new PDPageContentStream(doc, page, true, true);
                content.beginText();
                content.setFont(font, fontSize);
                content.newLineAtOffset(margin, y[0]);
                content.showText(line);
                content.endText();
                content.close();
            }
        }
    }
}
