// Stand-in for org.apache.pdfbox.text.PDFTextStripper of Apache PDFBox (through IKVM), not the real
// thing: page text from the letters PdfPig reads, grouped into words and lines by their positions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using org.apache.pdfbox.pdmodel;

namespace org.apache.pdfbox.text
{
    public class PDFTextStripper
    {
        private bool _sortByPosition;
        private int _startPage = 1;
        private int _endPage = int.MaxValue;
        private PDPage _currentPage;
        private StringBuilder _output;

        public void setSortByPosition(bool newSortByPosition)
        {
            _sortByPosition = newSortByPosition;
        }

        /// <summary>First page to extract, 1-based.</summary>
        public void setStartPage(int startPageValue)
        {
            _startPage = startPageValue;
        }

        /// <summary>Last page to extract, 1-based and included.</summary>
        public void setEndPage(int endPageValue)
        {
            _endPage = endPageValue;
        }

        /// <summary>The page being extracted; null before any extraction.</summary>
        public PDPage getCurrentPage()
        {
            return _currentPage;
        }

        /// <summary>Text of the pages from start to end page, each line ended by a line separator.</summary>
        public string getText(PDDocument doc)
        {
            var text = new StringBuilder();
            for (var pageNumber = Math.Max(1, _startPage); pageNumber <= Math.Min(_endPage, doc.getNumberOfPages()); pageNumber++)
            {
                _currentPage = doc.getPage(pageNumber - 1);
                text.Append(WriteText(TextPosition.Of(_currentPage)));
            }
            return text.ToString();
        }

        /// <summary>Receives each word of a line with the positions of its letters.</summary>
        protected virtual void writeString(string text, List<TextPosition> textPositions)
        {
            _output.Append(text);
        }

        /// <summary>
        /// Lines are letters on the same baseline (in reading order when sorting by position, else in
        /// drawing order); a space or a gap wider than a fifth of the letter size separates words.
        /// </summary>
        internal string WriteText(IEnumerable<TextPosition> positions)
        {
            _output = new StringBuilder();
            var letters = _sortByPosition ? positions.OrderBy(p => p.Y).ThenBy(p => p.X).ToList() : positions.ToList();
            var lines = new List<List<TextPosition>>();
            foreach (var letter in letters)
            {
                var line = lines.LastOrDefault();
                if (line == null || Math.Abs(letter.Y - line[0].Y) > Math.Max(1, line[0].Height * 0.3))
                    lines.Add(line = new List<TextPosition>());
                line.Add(letter);
            }
            foreach (var line in lines)
            {
                var word = new List<TextPosition>();
                var lineStart = true;
                var ordered = _sortByPosition ? line.OrderBy(p => p.X).ToList() : line;
                for (var i = 0; i <= ordered.Count; i++)
                {
                    var letter = i < ordered.Count ? ordered[i] : null;
                    var blank = letter != null && string.IsNullOrWhiteSpace(letter.Unicode);
                    if (word.Count > 0 && (letter == null || blank || letter.X - (word.Last().X + word.Last().Width) > word.Last().Height * 0.2))
                    {
                        if (!lineStart)
                            _output.Append(' ');
                        lineStart = false;
                        writeString(string.Concat(word.Select(p => p.Unicode)), word);
                        word = new List<TextPosition>();
                    }
                    if (letter != null && !blank)
                        word.Add(letter);
                }
                _output.Append(Environment.NewLine);
            }
            return _output.ToString();
        }
    }
}
