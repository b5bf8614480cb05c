/*
 * Extracts text from the document that GESCOMUtility.SplitDoc returns for a PDF and page number,
 * using PDFBox's text stripper with position sorting. A failed read is logged, followed by a
 * one-second wait and a fresh check of the file length, and then retried. The result is null when
 * the file does not exist or every counted attempt fails; errors are logged and never thrown.
 */
using PeldaRa;
using OPI;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.text;
using System;
using System.IO;
using System.Threading;

namespace GESCOMProcessing.Core
{
	static class DocumentParser
	{
		public static string ParsePdf(string pdfPath, int pageNbr)
		{
			string textReaded = null;
			try
			{
                var fileInfo_ = new FileInfo(pdfPath);
                if (fileInfo_.Exists)
                {
                    // The length at the start is the baseline for telling a file that is still
                    // growing from one that stays the same size.
                    var iSize_ = fileInfo_.Length;
                    // A retry uses up an attempt only when the file has not grown since it was
                    // last measured, so a file still being written can retry without limit.
                    int attempts = 5;
                    do
                    {
                        try
                        {
                            using (var document = GESCOMUtility.SplitDoc(pdfPath, pageNbr))
                            {
                                var stripper = new PDFTextStripper();
                                // With sorting by position, text comes out in page-coordinate
                                // order rather than the order in which the content stream draws
                                // it.
                                stripper.setSortByPosition(true);
                                textReaded = stripper.getText(document);
                            }
                            // A successful read leaves the loop at once, with textReaded holding
                            // the stripped text.
                            break;
                        }
                        catch (Exception ex)
                        {
                            Thread.Sleep(1000);
                            var fileInfo = new FileInfo(pdfPath);
                            var lFileSize = fileInfo.Length;
                            // Example: the first size is 10 000 bytes and after a failure it is 12
                            // 000, so the baseline becomes 12 000 and attempts stays 5; if it is
                            // still 12 000 at the next failure, attempts drops to 4.
                            if (lFileSize <= iSize_)
                            {
                                attempts--;
                            }
                            else
                            {
                                iSize_ = lFileSize;
                            }

                            LogFileManager.Error("", typeof(DocumentParser), ex);
                        }
                    } while (attempts > 0);
                }


            }
			catch (Exception ex)
			{
				LogFileManager.Error("", typeof(DocumentParser), ex);
			}
			return textReaded;
		}
	}
}
