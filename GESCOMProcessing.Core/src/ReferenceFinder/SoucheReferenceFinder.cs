/*
 * Finds references in PDF text by locating each Souche's Name and taking the text right after it:
 * the next Length characters, trimmed, kept only when they are all uppercase ASCII letters or
 * digits. The page overload reads text through DocumentParser.ParsePdf and passes it to the text
 * overload. The text overload gathers the matches of every Souche and removes duplicates. Errors
 * are logged and give an empty list, or, within one Souche, no references from that Souche.
 */
using PeldaRa;
using PeldaRa.Input;
using GESCOMBLL;
using OPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GESCOMProcessing.Core.ReferenceFinder
{
    partial class SoucheReferenceFinder : IReferenceFinder
    {
        /// <summary>
        /// Both constructors give a non-null list; the second copies the given sequence, so later
        /// additions or removals in it do not reach the finder.
        /// </summary>
        public List<Souche> Souches { get; private set; }
        public SoucheReferenceFinder()
        {
            Souches = new List<Souche>();
        }
        public SoucheReferenceFinder(IEnumerable<Souche> souches)
        {
            Souches = new List<Souche>(souches);

        }
        object IReferenceFinder.FindReferences(string text)
        {
            try
            {
                // An empty list counts as an error here, not as an empty result; the throw is
                // caught below, logged and turned into an empty list.
                if (Souches == null || Souches.Count == 0)
                {
                    throw new GESCOMException("Liste des souches vide ou non initialisé");
                }

                // Line breaks become spaces, so a reference on the line after its Souche name
                // still follows the name directly once leading spaces are trimmed; null text
                // throws here and ends in an empty list.
                text = text.Replace("\r", " ").Replace("\n", " ");

                if (String.IsNullOrEmpty(text))
                {
                    LogFileManager.Info("Text empty ", GetType());
                    return new List<string>();
                }

                var allReferences = new List<string>();
                foreach (var souche in Souches)
                {
                    allReferences.AddRange(ExtractReferencesFromDocument(text, souche));
                }
                // Distinct drops a reference found more than once, whether after one Souche name
                // or after several.
                return allReferences.Distinct().ToList();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Pb dans FindReferences avec text : " + text, GetType(), ex);
                return new List<string>();
            }
        }

        /// <summary>The references of one page (one-based) of the PDF.</summary>
        object IReferenceFinder.FindReferences(string filePath, int pageNbr)
        {
            // When ParsePdf returns null, the text overload catches the resulting exception and
            // returns an empty list.
            return ((IReferenceFinder)this).FindReferences(DocumentParser.ParsePdf(filePath, pageNbr));
        }

        private List<string> ExtractReferencesFromDocument(string textFromPdf, Souche souche)
        {
            var fr = new List<string>();

            try
            {
                // split du texte en liste
                var substringBySouche = textFromPdf.Split(new[] { souche.Name }, StringSplitOptions.None);
                // Every piece after the first begins right after an occurrence of the name.
                // Example: the name "FA" in "x FA 00123 y FA 00456" splits into "x ", " 00123 y "
                // and " 00456".
                fr = ExtractReferencesFromText(substringBySouche, souche.Length);

            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);

            }
            return fr;
        }

        private List<string> ExtractReferencesFromText(string[] textByPrevious, int iMinLength)
        {
            var references = new List<string>();

            try
            {
                // Starts at 1 because piece 0 is the text before the first occurrence, and no name
                // precedes it.
                for (int i = 1; i < textByPrevious.Length; i++)
                {
                    string fr = ExtractReferenceFromText(textByPrevious[i], iMinLength);
                    if (!string.IsNullOrEmpty(fr))
                        references.Add(fr);
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
            return references;

        }

        private string ExtractReferenceFromText(string textByPrevious, int iMinLength)
        {
            var fr = String.Empty;

            // Lengths above 9 never yield a reference; they only log an empty result.
            if (iMinLength > 9)
            {
                LogFileManager.Info("textByPrevious " + textByPrevious + " referenceFound " + fr, GetType());
                return fr;
            }

            try
            {
                textByPrevious = textByPrevious.TrimStart();
                // Substring throws when fewer than iMinLength characters remain, and the catch
                // makes that an empty result. Example: length 5 on "00123 y " gives "00123", which
                // matches [A-Z0-9]{5}; on "ab12 z" it gives "ab12" after TrimEnd, which fails
                // because of the lowercase letters.
                fr = textByPrevious.Substring(0, iMinLength).TrimEnd();

                //Match only alpha numerical values and only according to lenght of the references
                string strRegex = "[A-Z0-9]{" + fr.Length + "}";
                Regex myRegex = new Regex(strRegex);

                if (myRegex.IsMatch(fr))
                {
                    LogFileManager.Info("textByPrevious " + textByPrevious + " referenceFound " + fr, GetType());
                    return fr;
                }
                else
                    return String.Empty;

            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
                return String.Empty;
            }

        }
    }
}
