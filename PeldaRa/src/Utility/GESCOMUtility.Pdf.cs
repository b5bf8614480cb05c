using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.text;
using OPI;
using PeldaRa.Input;
using static PeldaRa.GESCOMEnum;

namespace PeldaRa
{
    /// <summary>
    /// PDF members: page count, page extraction and the reading of a model zone on a page.
    /// Zone coordinates are PDF points from the top-left corner of the page.
    /// </summary>
    public static partial class GESCOMUtility
    {
        /// <summary>Number of pages of the PDF; throws when the file cannot be read.</summary>
        public static int GetFilePageNumber(string path)
        {
            using (var doc = PDDocument.load(new java.io.File(path)))
                return doc.getNumberOfPages();
        }

        public static int GetDocumentPageNbr(string path)
        {
            return GetFilePageNumber(path);
        }

        /// <summary>A document holding only page pageNbr (1-based) of the PDF, for text extraction.</summary>
        public static PDDocument SplitDoc(string path, int pageNbr)
        {
            var source = PDDocument.load(new java.io.File(path));
            var page = new PDDocument();
            page.addPage(source.getPage(pageNbr - 1));
            return page;
        }

        /// <summary>Writes pages firstPage to lastPage (1-based, included) of source into a new PDF at destination.</summary>
        public static void ExtractPages(string source, string destination, int firstPage, int lastPage)
        {
            using (var doc = PDDocument.load(new java.io.File(source)))
            using (var part = new PDDocument())
            {
                for (var i = firstPage; i <= lastPage; i++)
                    part.addPage(doc.getPage(i - 1));
                part.save(destination);
            }
        }

