// Stand-in for org.apache.pdfbox.text.TextPosition of Apache PDFBox (through IKVM), not the real thing:
// one letter with its place on the page, in points from the top-left corner (y is the baseline).
using System.Collections.Generic;
using System.Linq;
using org.apache.pdfbox.pdmodel;

namespace org.apache.pdfbox.text
{
    public class TextPosition
    {
        internal string Unicode;
        internal double X, Y, Width, Height;

        internal static IEnumerable<TextPosition> Of(PDPage page)
        {
            var content = page.Content;
            var top = content.MediaBox.Bounds.Top;
            return content.Letters.Select(l => new TextPosition
            {
                Unicode = l.Value,
                X = l.StartBaseLine.X,
                Y = top - l.StartBaseLine.Y,
                Width = l.Width,
                Height = l.PointSize > 0 ? l.PointSize : l.GlyphRectangle.Height
            });
        }

        public float getXDirAdj() { return (float)X; }
        public float getYDirAdj() { return (float)Y; }
        public float getHeightDir() { return (float)Height; }
    }
}
