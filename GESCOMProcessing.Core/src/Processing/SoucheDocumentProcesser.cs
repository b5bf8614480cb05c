/*
 * Splits an incoming PDF into separate documents, one per business reference, and sends each one
 * on to the output step. Init must run first: it fills the souche list that every reference search
 * uses. Process then reads the file one page at a time. For each page, FindReference looks for
 * references in the text and fetches their indexes from the database. Consecutive pages with no
 * new reference stay with the current segment, and a page with a different reference closes that
 * segment. Each closed segment is extracted to a temporary PDF and handed to ArchiverDocument,
 * which renames it through ProcessingFile and runs the output executable. ErrorMsg carries the
 * outcome back to the caller.
 */
using OPI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using GESCOMBLL;
using PeldaRa;
using PeldaRa.Configuration;
using static PeldaRa.GESCOMEnum;
using PeldaRa.Input;
using PeldaRa.Process;
using GESCOMProcessing.Core.ReferenceFinder;

namespace GESCOMProcessing.Core.Processing
{
    /// <summary>
    /// Page-by-page splitter driven by souche references. _isUniqueReference is shared between
    /// Process and FindReference, so the two must be read together.
    /// </summary>
    class SoucheDocumentProcesser : ProcessDocument
    {
        /// <summary>
        /// Set by FindReference once it accepts a reference. Callers reset it to false before each
        /// search, because a value already true makes every match count as a duplicate.
        /// </summary>
        private bool _isUniqueReference;
        /// <summary>
        /// Souches from every document type, flattened into one list. Filled once by Init and read
        /// by each reference search.
        /// </summary>
        private List<Souche> _souches;

        #region Members


        #endregion
        #region Constructor
        #endregion
        #region Methods

        /// <summary>
        /// Loads all souches. Returns true only if at least one was loaded, so a load failure,
        /// which is only logged, still yields false.
        /// </summary>
        public override bool Init()
        {
            _souches=new List<Souche>(); 
            try
            {

                  // Each document type holds its own souches. SelectMany flattens them into a
                  // single list.
                  var allDocumentsSouches = DocumentsSouche.GetDocumentsSouches();
                    foreach (var souche in allDocumentsSouches.DocumentsSouches.SelectMany((typeDoc) => typeDoc.Souches))
                    {
                        _souches.Add(souche);
                    }
             
            }
            catch (Exception ex)
            {
                OPI.LogFileManager.Error("", GetType(), ex);
            }
            return _souches.Count > 0;

        }

