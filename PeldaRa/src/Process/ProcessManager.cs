/*
 * Turns a zone model into per-output results for one input document, fills each index zone's value
 * from the document, and checks that a split document repeats its control values on every page.
 * GetProcessedFiles builds one ProcessedFileEventArgs for each usable DMS document type and then
 * one for each Windows folder output, each carrying an Index list made from the model's index
 * zones. GetIndexValues writes each zone's Sample in place and then normalizes it with
 * ValidateIndexType. RevalidateSplit relies on those Samples and compares them with the PDF text
 * of pages 2 onward, read through PDFBox. Zones in the model are shared, mutable state: Samples,
 * composition templates and decimal symbols are rewritten by these calls, so the order of calls
 * matters.
 */
namespace PeldaRa.Process
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PeldaRa.Input;
    using PeldaRa.Output;
    using static PeldaRa.GESCOMEnum;
    using OPI;
    using org.apache.pdfbox.pdmodel;
    using org.apache.pdfbox.text;
    using java.io;

    /// <summary>
    /// The process manager.
    /// </summary>
    public static class ProcessManager
    {
        /// <summary>
        /// The get processed file.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="fileInputEventArgs">
        /// The file input event args.
        /// </param>
        /// <returns>
        /// The <see cref="List{ProcessedFileEventArgs}"/>.
        /// </returns>
        public static List<ProcessedFileEventArgs> GetProcessedFiles(ZoneModel model, FileInputEventArgs fileInputEventArgs)
        {
            // Stays null until a helper adds its first item, so a model with no usable DMS entries
            // and no Windows folder outputs makes this method return null rather than an empty
            // list.
            List<ProcessedFileEventArgs> processedFiles = null;
            // Because the helpers take the list by ref, a failure in the second helper still
            // returns the DMS items that the first one added before the exception was logged.
            try
            {
                // Only zones of type Index take part, and the same filtered list is shared by both
                // helpers.
                var indexZones = new List<ZoneIndex>(model.Zones.Where(indexZone => indexZone.TypeZone == TypeZone.Index));

                //DMSOutput treatment
                GetDMSOutputsProcessedFiles(model, indexZones, fileInputEventArgs, ref processedFiles);

                //WindowsFolderOutput treatment
                GetWindowsFolderOutputsProcessedFiles(model, indexZones, fileInputEventArgs, ref processedFiles);
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ProcessManager), ex);
            }

            return processedFiles;
        }

        private static void GetWindowsFolderOutputsProcessedFiles(ZoneModel model, List<ZoneIndex> indexZones, FileInputEventArgs fileInputEventArgs, ref List<ProcessedFileEventArgs> processedFiles)
        {
            // Each Windows folder output gets its own new list of Index objects built from the
            // same zones, so changes to one output's indexes do not reach another.
            foreach (var outputWindowsFolder in model.OutputsWindowsFolder)
            {
                // This path carries no DMS identifiers: the third and fifth arguments stay empty
                // and the zone's ERPType gives the type string.
                var index = new List<Index>(
                        indexZones.Select(
                            zoneIndex =>
                            new Index(
                                zoneIndex.Value,
                                zoneIndex.Sample,
                                string.Empty,
                                zoneIndex.ERPType.ToString(),
                                string.Empty,
                                zoneIndex.IsControl,
                                zoneIndex.Page,
                                zoneIndex.ZonesCoordinate.Aggregate(
                                    string.Empty,
                                    (current, t) =>
                                    string.Format(
                                        "{0}{1}|{2}|{3}|{4}{5}",
                                        current,
                                        t.X,
                                        t.Y,
                                        t.Width,
                                        t.Height,
                                        GESCOMConst.IdentiferMultiValuesSeparator)),
                                zoneIndex.KeyWordCoordinates,
                                zoneIndex.RegexSearchZoneCoordinates)));

                // The output is identified by the folder's IdWindowsFolder, and ModelName is set
                // from the model name.
                var processedEventArgWindowsFolder = new ProcessedFileEventArgs(
                    fileInputEventArgs,
                    index,
                    outputWindowsFolder.IdWindowsFolder,
                    OutputType.WindowsFolder,
                    model.Name);

                if (processedFiles == null) processedFiles = new List<ProcessedFileEventArgs>();
                processedFiles.Add(processedEventArgWindowsFolder);
            }
        }

        private static void GetDMSOutputsProcessedFiles(ZoneModel model, List<ZoneIndex> indexZones, FileInputEventArgs fileInputEventArgs, ref List<ProcessedFileEventArgs> processedFiles)
        {
            // Entries with an empty Value or IdServer are dropped, so they never produce an
            // output.
            var idDocTypeDMsList = new List<IdDocTypeDMSObject>(
            model.ListIdDocTypeDms.Where(
                    t =>
                    !string.IsNullOrEmpty(t.Value) && !string.IsNullOrEmpty(t.IdServer)));
            foreach (IdDocTypeDMSObject dms in idDocTypeDMsList)
            {
                var index = new List<Index>();

                foreach (ZoneIndex zoneIndex in indexZones)
                {
                    // A zone matches this entry only when one of its DMS indexes has the same
                    // server id and the same document type as the entry.
                    IEnumerable<DMSIndex> dmsSelected =
                        zoneIndex.ListDmsIndex.Where(
                            myDmsIndex =>
                            myDmsIndex.IdServer == dms.IdServer && myDmsIndex.IdDocTypeDMS == dms.Value);

                    // If several DMS indexes match, only the first one supplies the ID and DMS
                    // type; with no match the Index falls back to the zone's ERPType and empty DMS
                    // fields, so every zone still appears once in every output.
                    index.Add(
                        dmsSelected.Any()
                            ? new Index(
                                zoneIndex.Value,
                                zoneIndex.Sample,
                                dmsSelected.First().ID,
                                dmsSelected.First().DMSType.ToString(),
                                dms.Value,
                                zoneIndex.IsControl,
                                zoneIndex.Page,
                                zoneIndex.GetCoordonnees("|"), zoneIndex.KeyWordCoordinates, zoneIndex.RegexSearchZoneCoordinates)
                            : new Index(
                                zoneIndex.Value,
                                zoneIndex.Sample,
                                string.Empty,
                                zoneIndex.ERPType.ToString(),
                                string.Empty,
                                zoneIndex.IsControl,
                                zoneIndex.Page,
                                zoneIndex.GetCoordonnees("|"), zoneIndex.KeyWordCoordinates, zoneIndex.RegexSearchZoneCoordinates));
                }

                // The DMS server id identifies the output and the type is Portal, so two entries
                // on the same server give two items with the same IdOutput.
                var processedEventArgDms = new ProcessedFileEventArgs(
                    fileInputEventArgs, index, dms.IdServer, OutputType.Portal, model.Name);

                if (processedFiles == null) processedFiles = new List<ProcessedFileEventArgs>();
                processedFiles.Add(processedEventArgDms);
            }
        }

        /// <summary>
        /// verifies if all control indexes are same on all pages
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <param name="documentNbrPage"></param>
        /// <param name="model">zone model</param>
        /// <param name="errorMsg"></param>
        /// <param name="indexes">List of indexes</param>
        /// <returns>true: Validation Ok; false: Validation No Ok</returns>
        public static bool RevalidateSplit(
                    string filePath,
                    int documentNbrPage,
                    ZoneModel model,
                    ref ErrorMessage errorMsg,
                    List<Index> indexes = null)
        {
            try
            {
                //Par defaut dans le splitteur on a des indexes vides
                if (indexes == null && model.HasControlIndex)
                {
                    // Fills the Sample of every control zone in the model, so the Samples read
                    // just below are values taken from this document, not configured ones.
                    errorMsg = GetIndexValues(filePath, model, true, documentNbrPage);

                    // An extraction error or an empty control value stops here and is passed back
                    // to the caller through errorMsg.
                    if (errorMsg != ErrorMessage.None)
                    {
                        return false;
                    }
                }

                // Without an explicit list, control values come from the model's control zones.
                // With one, they come from its items flagged IsControl, and the model is not read
                // again.
                var indexctrlValues =
                    indexes == null
                        ? new List<string>(
                            model.Zones.Where(
                                indexZone => indexZone.TypeZone == TypeZone.Index && indexZone.IsControl)
                                .Select(indexZone => indexZone.Sample))
                        : new List<string>(indexes.Where(indexZone => indexZone.IsControl).Select(zoneIndex => zoneIndex.Sample));

                // on reverifie le split si il ya des valeurs controle
                if (indexctrlValues.Any())
                {
                    // reverif
                    for (int pageNbr = 2; pageNbr <= documentNbrPage; pageNbr++)
                    {
                        // Page 1 is not checked, so a document of one page or less always passes;
                        // pages are numbered from 1.
                        var texte = GetOcrOfPage(filePath, pageNbr);
                        // Plain substring test: an empty control value passes on any page, while
                        // any non-empty value fails on a page whose text could not be read,
                        // because that text comes back empty.
                        if (!indexctrlValues.All(texte.Contains))
                        {
                            errorMsg = ErrorMessage.NonIdenticalControlIndexValues;
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from GetIndexValues, is reported to the caller as
                // non-identical control values.
                LogFileManager.Error("Erreur lors de la revalidation du document splitté", typeof(ProcessManager), ex);
                errorMsg = ErrorMessage.NonIdenticalControlIndexValues;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fonction pour obtenir la valeur ocr d'une page
        /// </summary>
        /// <param name="path">chemin du document</param>
        /// <param name="pageNbr">page</param>
        /// <returns>valeur de la page</returns>
        private static string GetOcrOfPage(string path, int pageNbr)
        {
            // Loads the whole PDF again for each page, so RevalidateSplit opens the file once per
            // checked page.
            try
            {
                using (var doc = PDDocument.load(new File(path)))
                {
                    var textStripper = new PDFTextStripper();
                    // Sorting by position orders the extracted text by where it sits on the page,
                    // which matters for values that span several text runs.
                    textStripper.setSortByPosition(true);
                    // Start and end are both pageNbr, so only that one page is extracted.
                    textStripper.setStartPage(pageNbr);
                    textStripper.setEndPage(pageNbr);
                    return textStripper.getText(doc);
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error(
                    "Erreur lors de la recuperation de la couche texte du document splitté",
                    typeof(ProcessManager),
                    ex);
                // An empty string is returned on failure rather than an exception, so the caller
                // sees the page as missing every non-empty control value.
                return string.Empty;
            }
        }

        /// <summary>
        /// Obtention de la valeur d'une zone
        /// </summary>
        /// <param name="filePath">
        /// The file path.
        /// </param>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="isControlIndex">
        /// The is control index.
        /// </param>
        /// <param name="numberPageOfDoc">Le nombre de page du document, important peur le critere numero de page
        /// </param>
        /// <returns>
        /// The <see cref="ErrorMessage" />.
        /// </returns>
        public static ErrorMessage GetIndexValues(string filePath, ZoneModel model, bool isControlIndex, int numberPageOfDoc)
        {
            var result = ErrorMessage.None;
            // Goes up by one for each SIMPLE zone and is passed as the third argument of
            // GetValueFromZone, so the first SIMPLE zone gets 1 and the second gets 2.
            int nbPage = 0;
            var zonesByEscalationOrder = new List<ZoneIndex>();
            // Each list keeps only index zones whose IsControl equals isControlIndex, so control
            // zones and ordinary zones are filled by separate calls.
            var listStaticIndexZone = new List<ZoneIndex>(
                    model.Zones.Where(
                        indexZone =>
                        indexZone.TypeZone == TypeZone.Index && indexZone.IsControl == isControlIndex
                        && indexZone.ERPCategory == DMSCategory.STATIC));

            var listSimpleIndexZone = new List<ZoneIndex>(
                model.Zones.Where(
                    indexZone =>
                    indexZone.TypeZone == TypeZone.Index && indexZone.IsControl == isControlIndex
                    && indexZone.ERPCategory == DMSCategory.SIMPLE));

            var listSqlIndexZone = new List<ZoneIndex>(
                model.Zones.Where(
                    indexZone =>
                    indexZone.TypeZone == TypeZone.Index && indexZone.IsControl == isControlIndex
                    && indexZone.ERPCategory == DMSCategory.SQL));

            var listComplexIndexZone = new List<ZoneIndex>(
                model.Zones.Where(
                    indexZone =>
                    indexZone.TypeZone == TypeZone.Index && indexZone.IsControl == isControlIndex
                    && indexZone.ERPCategory == DMSCategory.Composite));


            // The order is static, then simple, then SQL, then composite. Composites read other
            // zones' Samples, so they must come after the values they combine; zones of any other
            // category are never filled.
            if (listStaticIndexZone != null && listStaticIndexZone.Count > 0)
                zonesByEscalationOrder.AddRange(listStaticIndexZone);
            if (listSimpleIndexZone != null && listSimpleIndexZone.Count > 0) zonesByEscalationOrder.AddRange(listSimpleIndexZone);
            if (listSqlIndexZone != null && listSqlIndexZone.Count > 0) zonesByEscalationOrder.AddRange(listSqlIndexZone);
            if (listComplexIndexZone != null && listComplexIndexZone.Count > 0) zonesByEscalationOrder.AddRange(listComplexIndexZone);


            // Keeps the latest non-None error from a SIMPLE extraction; later zones are still
            // processed, and that error is returned at the end.
            ErrorMessage errorOcc = result;
            foreach (ZoneIndex zoneIndex in zonesByEscalationOrder)
            {
                var value = string.Empty;

                switch (zoneIndex.ERPCategory)
                {
                    case DMSCategory.SIMPLE:
                        nbPage++;
                        value = GESCOMUtility.GetValueFromZone(filePath, zoneIndex, nbPage, out result, numberPageOfDoc);
                        if (result != ErrorMessage.None)
                            errorOcc = result;

                        break;

                    case DMSCategory.SQL:
                        // Receives all of the model's zones, including Samples already written
                        // earlier in this loop.
                        value =GetValueFromSqlRequest(zoneIndex, model.Zones);
                        break;

                    case DMSCategory.Composite:
                        value = GetvalueFromCompositeIndex(zoneIndex, model.Zones);
                        break;

                    case DMSCategory.STATIC:
                        // A static zone reuses its current Sample, which still goes through
                        // validation below and may be rewritten by it.
                        value = zoneIndex.Sample;
                        break;
                }

                // Validation du type de la donnée saisie
                bool isValid = true;

                // Text replacement applies only to values read from the document, and only when an
                // old string is configured.
                if (zoneIndex.ERPCategory == DMSCategory.SIMPLE)
                {
                    if (!string.IsNullOrEmpty(zoneIndex.Replacement.OldString))
                        value = value.Replace(zoneIndex.Replacement.OldString, zoneIndex.Replacement.NewString);
                }

                // Overwrites the zone's Sample in the shared model. An invalid INT, DECIMAL or
                // DATE value becomes empty, and isValid is not read after this call.
                zoneIndex.Sample =
                        ValidateIndexType(
                            GESCOMUtility.RemoveSpecialErpCaracter(value),
                            zoneIndex,
                            GESCOMConst.IdentiferMultiValuesSeparator,
                            out isValid);
                LogFileManager.Info(string.Format("Index name: {0} Index value: {1}", zoneIndex.Value, zoneIndex.Sample), typeof(GESCOMUtility));

                // In control mode the first empty value returns at once, so later zones keep their
                // previous Samples and any extraction error held in errorOcc is not returned.
                if (isControlIndex)
                    if (string.IsNullOrEmpty(zoneIndex.Sample))
                        return ErrorMessage.EmptyControlIndexValues;
            }

            return errorOcc;
        }

        /// <summary>
        /// Obtention de la valeur d'un index composite
        /// </summary>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="zones">
        /// The zones.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private static string GetvalueFromCompositeIndex(ZoneIndex index, List<ZoneIndex> zones)
        {
            string result = string.Empty;
            // Saved before the template is edited in place, so the catch block can put it back as
            // well.
            string erpCompositeTemp = index.ERPComposition;
            try
            {
                // Candidate sources are every non-composite zone whose TypeZone is not the enum's
                // default value, whether or not it is a control zone.
                var simpleZones =
                    new List<ZoneIndex>(zones.Where(item => item.ERPCategory != DMSCategory.Composite && item.TypeZone != default(TypeZone)));

                bool sampleIsEmptyForZone = true;

                // On met les valeurs dans la composition
                foreach (ZoneIndex t in simpleZones)
                {
                    // The presence test uses the bare zone name, but the replacement only touches
                    // the "<<Name>>" form of that name.
                    if (index.ERPComposition.Contains(t.Value))
                    {
                        if (!string.IsNullOrEmpty(t.Sample))
                            sampleIsEmptyForZone = false;
                        // Multi-value separators in the source value become ";" before the two
                        // cleanup calls. For the template "<<A>>-<<B>>" with Samples "X" and "Y",
                        // the text becomes "X-Y", subject to that cleanup.
                        index.ERPComposition = index.ERPComposition.Replace(
                            "<<" + t.Value + ">>",
                            GESCOMUtility.ReplaceStrbyValidStrNaming(
                                GESCOMUtility.RemoveSpecialCaracters(
                                    t.Sample.Replace(GESCOMConst.IdentiferMultiValuesSeparator, ";"))));
                    }
                }

                // If every referenced zone has an empty Sample, or no zone is referenced, the
                // composite value stays empty instead of returning a partly filled template.
                if (!sampleIsEmptyForZone)
                    result = index.ERPComposition;

                // ERPComposition is edited in place and put back here (or after a failure), so the
                // template is intact for the next document.
                index.ERPComposition = erpCompositeTemp;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(GESCOMUtility), ex);
                index.ERPComposition = erpCompositeTemp;
            }

            return result;
        }
        

        /// <summary>
        /// Obtention de la valeure issue de la requete Sql
        /// </summary>
        /// <param name="zoneIndex">
        /// The zone index.
        /// </param>
        /// <param name="zones">
        /// The zones.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private static string GetValueFromSqlRequest(ZoneIndex zoneIndex, List<ZoneIndex> zones)
        {
            try
            {
                // A zone with no database configuration or no request text yields an empty value
                // without running anything.
                if (zoneIndex.DataBaseConfiguration == null || string.IsNullOrEmpty(zoneIndex.SqlRequest))
                    return string.Empty;

                // The model's zones are passed along with the request, and any failure while it
                // runs is logged and turned into an empty value.
                return SqlHelper.ExecuteRequest(
                    zoneIndex.DataBaseConfiguration, zoneIndex.SqlRequest, zones, zoneIndex.DataBaseConfiguration.DataBaseType);
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ProcessManager), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Validation du type de la donnée extraite par rapport à l'index correspondant
        /// </summary>
        /// <param name="extractedValue">
        /// The extracted value.
        /// </param>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="sep">
        /// The sep.
        /// </param>
        /// <param name="isValidType">
        /// The is valid type.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string ValidateIndexType(
            string extractedValue, ZoneIndex index, string sep, out bool isValidType)
        {
            var isValid = true;
            var result = string.Empty;
            isValidType = true;

            try
            {
                // Any ERPType other than the four handled here leaves the result empty.
                switch (index.ERPType)
                {
                    case DMSType.VARCHAR:
                        result = extractedValue;
                        break;

                    case DMSType.INT:
                        {
                            // Empty parts are dropped. Parts are split on sep but joined back with
                            // the model's multi-value separator, so "12{sep}007" becomes
                            // "12{sep}7" when both separators are the same.
                            var values = extractedValue.Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < values.Length; i++)
                            {
                                if (i < values.Length - 1)
                                    result += GetIntFromExtractedValue(values[i], index.Value, out isValid) + GESCOMConst.IdentiferMultiValuesSeparator;
                                else
                                    result += GetIntFromExtractedValue(values[i], index.Value, out isValid);
                                // A single part that fails conversion marks the whole value
                                // invalid, and the whole result is then emptied below.
                                isValidType &= isValid;
                            }

                            break;
                        }

                    case DMSType.DECIMAL:
                        {
                            var values = extractedValue.Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < values.Length; i++)
                            {
                                if (i < values.Length - 1)
                                    result += GetDecimalFromExtractedValue(values[i], index, out isValid) + GESCOMConst.IdentiferMultiValuesSeparator;
                                else
                                    result += GetDecimalFromExtractedValue(values[i], index, out isValid);
                                isValidType &= isValid;
                            }

                            break;
                        }

                    case DMSType.DATE:
                        // Dates are not split into parts; the whole text is parsed as one value.
                        result = GetDateFromExtractedValue(extractedValue, index, out isValid);
                        isValidType &= isValid;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ProcessManager), ex);
                // Any exception in the conversions, such as a null value reaching Split, also
                // empties the result.
                isValidType = false;
            }
            if (!isValidType)
            {
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// The get decimal from extracted value.
        /// </summary>
        /// <param name="extractedValue">
        /// The extracted value.
        /// </param>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="isValid">
        /// The is valid.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private static string GetDecimalFromExtractedValue(string extractedValue, ZoneIndex index, out bool isValid)
        {
            isValid = true;
            string result = string.Empty;
            try
            {
                // Dollar and euro signs are removed before parsing, wherever they appear in the
                // text.
                if (extractedValue.Contains("$")) extractedValue = extractedValue.Replace("$", "");
                if (extractedValue.Contains("€")) extractedValue = extractedValue.Replace("€", "");

                string noBreakSpace = '\u00A0'.ToString();
                // A configured symbol containing the word "space" stands for a non-breaking space.
                // The replacement is written back to the zone, so it is kept for later calls.
                index.DecimalSymbol = index.DecimalSymbol.Replace("space", noBreakSpace);
                index.DigitGroupingSymbol = index.DigitGroupingSymbol.Replace("space", noBreakSpace);

                LogFileManager.Debug(string.Format("Valeur de la region: {0} \nValeur à convertir: {1} \nSeparateur Decimal: {2} \nSeparateur Digital: {3}", extractedValue, index.Value, index.DecimalSymbol, index.DigitGroupingSymbol), typeof(ProcessManager));
                // Parsing uses only the zone's decimal and group separators, whatever the
                // machine's culture; for example, with "," and a non-breaking space, "1 234,50"
                // written with that space parses.
                var myNFI = new System.Globalization.NumberFormatInfo()
                {
                    NumberDecimalSeparator = index.DecimalSymbol,
                    NumberGroupSeparator = index.DigitGroupingSymbol
                };

                // A parse failure throws and lands in the catch below, which marks the value
                // invalid.
                result = Convert.ToDecimal(extractedValue, myNFI).ToString();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Pb de cast index type Decimal " + index.Value + "\n valeur=" + extractedValue, typeof(ProcessManager), ex);
                isValid = false;
            }

            return extractedValue;
        }

        /// <summary>
        /// The get date from extracted value.
        /// </summary>
        /// <param name="extractedValue">
        /// The extracted value.
        /// </param>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="isValid">
        /// The is valid.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private static string GetDateFromExtractedValue(string extractedValue, ZoneIndex index, out bool isValid)
        {
            try
            {
                isValid = true;
                List<string> countrySymbol = new List<string>();
                countrySymbol.Add("/");
                countrySymbol.Add("-");
                countrySymbol.Add(".");
                bool isCountrySymbolFound = false;
                foreach (var symbol in countrySymbol)
                {
                    // Only the first separator found matters; once any one of "/", "-" or "." is
                    // present, every space is removed, so "dd / mm / yyyy" becomes "dd/mm/yyyy".
                    if (!string.IsNullOrEmpty(extractedValue) && extractedValue.Contains(symbol))
                    {
                        extractedValue = extractedValue.Replace(" ", string.Empty);
                        isCountrySymbolFound = true;
                        break;
                    }
                }

                // Without any of those separators, inner spaces are kept and only the ends are
                // trimmed. A null value throws here and is reported as invalid by the catch.
                if (!isCountrySymbolFound)
                {
                    extractedValue = extractedValue.TrimStart(' ');
                    extractedValue = extractedValue.TrimEnd(' ');
                }
                // ParseDate decides validity and may rewrite the text through the ref argument,
                // and that text is what this method returns.
                GESCOMUtility.ParseDate(index, ref extractedValue, out isValid);
                LogFileManager.Debug("Cast index type Date : " + index.Value + "\nvaleur=" + extractedValue, typeof(ProcessManager));
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Pb de cast index type Date : " + index.Value + "\nvaleur=" + extractedValue, typeof(ProcessManager), ex);
                isValid = false;
            }

            return extractedValue;
        }

        /// <summary>
        /// La recuperation de la valeur extraite sous forme de type entier
        /// </summary>
        /// <param name="extractedValue">
        /// The extracted value.
        /// </param>
        /// <param name="indexValue">
        /// The index value.
        /// </param>
        /// <param name="isValid">
        /// The is valid.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private static string GetIntFromExtractedValue(string extractedValue, string indexValue, out bool isValid)
        {
            isValid = true;
            var result = string.Empty;
            try
            {
                // The round trip through Int64 normalizes the text: "007" becomes "7", surrounding
                // whitespace and a sign are accepted, and text that is not a number or is too
                // large for Int64 fails and lands in the catch.
                result = Convert.ToInt64(extractedValue).ToString();
                LogFileManager.Debug("Cast index type Int " + indexValue + "\nvaleur=" + result, typeof(ProcessManager));
            }
            catch (Exception ex)
            {
                // On failure the result stays empty and isValid is false, and ValidateIndexType
                // then empties the whole value.
                LogFileManager.Error("Pb de cast index type Int " + indexValue + "\nvaleur=" + extractedValue, typeof(ProcessManager), ex);
                isValid = false;
            }

            return result;
        }
    }
}
