/*
 * Renames a PDF inside its own folder to a name taken from a template or a Grammar result. It then
 * returns the relative path under which the PDF should be filed: the file name alone, or the file
 * name joined under a folder name. The template form replaces each <IndexName> placeholder in the
 * name and folder templates with that index's Sample, passed through ReplaceStrbyValidStrNaming.
 * Both forms strip special characters from the full new path and the folder, move the file, and
 * return null after logging any failure.
 */
using PeldaRa;
using PeldaRa.Input;
using OpenBeeApi.WSDto;
using OpenBeeApi.WSRestV2Response.DocumentTypes;    
using OPI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GESCOMProcessing.Core
{
    class GESCOMNaming
    {
        public static string RenamePdf(string oldPdfFilePath, List<Index> indexes, string documentNaming, string folderName)
        {
            try
            {
                var infoPaths = new FileInfo(oldPdfFilePath);
                // The directory is joined with a backslash, so new paths are built in Windows
                // form.
                var filePath = infoPaths.DirectoryName + "\\";
                var newPdfFilePath = documentNaming;

                foreach (var index in indexes)
                {
                    // Example: the template "<Client>_<Num>" with indexes Client=ACME and Num=42
                    // becomes "ACME_42", if ReplaceStrbyValidStrNaming leaves those samples
                    // unchanged; a placeholder that has no matching index stays as written.
                    if (!string.IsNullOrEmpty(newPdfFilePath))
                        newPdfFilePath = newPdfFilePath.Replace("<" + index.Name + ">", GESCOMUtility.ReplaceStrbyValidStrNaming(index.Sample));
                    if (!string.IsNullOrEmpty(folderName))
                        folderName = folderName.Replace("<" + index.Name + ">", GESCOMUtility.ReplaceStrbyValidStrNaming(index.Sample));
                }

                // An empty template keeps the old full path, so the move targets the file's
                // current name.
                if (string.IsNullOrEmpty(newPdfFilePath))
                {
                    newPdfFilePath = oldPdfFilePath;
                }
                else
                {
                    newPdfFilePath = filePath + newPdfFilePath + ".pdf";
                }

                // This runs on the whole path, including the directory and the .pdf extension.
                newPdfFilePath = GESCOMUtility.RemoveSpecialCaracters(newPdfFilePath);
                folderName = GESCOMUtility.RemoveSpecialCaracters(folderName);

                LogFileManager.Debug("newPdfFilePath = " + newPdfFilePath, typeof(GESCOMNaming));

                // File.Move throws when the target already exists, and the catch turns that into a
                // null return.
                File.Move(oldPdfFilePath, newPdfFilePath);

                // Example: folder "ACME" and new file C:\in\ACME_42.pdf give "ACME\ACME_42.pdf";
                // with no folder the result is "ACME_42.pdf".
                if (!string.IsNullOrEmpty(folderName))
                    return Path.Combine(folderName, Path.GetFileName(newPdfFilePath));
                else
                    return Path.GetFileName(newPdfFilePath);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du renommage du document", typeof(GESCOMNaming), ex);
                return null;
            }
        }
        /// <summary>
        /// Returns filename unchanged when the list is null, empty or does not contain it;
        /// otherwise it tries filename_0, filename_1 and so on until a name is not in the list.
        /// Example: a list holding "a" and "a_0" gives "a_1".
        /// </summary>
        private static string CheckForDoubleName(List<string> listFileFromCancel, string filename)
        {
            string filename2 = filename;

            if (listFileFromCancel != null && listFileFromCancel.Count > 0)
            {
                int i = 0;
                bool sameName = listFileFromCancel.Contains(filename);
                while (sameName)
                {
                    filename2 = filename + "_" + i;
                    sameName = listFileFromCancel.Contains(filename2);
                    i++;
                }
            }

            return filename2;
        }

        /// <summary>
        /// Lists the full paths of files directly inside sPath; the result is null when the folder
        /// does not exist or listing throws.
        /// </summary>
        private static List<string> GetListFileNameFromCancelFolder(String sPath)
        {
            try
            {
                List<string> lstFilename = null;
                // Scanner et lister les noms des fichiers:
                if (Directory.Exists(sPath))
                {
                    lstFilename = Directory.GetFiles(sPath).ToList();
                }
                return lstFilename;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Follows the same steps as the template form, except that the name and folder come
        /// ready-made from resultGrammar.name and resultGrammar.tree with no placeholder
        /// replacement. resultGrammar.tree is overwritten with its cleaned value, so the caller's
        /// object changes.
        /// </summary>
        internal static string RenamePdf(string oldPdfFilePath, Grammar resultGrammar)
        {
            try
            {
                var infoPaths = new FileInfo(oldPdfFilePath);
                var filePath = infoPaths.DirectoryName + "\\";
                var newPdfFilePath = resultGrammar.name;

                if (string.IsNullOrEmpty(newPdfFilePath))
                {
                    newPdfFilePath = oldPdfFilePath;
                }
                else
                {
                    newPdfFilePath = filePath + newPdfFilePath + ".pdf";
                }

                newPdfFilePath = GESCOMUtility.RemoveSpecialCaracters(newPdfFilePath);
                resultGrammar.tree = GESCOMUtility.RemoveSpecialCaracters(resultGrammar.tree);

                LogFileManager.Debug("newPdfFilePath = " + newPdfFilePath, typeof(GESCOMNaming));

                File.Move(oldPdfFilePath, newPdfFilePath);

                if (!string.IsNullOrEmpty(resultGrammar.tree))
                    return Path.Combine(resultGrammar.tree, Path.GetFileName(newPdfFilePath));
                else
                    return Path.GetFileName(newPdfFilePath);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du renommage du document", typeof(GESCOMNaming), ex);
                return null;
            }
        }
    }
}
