// Stand-in for org.apache.pdfbox.pdmodel.PDPageContentStream of Apache PDFBox (through IKVM), not the
// real thing: text drawn on a new page, written through PdfPig when the document is saved.
using org.apache.pdfbox.pdmodel.font;

namespace org.apache.pdfbox.pdmodel
{
    public class PDPageContentStream
    {
        private readonly PDPage _page;
        private PDFont _font;
        private float _fontSize;
        private double _lineX, _lineY;

        public PDPageContentStream(PDDocument document, PDPage page, bool appendContent, bool compress)
        {
            _page = page;
        }

        public void beginText()
        {
            _lineX = _lineY = 0;
        }

        public void setFont(PDFont font, float fontSize)
        {
            _font = font;
            _fontSize = fontSize;
        }

        /// <summary>Moves to the start of the next line, offset from the start of the current one.</summary>
        public void newLineAtOffset(float tx, float ty)
        {
            _lineX += tx;
            _lineY += ty;
        }

        public void showText(string text)
        {
            _page.Texts.Add(new PDPage.TextRun { Text = text, Font = _font, Size = _fontSize, X = _lineX, Y = _lineY });
        }

        public void endText()
        {
        }

        public void close()
        {
        }
    }
}
