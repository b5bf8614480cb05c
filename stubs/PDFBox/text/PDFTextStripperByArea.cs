// Stand-in for org.apache.pdfbox.text.PDFTextStripperByArea of Apache PDFBox (through IKVM), not the
// real thing: the text of named rectangles of a page (points, from the top-left corner).
using System.Collections.Generic;
using System.Linq;
using org.apache.pdfbox.pdmodel;

namespace org.apache.pdfbox.text
{
    public class PDFTextStripperByArea : PDFTextStripper
    {
        private readonly Dictionary<string, java.awt.Rectangle> _regions = new Dictionary<string, java.awt.Rectangle>();
        private readonly Dictionary<string, string> _regionTexts = new Dictionary<string, string>();

        public void addRegion(string regionName, java.awt.Rectangle rect)
        {
            _regions[regionName] = rect;
        }

        /// <summary>A letter belongs to a region when the start of its baseline lies inside it.</summary>
        public void extractRegions(PDPage page)
        {
            var letters = TextPosition.Of(page).ToList();
            foreach (var region in _regions)
                _regionTexts[region.Key] = WriteText(letters.Where(p => region.Value.contains(p.X, p.Y)));
        }

        public string getTextForRegion(string regionName)
        {
            string text;
            return _regionTexts.TryGetValue(regionName, out text) ? text : null;
        }
    }
}