        /// <summary>
        /// Scans for the first page that carries a reference, then walks the rest of the file and
        /// cuts it into segments at each change of reference. If no reference is found, ErrorMsg
        /// keeps the last detection error. Any exception sets ErrorMsg to Undefined.
        /// </summary>
        public override void Process(FileInputEventArgs fileInputEventArgs)
        {
            try
            {
                // Folder for the split files. Each cut gets a name made of the source file name
                // plus a timestamp.
                var tempPath = GescomConfiguration.Instance.SharedFolder.Path + @"\" + GESCOMConst.TEMP_FILE;
                var nbrPages = GESCOMUtility.GetDocumentPageNbr(fileInputEventArgs.FullPath);
                // First page (1-based) of the segment being built.
                var compteur = 1;
                // Count of pages already read. The next page to parse is sauterPage + 1.
                var sauterPage = 0;
                string partReference;
                // Number of leading pages on which no reference was found.
                int i = 0;
                _isUniqueReference = false;

                ErrorMsg = ErrorMessage.NoError;

                List<Index> indexes;

                // Example: in a 5-page file whose first reference is on page 3, pages 1 and 2 fail
                // (i = 2). Page 3 matches, and the loop ends with sauterPage = 3. If no page
                // matches, sauterPage and i both end at nbrPages.
                do
                {
                    var fileText = ParsePdf(fileInputEventArgs.FullPath, sauterPage + 1);

                    indexes = FindReference(fileText, out partReference);
                    if (indexes == null)
                    {
                        i++;
                    }
                    sauterPage++;
                } while (indexes == null && (sauterPage)<nbrPages) ;

                // A one-page file is not split. It is renamed in place, and only when a reference
                // was found.
                if (nbrPages == 1)
                {
                    if (indexes == null)
                        return;
                    ProcessingFile(indexes, fileInputEventArgs);
                    return;
                }

                // Pages before the first reference are extracted on their own. compteur then moves
                // to the first referenced page, 3 in the example above.
                if ((i > 0))
                {
                    var cutFile = tempPath + Path.GetFileNameWithoutExtension(fileInputEventArgs.FileName) + "_" + DateTime.Now.ToString("ddMMyyyyHHmmssffffff") + ".pdf";
                    LogFileManager.Info("Split du document" + sauterPage, GetType());
                    GESCOMUtility.ExtractPages(fileInputEventArgs.FullPath, cutFile, compteur, i);
                    compteur = i + 1;
                }

                // True only when the first loop found a reference.
                if (nbrPages > i)
                {
                    // Each pass reads the page after the last one consumed. Once sauterPage equals
                    // nbrPages, the pass asks for page nbrPages + 1, and the last segment is
                    // written only from that pass.
                    do
                    {
                        if (indexes != null)
                        {
                            // FindReference only accepts a first match while this flag is false.
                            _isUniqueReference = false;
                            var fileText = ParsePdf(fileInputEventArgs.FullPath, sauterPage + 1);
                            var pageReference = string.Empty;
                            var indexes2 = FindReference(fileText, out pageReference);
                            if (indexes2 != null)
                            {
                                if (_isUniqueReference)
                                {
                                    // Same reference: the page joins the current segment.
                                    if (partReference == pageReference)
                                    {
                                        sauterPage++;
                                    }
                                    else
                                    {
                                        // A different reference closes the current segment.
                                        // Example: with compteur = 3 and sauterPage = 4, a new
                                        // reference on page 5 cuts pages 3–4 using the old
                                        // indexes. Then sauterPage = compteur = 5, and the new
                                        // reference becomes current. The one-second pause keeps
                                        // consecutive timestamped names apart.
                                        Thread.Sleep(1000);
                                        var cutFile = tempPath + Path.GetFileNameWithoutExtension(fileInputEventArgs.FileName) + "_" + DateTime.Now.ToString("ddMMyyyyHHmmssffffff") + ".pdf";
                                        LogFileManager.Info("Split du document" + sauterPage, GetType());
                                        GESCOMUtility.ExtractPages(fileInputEventArgs.FullPath, cutFile, compteur, sauterPage);
                                        ArchiverDocument(indexes, Path.GetFullPath(cutFile), Path.GetFileName(cutFile));
                                        if (sauterPage < nbrPages)
                                        {
                                            sauterPage++;
                                            compteur = sauterPage;
                                            partReference = pageReference;
                                            indexes = indexes2;
                                        }
                                        else
                                        {
                                            // Reached when the page past the end yields a
                                            // reference. The segment is cut again under a
                                            // seconds-only timestamp, archived with the new
                                            // indexes, and the run ends with PageError.
                                            Thread.Sleep(1000);
                                            cutFile = tempPath + Path.GetFileNameWithoutExtension(fileInputEventArgs.FileName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                                            LogFileManager.Info("Split du document" + sauterPage, GetType());
                                            GESCOMUtility.ExtractPages(fileInputEventArgs.FullPath, cutFile, compteur, sauterPage);
                                            ArchiverDocument(indexes2, Path.GetFullPath(cutFile), Path.GetFileName(cutFile));
                                            ErrorMsg = ErrorMessage.PageError;
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    sauterPage++;
                                }
                            }
                            else
                            {
                                // A page without a reference past the last page means the end of
                                // the file. The open segment, compteur through sauterPage, is cut
                                // and archived, and ErrorMsg is set to PageError.
                                if (sauterPage + 1 > nbrPages)
                                {
                                    if (!string.IsNullOrEmpty(partReference))
                                    {
                                        Thread.Sleep(1000);
                                        var cutFile = tempPath + Path.GetFileNameWithoutExtension(fileInputEventArgs.FileName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                                        LogFileManager.Info("Split du document" + sauterPage, GetType());
                                        GESCOMUtility.ExtractPages(fileInputEventArgs.FullPath, cutFile, compteur, sauterPage);
                                        ArchiverDocument(indexes, Path.GetFullPath(cutFile), Path.GetFileName(cutFile));
                                        ErrorMsg = ErrorMessage.PageError;
                                        return;
                                    }
                                    return;
                                }
                                // A page with no reference inside the file is kept in the current
                                // segment.
                                sauterPage++;
                            }
                        }
                        else
                        {
                            if (sauterPage + 1 > nbrPages)
                            {
                                if (!string.IsNullOrEmpty(partReference))
                                {
                                    Thread.Sleep(1000);
                                    var cutFile = tempPath + Path.GetFileNameWithoutExtension(fileInputEventArgs.FileName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                                    LogFileManager.Info("Split du document" + sauterPage, GetType());
                                    GESCOMUtility.ExtractPages(fileInputEventArgs.FullPath, cutFile, compteur, sauterPage);
                                    ArchiverDocument(indexes, Path.GetFullPath(cutFile), Path.GetFileName(cutFile));
                                    ErrorMsg = ErrorMessage.PageError;
                                    return;
                                }
                                return;
                            }
                            sauterPage++;
                        }
                    } while ((sauterPage) <= nbrPages);
                    return;
                }
                // No page carried a reference, so a multi-page file is reported as a page error.
                if (nbrPages > 1)
                    ErrorMsg = ErrorMessage.PageError;
            }
            catch (Exception ex)
            {
                // Any failure during the split ends the whole run with Undefined.
                LogFileManager.Error("Erreur lors du processing du document", GetType(), ex);
                ErrorMsg = ErrorMessage.Undefined;
            }
        }

        /// <summary>
        /// Reloads the models XML file on every call. Returns false both when no model matches and
        /// when loading or querying fails.
        /// </summary>
        private bool ModelExist(string sample)
        {
            try
            {
                // Matches a Modele whose child element Name equals the sample, under the ERP node
                // whose Name attribute is SAGE. The sample is inserted unescaped, so a double
                // quote in it makes the query fail, and the method returns false.
                const string xpath = @"Modeles/ERP[@Name=""SAGE""]/Modele[Name=""{0}""]";
                var xpathSelect = string.Format(xpath, sample);
                var doc = new XmlDocument();
                doc.Load(PeldaRa.GESCOMConst.MODELESDOCUMENTS_FILE);
                var modele = doc.SelectSingleNode(xpathSelect);
                if (modele != null)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Erreur lors de la verification de l'existance du model", GetType(), ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the indexes of the first reference that has database rows and puts that
        /// reference in validReference. Returns null if there is none or on failure. NoModel, once
        /// set, is not replaced by NoReference, SqlError or NoResultSql, but HaveManyReference
        /// replaces it.
        /// </summary>
        private List<Index> FindReference(string fileText,out string validReference)
        {
            validReference = string.Empty;
            try
            {
                IReferenceFinder soucheReferenceFinder = new SoucheReferenceFinder(_souches);
                // The cast requires the finder to return a List<string>. Any other type throws,
                // and the outer catch returns null.
                var listeReferences = (List<string>)soucheReferenceFinder.FindReferences(fileText);

                List<Index> indexes = null;

                // No reference in the page text. ErrorMsg is updated, and the empty loop below
                // leaves indexes null.
                if (listeReferences.Count == 0)
                {
                    if (ErrorMsg != ErrorMessage.NoModel)
                    ErrorMsg = ErrorMessage.NoReference;
                }

                var documentDetailsBo = new DocumentDetailsBo();

                foreach (var reference in listeReferences)
                {
                    try
                    {
                        var indexes1 = documentDetailsBo.GetIndexes(reference);
                        if (indexes1 == null)
                        {
                            if(ErrorMsg != ErrorMessage.NoModel)
                            ErrorMsg = ErrorMessage.SqlError;
                            continue;
                        }
                        if (indexes1.Count > 0)
                        {
                            // Reads the second index. A result with a single row throws here, and
                            // the inner catch logs it and skips that reference.
                            if (!ModelExist(indexes1[1].Sample))
                            {
                                ErrorMsg = ErrorMessage.NoModel;
                            }
                            // The first valid reference wins. Later ones only set
                            // HaveManyReference and do not replace the chosen indexes.
                            if (_isUniqueReference == false)
                            {
                                indexes = indexes1;
                                validReference = reference;
                                _isUniqueReference = true;
                            }
                            else
                            {
                                ErrorMsg = ErrorMessage.HaveManyReference;
                            }
                        }
                        else
                        {
                            if (ErrorMsg != ErrorMessage.NoModel)
                                ErrorMsg = ErrorMessage.NoResultSql;
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogFileManager.Error("Erreur lors de la recherche de la reference", GetType(), ex);
                    }
                }
                return indexes;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Erreur lors de la recherche de la reference", GetType(), ex);
                return null;
            }
        }

        /// <summary>
        /// Wraps the parser for one 1-based page. A null result sets ParserError and is passed back
        /// as null.
        /// </summary>
        private string ParsePdf(string pdfPath, int pageNbr)
        {
            var text = DocumentParser.ParsePdf(pdfPath, pageNbr);
            if (text == null)
            {
                ErrorMsg = ErrorMessage.ParserError;
                return null;
            }
            return text;


        }

        /// <summary>
        /// Adds print and system date indexes, checks that a SAGE model exists for the DO_Type
        /// sample, and renames and files the PDF with that model's naming. Returns one
        /// ProcessedFileEventArgs, or null with ErrorMsg set.
        /// </summary>
        private List<ProcessedFileEventArgs> ProcessingFile(List<Index> indexes, FileInputEventArgs fileInputEventArgs)
        {
            try
            {
                // Resets any error left by the reference search, so the result reflects only this
                // step.
                ErrorMsg = ErrorMessage.NoError;

                // PrintDate is the file's creation time, written "yyyy-MM-dd HH:mm:ss" by
                // FileInputEventArgs, which any culture parses. A failure lands in the outer catch
                // and returns null.
                var printDateTime = DateTime.Parse(fileInputEventArgs.PrintDate);
                var printDate = new Index("Date d'impression", printDateTime.ToString("yyyyMMddHHmmss"), "PrintDate");
                var systemDate = new Index(I18n._("GESCOMUIL.Controls.Classement.FileAndFolderNaming.systemDate"), DateTime.Now.ToString("yyyyMMddHHmmss"), "SystemDate");
                // The date indexes are added to the caller's list so the naming patterns can use
                // <PrintDate> and <SystemDate>. They are removed only after a successful rename,
                // so the early returns leave them in the list.
                indexes.Add(printDate);
                indexes.Add(systemDate);

                // The model lookup uses the first DO_Type index. With none, [0] throws, and the
                // outer catch returns null.
                var sampleIndexes = indexes.Where(index => index.Name == "DO_Type").ToList();

                if (!ModelExist(sampleIndexes[0].Sample))
                {
                    ErrorMsg = ErrorMessage.NoModel;
                    return null;
                }


                var namingDocument = "<DO_Type>_<PrintDate>_<DO_Tiers>_<DO_Piece>";

                if (sampleIndexes.Count > 0)
                    namingDocument = ZoneModel.GetDocumentNaming("SAGE", sampleIndexes[0].Sample);
                var namingFolder = ZoneModel.GetFolderNaming("SAGE", sampleIndexes[0].Sample);

                // A null path means the file could not be filed under the folder naming, and the
                // method reports FolderNote.
                var newPath = GESCOMNaming.RenamePdf(fileInputEventArgs.FullPath, indexes, namingDocument, namingFolder);
                if (newPath != null)
                {
                    List<ProcessedFileEventArgs> p;
                    try
                    {
                        // Strips the two date indexes again, so only the database indexes go to
                        // the output step.
                        indexes.Remove(printDate);
                        indexes.Remove(systemDate);
                    }
                    catch (Exception ex)
                    {
                        LogFileManager.Error("", GetType(), ex);
                    }

                    p = new List<ProcessedFileEventArgs>
                    {
                        new ProcessedFileEventArgs(fileInputEventArgs, newPath, indexes,
                        GESCOMConst.GESCOM100)
                    };
                    return p;
                }
                else
                {
                    ErrorMsg = ErrorMessage.FolderNote;
                    return null;
                }

            }
            catch (Exception ex)
            {
                LogFileManager.Error("Erreur lors du parsing du document", GetType(), ex);
                return null;
            }
        }

        /// <summary>
        /// Runs a split segment through ProcessingFile. For each result, it starts the output
        /// executable hidden and waits for it to exit before returning. Errors are only logged.
        /// </summary>
        private void ArchiverDocument(List<Index> indexes, string filePath, string fileName)
        {

            try
            {
                // The split file gets a fresh FileInputEventArgs, so ProcessingFile treats it as a
                // separate input.
                var fileEventArgs = new FileInputEventArgs(filePath, fileName, DateTime.Now.ToString("ddMMyyyyHHmmssffffff"));
                var processList = ProcessingFile(indexes, fileEventArgs);

                if (processList != null && processList.Count() > 0)
                {
                    foreach (var pro in processList)
                    {
                        if (pro != null)
                        {
                            // The argument order is positional for GESCOMOutPut.exe: output type
                            // (the GESCOM100 portal), an empty output id, file id, log id, file name,
                            // model, portal directory, the renamed file's name in the folder of the
                            // split file, the from-validation flag. Each QuoteArgument result already
                            // ends with a space, so no separator is added between them.
                            var arguments = QuoteArgument(OutputType.Portal.ToString()) + "\"\" " + QuoteArgument(Convert.ToString(pro.FileInput.FileId)) + QuoteArgument(pro.FileInput.LogId.ToString()) + QuoteArgument(pro.FileInput.FileName) + QuoteArgument(pro.ModelName) + QuoteArgument(pro.PortalDirectory) + QuoteArgument(Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileName(pro.PortalFileName))) + QuoteArgument(false.ToString());
                            // Every index follows as one quoted field of nine values joined by "=",
                            // in list order.
                            arguments = pro.Indexes.Aggregate(arguments, (current, t) => current + QuoteArgument(t.Name + "=" + t.Sample + "=" + t.IdIndexDms + "=" + t.Description + "=" + t.IdTypeDocument + "=" + t.Page + "=" + t.ZoneValueCoordinates + "=" + t.KeyWordCoordinates + "=" + t.RegexZoneCoordinates));

                            LogFileManager.Info("Start Output " + pro.PortalFileName + " :: " + arguments, typeof(ZoningDocumentProcesser));

                            var pi = new ProcessStartInfo(@"""" + GESCOMConst.BIN_FOLDER + GESCOMConst.GESCOMOutPutExe_NAME + @"""", arguments)
                            {
                                WindowStyle = ProcessWindowStyle.Hidden,
                                UseShellExecute = false
                            };
                            // WaitForExit keeps output runs one at a time, so the next cut starts
                            // only after this one has been handled.
                            using (var p = new Process { StartInfo = pi })
                            {
                                p.Start();
                                p.WaitForExit();
                            }
                        }
                        else
                        {
                        }
                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Erreur lors de l'archivage du document splitté", GetType(), ex);
            }
        }

        /// <summary>
        /// Quotes a value as one Windows command-line argument and adds a trailing space. An empty
        /// or null value becomes an empty quoted pair.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "\"\" ";

            var builder = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var ch in value)
            {
                // Backslashes are held back, because how many to write depends on what follows
                // them.
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Before a quote, each held backslash is doubled and one more escapes the quote.
                // For example, a"b becomes "a\"b".
                if (ch == '"')
                    builder.Append('\\', backslashes * 2 + 1);
                else
                    builder.Append('\\', backslashes);
                builder.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote stays unescaped. For example,
            // C:\dir\ becomes "C:\dir\\".
            builder.Append('\\', backslashes * 2);
            builder.Append("\" ");
            return builder.ToString();
        }

        #endregion
    }
}
