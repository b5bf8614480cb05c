// Stand-in for org.apache.pdfbox.pdmodel.PDPage of Apache PDFBox (through IKVM), not the real thing:
// a page of a loaded document (read through PdfPig) or a new page holding the text written to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using org.apache.pdfbox.pdmodel.common;
using org.apache.pdfbox.pdmodel.font;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Writer;

namespace org.apache.pdfbox.pdmodel
{
    public class PDPage
    {
        private readonly PdfDocument _source;
        private readonly int _number;
        private Page _page;
        private readonly PDRectangle _mediaBox;
        internal readonly List<TextRun> Texts = new List<TextRun>();

        /// <summary>A new empty page of US Letter size (612 x 792 points), as in PDFBox.</summary>
        public PDPage()
        {
            _mediaBox = new PDRectangle(new PdfRectangle(0, 0, 612, 792));
        }

        internal PDPage(PdfDocument source, int number)
        {
            _source = source;
            _number = number;
        }

        /// <summary>The PdfPig page of a loaded document, null for a new page.</summary>
        internal Page Content
        {
            get { return _page ?? (_page = _source?.GetPage(_number)); }
        }

        public PDRectangle getMediaBox()
        {
            return Content == null ? _mediaBox : new PDRectangle(Content.MediaBox.Bounds);
        }

        /// <summary>The ArtBox when the page names one, otherwise the crop box, as in PDFBox.</summary>
        public PDRectangle getArtBox()
        {
            if (Content == null)
                return _mediaBox;
            IToken token;
            if (Content.Dictionary.TryGet(NameToken.Create("ArtBox"), out token) && token is ArrayToken array && array.Length == 4
                && array[0] is NumericToken x1 && array[1] is NumericToken y1 && array[2] is NumericToken x2 && array[3] is NumericToken y2)
                return new PDRectangle(new PdfRectangle(x1.Double, y1.Double, x2.Double, y2.Double));
            return new PDRectangle(Content.CropBox.Bounds);
        }

        public int getRotation()
        {
            return Content == null ? 0 : Content.Rotation.Value;
        }

        internal void WriteTo(PdfDocumentBuilder builder)
        {
            if (_source != null)
            {
                builder.AddPage(_source, _number);
                return;
            }
            var page = builder.AddPage(_mediaBox.getWidth(), _mediaBox.getHeight());
            foreach (var text in Texts)
                page.AddText(Drawable(text.Text, text.Font.Standard14), text.Size, new PdfPoint(text.X, text.Y), builder.AddStandard14Font(text.Font.Standard14));
        }

        private static readonly Dictionary<Tuple<Standard14Font, char>, bool> CanDrawChar = new Dictionary<Tuple<Standard14Font, char>, bool>();

        /// <summary>
        /// PdfPig writes its standard-14 fonts in StandardEncoding, which lacks some WinAnsi characters
        /// PDFBox draws (e.g. ™ à ç é €): those are written in their plain form (TM, a, c, e), or as
        /// '?' when they have none.
        /// </summary>
        private static string Drawable(string text, Standard14Font font)
        {
            var drawn = new StringBuilder();
            foreach (var c in text)
            {
                if (CanDraw(font, c)) { drawn.Append(c); continue; }
                var plain = c.ToString().Normalize(NormalizationForm.FormKD)
                    .Where(p => CharUnicodeInfo.GetUnicodeCategory(p) != UnicodeCategory.NonSpacingMark && CanDraw(font, p)).ToArray();
                drawn.Append(plain.Length > 0 ? new string(plain) : "?");
            }
            return drawn.ToString();
        }

        private static bool CanDraw(Standard14Font font, char c)
        {
            var key = Tuple.Create(font, c);
            bool ok;
            lock (CanDrawChar)
                if (CanDrawChar.TryGetValue(key, out ok)) return ok;
            try
            {
                var builder = new PdfDocumentBuilder();
                builder.AddPage(10, 10).AddText(c.ToString(), 1, new PdfPoint(0, 0), builder.AddStandard14Font(font));
                // some are written without error under the code of another glyph (é as Ø)
                using (var written = PdfDocument.Open(builder.Build()))
                    ok = written.GetPage(1).Letters.All(l => l.Value == c.ToString());
            }
            catch (InvalidOperationException) { ok = false; }
            lock (CanDrawChar) CanDrawChar[key] = ok;
            return ok;
        }

        internal class TextRun
        {
            public string Text;
            public PDFont Font;
            public double Size, X, Y;
        }
    }
}
