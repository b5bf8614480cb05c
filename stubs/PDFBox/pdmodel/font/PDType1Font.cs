// Stand-in for the fonts of Apache PDFBox (through IKVM), not the real thing: the standard 14 fonts
// that PdfPig writes.
using UglyToad.PdfPig.Fonts.Standard14Fonts;

namespace org.apache.pdfbox.pdmodel.font
{
    public abstract class PDFont
    {
        internal abstract Standard14Font Standard14 { get; }
    }

    public class PDType1Font : PDFont
    {
        public static readonly PDType1Font HELVETICA = new PDType1Font(Standard14Font.Helvetica);

        private readonly Standard14Font _font;

        private PDType1Font(Standard14Font font)
        {
            _font = font;
        }

        internal override Standard14Font Standard14
        {
            get { return _font; }
        }
    }
}
