// Stand-in for org.apache.pdfbox.pdmodel.PDDocument of Apache PDFBox (through IKVM), not the real
// thing: only the members this repository calls. Loading, page access and saving hand on to PdfPig.
using System;
using System.Collections.Generic;
using System.IO;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Writer;

namespace org.apache.pdfbox.pdmodel
{
    public class PDDocument : IDisposable
    {
        private readonly PdfDocument _source;
        internal readonly List<PDPage> Pages = new List<PDPage>();
        private readonly PDDocumentInformation _information = new PDDocumentInformation();

        /// <summary>A new empty document; pages are added with addPage.</summary>
        public PDDocument()
        {
        }

        private PDDocument(PdfDocument source)
        {
            _source = source;
            for (var i = 1; i <= source.NumberOfPages; i++)
                Pages.Add(new PDPage(source, i));
        }

        /// <summary>Parses the file; a missing, incomplete or damaged file throws.</summary>
        public static PDDocument load(java.io.File file)
        {
            return new PDDocument(PdfDocument.Open(File.ReadAllBytes(file.getPath())));
        }

        public int getNumberOfPages()
        {
            return Pages.Count;
        }

        /// <summary>Zero-based, as in PDFBox.</summary>
        public PDPage getPage(int pageIndex)
        {
            return Pages[pageIndex];
        }

        public PDDocumentInformation getDocumentInformation()
        {
            return _information;
        }

        public PDDocumentCatalog getDocumentCatalog()
        {
            return new PDDocumentCatalog(this);
        }

        /// <summary>Adds a new page or a page of another loaded document (copied when saved).</summary>
        public void addPage(PDPage page)
        {
            Pages.Add(page);
        }

        public void save(string fileName)
        {
            using (var builder = new PdfDocumentBuilder())
            {
                foreach (var page in Pages)
                    page.WriteTo(builder);
                _information.WriteTo(builder);
                File.WriteAllBytes(fileName, builder.Build());
            }
        }

        public void close()
        {
            _source?.Dispose();
        }

        public void Dispose()
        {
            close();
        }
    }

    public class PDDocumentCatalog
    {
        private readonly PDDocument _document;

        internal PDDocumentCatalog(PDDocument document)
        {
            _document = document;
        }

        public PDPageTree getPages()
        {
            return new PDPageTree(_document);
        }
    }

    public class PDPageTree
    {
        private readonly PDDocument _document;

        internal PDPageTree(PDDocument document)
        {
            _document = document;
        }

        public PDPage get(int index)
        {
            return _document.getPage(index);
        }
    }
}
