// Stand-in for org.apache.pdfbox.pdmodel.common.PDRectangle of Apache PDFBox (through IKVM), not the
// real thing: the size of a page box in points.
using UglyToad.PdfPig.Core;

namespace org.apache.pdfbox.pdmodel.common
{
    public class PDRectangle
    {
        private readonly PdfRectangle _rectangle;

        internal PDRectangle(PdfRectangle rectangle)
        {
            _rectangle = rectangle;
        }

        public float getWidth()
        {
            return (float)_rectangle.Width;
        }

        public float getHeight()
        {
            return (float)_rectangle.Height;
        }
    }
}
