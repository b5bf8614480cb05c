using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OPI;
using PeldaRa.Input;
using PeldaRa.Output;
using static PeldaRa.GESCOMEnum;

namespace PeldaRa
{
    /// <summary>
    /// Index values on their way to the outputs: date format, send conditions, mandatory indexes,
    /// naming, and the history row of a document that could not be processed.
    /// </summary>
    public static partial class GESCOMUtility
    {
        /// <summary>Format of the DATE index values handed to validation and to the outputs.</summary>
        private const string IndexDateFormat = "dd-MM-yyyy";

        /// <summary>
        /// Reads a date in the zone's DateFormat and Culture (else any date of that culture) and
        /// rewrites it dd-MM-yyyy. A date without day (IsDateWithoutDay, the day part left out of
        /// DateFormat) takes the last day of the month (IsLastDay) or Day.
        /// </summary>
        public static void ParseDate(ZoneIndex index, ref string value, out bool isValid)
        {
            var culture = string.IsNullOrEmpty(index.Culture) ? CultureInfo.CurrentCulture : new CultureInfo(index.Culture);
            var format = index.DateFormat ?? string.Empty;
            if (index.IsDateWithoutDay)
                format = Regex.Replace(format, "^d+[^dMy]*|[^dMy]*d+$", string.Empty);

            DateTime date;
            isValid = DateTime.TryParseExact(value, format, culture, DateTimeStyles.AllowWhiteSpaces, out date)
                      || DateTime.TryParse(value, culture, DateTimeStyles.AllowWhiteSpaces, out date);
            if (!isValid)
                return;
            if (index.IsDateWithoutDay)
            {
                var days = DateTime.DaysInMonth(date.Year, date.Month);
                date = new DateTime(date.Year, date.Month, index.IsLastDay ? days : Math.Min(Math.Max(index.Day, 1), days));
            }
            value = date.ToString(IndexDateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The index value and the condition value as numbers (INT, DECIMAL), dates (DATE) or text,
        /// after the DMS type name the index carries in Description; null when one does not parse.
        /// </summary>
        public static void ParseIndexAndConditionValues(Index index, string conditionValue, out dynamic value, out dynamic valueToVerify)
        {
            Func<string, object> parse;
            if (index.Description == DMSType.INT.ToString())
                parse = s => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? (object)l : null;
            else if (index.Description == DMSType.DECIMAL.ToString())
                parse = ParseDecimal;
            else if (index.Description == DMSType.DATE.ToString())
                parse = s => DateTime.TryParseExact(s, IndexDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                             || DateTime.TryParse(s, out d) ? (object)d : null;
            else
                parse = s => s;
            value = parse(index.Sample);
            valueToVerify = parse(conditionValue);
        }

        /// <summary>A number written with "," or "." as decimal point and spaces or the other sign between thousands.</summary>
        private static object ParseDecimal(string text)
        {
            if (text == null)
                return null;
            text = Regex.Replace(text, @"[\s\u00A0€$]", string.Empty);
            var point = Math.Max(text.LastIndexOf(','), text.LastIndexOf('.'));
            if (point >= 0)
                text = text.Substring(0, point).Replace(",", string.Empty).Replace(".", string.Empty) + "." + text.Substring(point + 1);
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? (object)d : null;
        }

        /// <summary>Compares the index value with the condition value: =, !=, &lt;&gt;, &lt;, &lt;=, &gt;, &gt;=.</summary>
        public static bool VerifyCondition(dynamic value, dynamic valueToVerify, string conditionOperator)
        {
            var comparison = Comparer<object>.Default.Compare((object)value, (object)valueToVerify);
            switch ((conditionOperator ?? string.Empty).Trim())
            {
                case "=":
                case "==":
                    return comparison == 0;
                case "!=":
                case "<>":
                    return comparison != 0;
                case "<":
                    return comparison < 0;
                case "<=":
                    return comparison <= 0;
                case ">":
                    return comparison > 0;
                case ">=":
                    return comparison >= 0;
                default:
                    LogFileManager.Error("Operateur de condition inconnu : " + conditionOperator, typeof(GESCOMUtility));
                    return false;
            }
        }

        /// <summary>
        /// False, with the index name in blankIndex, when an index that the document type of the
        /// server marks mandatory has no value.
        /// </summary>
        public static bool VerifyMandatoryIndex(List<ZoneIndex> zones, string idDocType, string idServer, List<Index> indexes, ref string blankIndex)
        {
            foreach (var zone in zones.Where(z => z.TypeZone == TypeZone.Index))
            {
                var dmsIndex = zone.ListDmsIndex.FirstOrDefault(d => d.Mandatory && d.IdServer == idServer && d.IdDocTypeDMS == idDocType);
                if (dmsIndex == null)
                    continue;
                var index = indexes.FirstOrDefault(i => i.IdIndexDms == dmsIndex.ID) ?? indexes.FirstOrDefault(i => i.Name == zone.Value);
                if (index == null || string.IsNullOrEmpty(index.Sample))
                {
                    blankIndex = zone.Value;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Puts the index values in place of the &lt;IndexName&gt; marks of the output's namings:
        /// FolderNaming becomes the target folder under RootFolder, DocumentNaming the file name (.pdf).
        /// </summary>
        public static void RenamePdf(List<Index> indexes, ref OutputWindowsFolder outputWindowsFolder)
        {
            var folder = outputWindowsFolder.FolderNaming ?? string.Empty;
            var document = outputWindowsFolder.DocumentNaming ?? string.Empty;
            foreach (var index in indexes)
            {
                var value = ReplaceStrbyValidStrNaming(index.Sample ?? string.Empty);
                folder = folder.Replace("<" + index.Name + ">", value);
                document = document.Replace("<" + index.Name + ">", value);
            }
            outputWindowsFolder.FolderNaming = RemoveSpecialCaracters(Path.Combine(outputWindowsFolder.RootFolder ?? string.Empty, folder));
            outputWindowsFolder.DocumentNaming = RemoveSpecialCaracters(document) + ".pdf";
        }

        /// <summary>Removes the characters a path cannot hold (" * ? &lt; &gt; | and control characters); separators stay.</summary>
        public static string RemoveSpecialCaracters(string text)
        {
            return text == null ? null : Regex.Replace(text, "[\"*?<>|\\x00-\\x1F]", string.Empty);
        }

        /// <summary>Replaces the characters a file or folder name cannot hold (\ / : * ? " &lt; &gt; |) by "_".</summary>
        public static string ReplaceStrbyValidStrNaming(string text)
        {
            return text == null ? null : Regex.Replace(text, "[\\\\/:*?\"<>|]", "_");
        }

        /// <summary>
        /// Removes from an index value what would break the output command line and its
        /// name=value=... fields ("=" and double quotes); line breaks become spaces.
        /// </summary>
        public static string RemoveSpecialErpCaracter(string text)
        {
            return text == null ? null : Regex.Replace(text, "[=\"]", string.Empty).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }

        /// <summary>Deletes the file when it exists; a failure is only logged (DeleteFile without its result).</summary>
        public static void TryDeleteFile(string path)
        {
            DeleteFile(path);
        }

        /// <summary>
        /// Records a document that could not be processed: a history row in Error with the error as
        /// message (under its parent for a part of a split file), its file kept in the CANCEL folder.
        /// </summary>
        public static void AddErrorHistoryItem(string fullPath, string fileName, ErrorMessage error, string parentFileId = null, string modelName = null)
        {
            var historyItem = new HistoryItem
            {
                FileId = DateTime.Now.ToString("ddMMyyyyHHmmssffffff"),
                Title = fileName,
                ParentFileId = parentFileId,
                Status = StatusDocument.Error.ToString(),
                InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.Error." + error,
                OutputType = OutputType.ErrorOutput.ToString(),
                Model = modelName
            };
            LogFileManager.Info("Document en erreur (" + error + ") : " + fullPath, typeof(GESCOMUtility));
            historyItem.LogId = DBHelperHistory.AddHistoryItem(historyItem);
            DBHelperHistory.UpdateHistoryItem(historyItem);
        }
    }
}