        /// <summary>
        /// Text of a zone on its page (zone.Page; a page past numberPageOfDoc, when given, reads the
        /// last page). SearchMode KeyProximity finds KeyWord first (in KeyWordSearchZone if set) and
        /// reads the zone moved as far as the keyword moved from KeyWordZone (the keyword's place in
        /// the model: left edge, and baseline less letter size); otherwise the zone
        /// rectangles are read (all of them, separated by IdentiferMultiValuesSeparator, when
        /// IsMultiple). A Regex then keeps its match(es) in RegexSearchZone if set, else in the text
        /// read (else the page). A read failure gives "" and ParserError.
        /// </summary>
        public static string GetValueFromZone(string filePath, ZoneIndex zone, int regionCounter, out ErrorMessage error, int numberPageOfDoc = 0)
        {
            error = ErrorMessage.None;
            try
            {
                using (var doc = PDDocument.load(new java.io.File(filePath)))
                {
                    var page = numberPageOfDoc > 0 && zone.Page > numberPageOfDoc ? numberPageOfDoc : zone.Page;
                    var region = "RegionArea" + regionCounter;
                    var rectangles = zone.ZonesCoordinate.Take(zone.IsMultiple ? int.MaxValue : 1)
                        .Select(c => new java.awt.Rectangle(c.X, c.Y, c.Width, c.Height)).ToList();

                    if (zone.SearchMode == SearchChoice.KeyProximity.ToString())
                    {
                        var pages = zone.KeyWordSearchMode == SearchChoice.PageX.ToString() ? new[] { page } : Enumerable.Range(1, doc.getNumberOfPages());
                        PositionedWord keyWord = null;
                        foreach (var p in pages)
                        {
                            keyWord = FindKeyWord(doc.getPage(p - 1), zone.KeyWord, AreaOrPage(zone.KeyWordSearchZone));
                            if (keyWord != null)
                            {
                                page = p;
                                break;
                            }
                        }
                        if (keyWord == null || zone.KeyWordZone == null)
                            return string.Empty;
                        var dx = (int)Math.Round(keyWord.X - zone.KeyWordZone.X);
                        var dy = (int)Math.Round(keyWord.Top - zone.KeyWordZone.Y);
                        rectangles = rectangles.Select(r => new java.awt.Rectangle(r.x + dx, r.y + dy, r.width, r.height)).ToList();
                    }

                    var value = string.Join(GESCOMConst.IdentiferMultiValuesSeparator,
                        rectangles.Select((r, i) => OneLine(ReadArea(doc.getPage(page - 1), region + "_" + i, r))));

                    if (!string.IsNullOrEmpty(zone.Regex))
                    {
                        var searchZone = AreaOrPage(zone.RegexSearchZone);
                        var text = value;
                        if ((zone.RegexSearchZone != null && zone.RegexSearchZone.Width > 0) || !rectangles.Any())
                        {
                            var pages = zone.RegexSearchMode == SearchChoice.PageX.ToString() ? new[] { page } : Enumerable.Range(1, doc.getNumberOfPages());
                            text = string.Concat(pages.Select(p => ReadArea(doc.getPage(p - 1), region + "_regex", searchZone)));
                        }
                        var matches = Regex.Matches(text, zone.Regex).Cast<Match>().Select(m => m.Value.Trim()).Where(m => m.Length > 0).Distinct();
                        value = zone.IsMultiple
                            ? string.Join(GESCOMConst.IdentiferMultiValuesSeparator, matches)
                            : matches.FirstOrDefault() ?? string.Empty;
                    }
                    return value;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Lecture de la zone " + zone.Value + " impossible dans " + filePath, typeof(GESCOMUtility), ex);
                error = ErrorMessage.ParserError;
                return string.Empty;
            }
        }

        private static string ReadArea(PDPage page, string regionName, java.awt.Rectangle area)
        {
            var stripper = new PDFTextStripperByArea();
            stripper.setSortByPosition(true);
            stripper.addRegion(regionName, area);
            stripper.extractRegions(page);
            return stripper.getTextForRegion(regionName);
        }

        private static string OneLine(string text)
        {
            return Regex.Replace(text, @"\s*[\r\n]+\s*", " ").Trim();
        }

        /// <summary>The area when it has a size, else the whole page.</summary>
        private static java.awt.Rectangle AreaOrPage(VisualArea area)
        {
            return area != null && area.Width > 0 && area.Height > 0
                ? new java.awt.Rectangle(area.X, area.Y, area.Width, area.Height)
                : new java.awt.Rectangle(0, 0, int.MaxValue / 2, int.MaxValue / 2);
        }

        /// <summary>First place in the area where the words of a line start with the keyword (case ignored).</summary>
        private static PositionedWord FindKeyWord(PDPage page, string keyWord, java.awt.Rectangle area)
        {
            if (string.IsNullOrWhiteSpace(keyWord))
                return null;
            var stripper = new WordStripper();
            stripper.setSortByPosition(true);
            stripper.addRegion("KeyWord", area);
            stripper.extractRegions(page);
            var words = stripper.Words;
            for (var i = 0; i < words.Count; i++)
            {
                var text = words[i].Text;
                for (var j = i + 1; text.Length < keyWord.Length && j < words.Count && Math.Abs(words[j].Y - words[i].Y) < 1; j++)
                    text += " " + words[j].Text;
                if (text.StartsWith(keyWord.Trim(), StringComparison.OrdinalIgnoreCase))
                    return words[i];
            }
            return null;
        }

        private class PositionedWord
        {
            public string Text;
            public double X, Y, Top;
        }

        /// <summary>Collects the words of the extracted region with the place of their first letter.</summary>
        private class WordStripper : PDFTextStripperByArea
        {
            public readonly List<PositionedWord> Words = new List<PositionedWord>();

            protected override void writeString(string text, List<TextPosition> textPositions)
            {
                var first = textPositions[0];
                Words.Add(new PositionedWord
                {
                    Text = text,
                    X = first.getXDirAdj(),
                    Y = first.getYDirAdj(),
                    Top = first.getYDirAdj() - first.getHeightDir()
                });
                base.writeString(text, textPositions);
            }
        }
    }
}
