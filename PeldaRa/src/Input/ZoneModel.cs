/*
 * Describes one document model (serialized as the XML element "Modele") and checks PDF files
 * against it. A model holds zones on a page, naming rules and output targets. The static members
 * load the whole models file GESCOMConst.MODELESDOCUMENTS_FILE through ObjectXMLSerializer<Models>
 * on every call, flatten the ZoneModels of the ERP entries (most of them only the one named
 * "Other") and filter them; UpdateModels writes the file back. The page-based IsValidDocument runs
 * FixeIdentifierFound and then GetVariableIdentifier, which share a zone counter and write Page
 * and Sample into the zone objects; IsModelVariable and VariableValue later read that Sample. Most
 * methods catch every exception, log it through LogFileManager and return false, null or an empty
 * value instead of throwing.
 */
using PeldaRa.Output;
using OPI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace PeldaRa.Input
{
    /// <summary>
    /// XmlSerializer maps each public read/write property to a child element of "Modele"; the three
    /// lists are written as wrapper elements holding the item names given in their attributes.
    /// </summary>
    [XmlRootAttribute("Modele")]
    public class ZoneModel
    {
        public string Name { get; set; }

        public string FileName { get; set; }

        public string IndexMatching { get; set; }

        public string UseManualValidation { get; set; }

        public Naming DocumentNaming { get; set; }

        public Naming FolderNaming { get; set; }

        /// <summary>
        /// Zones drive every check here: TypeZone picks Identificateur or Index zones, Value holds
        /// the expected text, and Rupture marks a variable identifier whose read text is kept in
        /// Sample.
        /// </summary>
        [XmlArray("Zones"), XmlArrayItem(ElementName = "ZoneIndex")]
        public List<ZoneIndex> Zones { get; set; }

        [XmlArray("ListIdDocTypeDms"), XmlArrayItem(ElementName = "IdDocTypeDMS")]
        public List<IdDocTypeDMSObject> ListIdDocTypeDms { get; set; }

        [XmlArray("OutputsWindowsFolder"), XmlArrayItem(ElementName = "OutputWindowsFolder")]
        public List<OutputWindowsFolder> OutputsWindowsFolder { get; set; }

        /// <summary>
        /// Equal when the names match and the models agree on their Index zones in order. The
        /// non-Rupture values are compared ignoring case, then all Index values are compared with
        /// case. For example, this model with non-Rupture Index values "A","b" and another with
        /// "a","B" passes the first test but fails the second, so the result is false. A null obj
        /// or null Zones throws inside the try and ends in a logged false.
        /// </summary>
        public bool EstEgale(object obj)
        {
            try
            {
                if (obj.GetType() == typeof(ZoneModel))
                {
                    ZoneModel modelToExport = (ZoneModel)obj;
                    List<string> indexsZone = Zones.Where(indexZone => indexZone.TypeZone == TypeZone.Index && !indexZone.Rupture).Select(indexZone => indexZone.Value).ToList();
                    List<string> indexsToExportZone = modelToExport.Zones.Where(indexZone => indexZone.TypeZone == TypeZone.Index && !indexZone.Rupture).Select(indexZone => indexZone.Value).ToList();
                    bool indexReferentialZonesEquals = indexsZone.SequenceEqual(indexsToExportZone, StringComparer.OrdinalIgnoreCase);

                    List<string> statiqueIdZone = Zones.Where(indexZone => indexZone.TypeZone == TypeZone.Index).Select(indexZone => indexZone.Value).ToList();
                    List<string> statiqueIdToExportZone = modelToExport.Zones.Where(indexZone => indexZone.TypeZone == TypeZone.Index).Select(indexZone => indexZone.Value).ToList();
                    bool statiqueIdZonesEquals = statiqueIdZone.SequenceEqual(statiqueIdToExportZone);

                    return object.Equals(modelToExport.Name, Name) && indexReferentialZonesEquals && statiqueIdZonesEquals;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
                return false;
            }
        }

        /// <summary>
        /// True only when both models pass EstEgale, both have a Rupture zone and the Samples read
        /// into those zones match, so it is meaningful only after GetVariableIdentifier has filled
        /// Sample.
        /// </summary>
        public bool ModelsHaveSameVariableIdentifier(ZoneModel otherModel)
        {
            if (this != null && otherModel != null && EstEgale(otherModel) && IsModelVariable && otherModel.IsModelVariable)
                return VariableValue == otherModel.VariableValue;

            return false;
        }

        /// <summary>
        /// Looks at any zone with Rupture, whatever its TypeZone, unlike GetVariableIdentifier,
        /// which uses only Index zones.
        /// </summary>
        public bool IsModelVariable
        {
            get
            {
                var variableIdZone = Zones.Where(z => z.Rupture).FirstOrDefault();

                return variableIdZone != null;
            }
        }

        /// <summary>
        /// Sample of the first Rupture zone, empty when there is none; stays at its loaded value
        /// until a page-based IsValidDocument call overwrites it.
        /// </summary>
        public string VariableValue
        {
            get
            {
                var variableIdZone = Zones.Where(z => z.Rupture).FirstOrDefault();

                return variableIdZone != null ? variableIdZone.Sample : string.Empty;
            }
        }

        /// <summary>
        /// True when at least one Index zone has IsControl set.
        /// </summary>
        public bool HasControlIndex
        {
            get
            {
                var indexRef = Zones.Where(z => z.TypeZone == TypeZone.Index && z.IsControl);

                return indexRef != null ? indexRef.Count() > 0 : false;
            }
        }

        /// <summary>
        /// Parameterless constructor, also used by XmlSerializer; elements missing from the XML
        /// keep these empty strings, new Naming objects and empty lists rather than null.
        /// </summary>
        public ZoneModel()
        {
            Name = string.Empty;
            FileName = string.Empty;
            IndexMatching = string.Empty;
            UseManualValidation = string.Empty;
            DocumentNaming = new Naming();
            FolderNaming = new Naming();
            Zones = new List<ZoneIndex>();
            ListIdDocTypeDms = new List<IdDocTypeDMSObject>();
            OutputsWindowsFolder = new List<OutputWindowsFolder>();
        }

        /// <summary>
        /// Copies the two lists into new list objects, but the ZoneIndex and IdDocTypeDMSObject
        /// items are the caller's. IndexMatching, UseManualValidation and OutputsWindowsFolder are
        /// not assigned and stay null.
        /// </summary>
        public ZoneModel(string nameModel,
                         Naming documentNaming,
                         Naming folderNaming,
                         Collection<ZoneIndex> zones,
                         List<IdDocTypeDMSObject> listIdDocTypeDms)
        {
            Name = nameModel;
            FileName = string.Empty;
            DocumentNaming = documentNaming;
            FolderNaming = folderNaming;
            Zones = new List<ZoneIndex>(zones);
            ListIdDocTypeDms = new List<IdDocTypeDMSObject>(listIdDocTypeDms);
        }

        /// <summary>
        /// Shares the source's lists and Naming objects rather than copying them, so Page and
        /// Sample written by IsValidDocument on one model show in the other.
        /// </summary>
        public ZoneModel(ZoneModel zonelModel)
        {
            Name = zonelModel.Name;
            FileName = zonelModel.FileName;
            IndexMatching = zonelModel.IndexMatching;
            UseManualValidation = zonelModel.UseManualValidation;
            DocumentNaming = zonelModel.DocumentNaming;
            FolderNaming = zonelModel.FolderNaming;
            Zones = zonelModel.Zones;
            ListIdDocTypeDms = zonelModel.ListIdDocTypeDms;
            OutputsWindowsFolder = zonelModel.OutputsWindowsFolder;
        }

        /// <summary>
        /// Serializes only this model to the given path, not the combined models file that the
        /// static methods read.
        /// </summary>
        public void Save(string path)
        {
            ObjectXMLSerializer<ZoneModel>.Save(this, path);
        }

        /// <summary>
        /// Exact, case-sensitive name match among the "Other" models; the first match wins. Null
        /// when nothing matches or the file cannot be loaded.
        /// </summary>
        public static ZoneModel GetModelByName(string modelName)
        {
            var modelesDocument = new List<ZoneModel>();

            try
            {
                var models = ObjectXMLSerializer<Models>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);

                var lstListZoneModel = models.Erps.Where(erp => erp.Name == "Other").Select(erp => erp.ZoneModels);

                foreach (var listZoneModel in lstListZoneModel)
                {
                    modelesDocument.AddRange(listZoneModel);
                }

                var document = (modelesDocument.Where(model => model.Name == modelName));

                return document.Any() ? document.First() : null;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
                return null;
            }
        }

        /// <summary>
        /// Removes from the caller's list the first entry with id "-1" or "-2" (only one;
        /// Remove(null) does nothing when none exists). It then replaces the outputs of the "Other"
        /// model named typeDoc and saves the whole file. First() throws when that ERP or model is
        /// missing, which yields a logged false.
        /// </summary>
        public static bool UpdateModels(string typeDoc, List<OutputWindowsFolder> output)
        {
            try
            {
                var models = ObjectXMLSerializer<Models>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);
                output.Remove(output.Where(i => i.IdWindowsFolder == "-1" || i.IdWindowsFolder == "-2").FirstOrDefault());
                models.Erps.Where(e => e.Name == "Other").First().ZoneModels.Where(z => z.Name == typeDoc).First().OutputsWindowsFolder = output;
                models.Save(GESCOMConst.MODELESDOCUMENTS_FILE);
                return true;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
                return false;
            }
        }

        /// <summary>
        /// Every model of the "Other" ERP; on a load error the list comes back empty rather than
        /// null.
        /// </summary>
        public static List<ZoneModel> GetModels()
        {
            var modelesDocument = new List<ZoneModel>();

            try
            {
                var models = ObjectXMLSerializer<Models>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);

                var lstListZoneModel = models.Erps.Where(erp => erp.Name == "Other").Select(erp => erp.ZoneModels);

                foreach (var listZoneModel in lstListZoneModel)
                {
                    modelesDocument.AddRange(listZoneModel);
                }

                return modelesDocument;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
                return modelesDocument;
            }
        }

        /// <summary>
        /// The ERP name is compared after ToLower on both sides, so "OTHER" and "other" select the
        /// same entries; a null typeErp throws and returns the empty list.
        /// </summary>
        public static List<ZoneModel> GetModelsByErp(string typeErp)
        {
            var listeModel = new List<ZoneModel>();

            try
            {
                var models = ObjectXMLSerializer<Models>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);

                var lstListZoneModel = models.Erps.Where(erp => erp.Name.ToLower() == typeErp.ToLower()).Select(erp => erp.ZoneModels);

                foreach (var listZoneModel in lstListZoneModel)
                {
                    listeModel.AddRange(listZoneModel);
                }

                return listeModel;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
                return listeModel;
            }
        }

        /// <summary>
        /// Linear scan with an exact, case-sensitive name comparison; any load error gives false,
        /// the same result as "not found".
        /// </summary>
        public static bool NameModelExists(string erpName, string nameModel)
        {
            List<ZoneModel> lstZoneModels;
            bool isExist = false;
            int i = 0;
            try
            {
                lstZoneModels = ZoneModel.GetModelsByErp(erpName);

                while (isExist == false && i < lstZoneModels.Count())
                {
                    if (lstZoneModels[i].Name == nameModel)
                        isExist = true;
                    else
                        i++;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
            }

            return isExist;
        }

        /// <summary>
        /// Unlike the other loaders, this one takes models from every ERP. All is true on an empty
        /// list, so a file with no models counts as configured; a model with a null FolderNaming
        /// throws and gives false.
        /// </summary>
        public static bool IsFolderNamingConfigured()
        {
            var models = new List<ZoneModel>();

            try
            {
                var objects = ObjectXMLSerializer<Models>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);

                var lstListZoneModel = objects.Erps.Select(erp => erp.ZoneModels);

                foreach (var listZoneModel in lstListZoneModel)
                {
                    models.AddRange(listZoneModel);
                }

                return models.All(model => !string.IsNullOrEmpty(model.FolderNaming.Value));
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
                return false;
            }
        }

        /// <summary>
        /// Check is valid document against a model of document
        /// </summary>
        /// <param name="filePath">the path of file to check</param>
        /// <param name="numPage">num page to check</param>
        public bool IsValidDocument(string filePath, int numPage)
        {
            // A missing file gives false at once, without any retry.
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                // Read once before the loop; every failed attempt compares against this first
                // size, not the size seen on the previous attempt.
                var length = fileInfo.Length;

                // Counts down only on attempts after which the file has not grown, so a file still
                // being written gets more tries.
                var counter = 5;

                do
                {
                    try
                    {
                        // Restarts at zero on each attempt; FixeIdentifierFound raises it once per
                        // zone it reads and GetVariableIdentifier carries on from it. With two
                        // fixed zones it ends at 2 and the variable zone is read with 3.
                        int tempCounter = default(int);

                        // A mismatch returns false straight away; only exceptions lead to the wait
                        // and retry below.
                        if (FixeIdentifierFound(filePath, numPage, ref tempCounter))
                        {
                            GetVariableIdentifier(filePath, numPage, tempCounter);
                            return true;
                        }

                        return false;
                    }
                    catch (Exception ex)
                    {
                        Thread.Sleep(1000);
                        // The file length is re-read outside any try here, so an exception from
                        // this line leaves the method.
                        var checkFileInfo = new FileInfo(filePath);
                        var length2 = checkFileInfo.Length;
                        if (!(length2 > length))
                        {
                            counter--;
                        }
                        LogFileManager.Error("Error reading pdf file : fichier corrompu", this.GetType(), ex);
                        continue;
                    }

                } while (counter > 0);
            }

            return false;
        }

        /// <summary>
        /// Acts only when exactly one Index zone has Rupture; with none or several, no Sample is
        /// written. The counter is a copy, so raising it here does not change the caller's value.
        /// </summary>
        private void GetVariableIdentifier(string filePath, int numPage, int counter)
        {
            GESCOMEnum.ErrorMessage error;
            var identifierZones = Zones.Where(indexZone => indexZone.TypeZone == TypeZone.Index && indexZone.Rupture).ToList();
            if (identifierZones.Count == 1)
            {
                // Placed after the fixed zones, so the variable zone gets the next number after
                // the last fixed zone.
                counter++;
                var zone = identifierZones.First();
                zone.Page = numPage;
                var regionValue = GESCOMUtility.GetValueFromZone(filePath, zone, counter, out error);
                LogFileManager.Info("Valeur de l'identificateur variable:  " + regionValue, this.GetType());
                zone.Sample = regionValue;
            }
        }

        /// <summary>
        /// Checks the Identificateur non-Rupture zones in order and stops at the first that fails. Zones
        /// checked before the failure keep the Sample and Page written to them.
        /// </summary>
        private bool FixeIdentifierFound(string filePath, int numPage, ref int counter)
        {
            GESCOMEnum.ErrorMessage error;
            var identifierZones = Zones.Where(indexZone => indexZone.TypeZone == TypeZone.Identificateur && !indexZone.Rupture).ToList();

            foreach (var zone in identifierZones)
            {
                // Raised before the read, so the first zone is read with 1 when the caller starts
                // from 0.
                counter++;
                zone.Page = numPage;
                var regionValue = GESCOMUtility.GetValueFromZone(filePath, zone, counter, out error);
                LogFileManager.Info("Valeur de l'identificateur:  " + regionValue, GetType());
                // A value containing the separator lists accepted alternatives: for stored "X",
                // separator, "Y", a read "Y" passes, while "y" or "X Y" fail, since List.Contains
                // compares exactly.
                if (zone.Value.Contains(GESCOMConst.IdentiferMultiValuesSeparator))
                {
                    var values = zone.Value.Split(new string[] { GESCOMConst.IdentiferMultiValuesSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();

                    if (!values.Contains(regionValue))
                        return false;
                }
                else
                {
                    // With no Regex the read text must equal Value exactly and with case; a null
                    // read throws here, and the caller treats that as a read failure and retries.
                    if (string.IsNullOrEmpty(zone.Regex))
                    {
                        if (!regionValue.Equals(zone.Value))
                        {
                            LogFileManager.Info("Fixed identifier not found : Fixed IdentifierValue = " + zone.Value + " - RegionValue = " + regionValue, GetType());
                            return false;
                        }
                    }
                    else
                    {
                        // With a Regex set, this method only requires a non-empty read; it does
                        // not apply zone.Regex itself.
                        if (string.IsNullOrEmpty(regionValue))
                        {
                            LogFileManager.Info("RegEx identifier not found : RegEx = " + zone.Regex + " - RegionValue = " + regionValue, GetType());
                            return false;
                        }
                    }
                }

                // Only zones that passed get a Sample, so after a false the later zones keep their
                // previous Sample.
                zone.Sample = regionValue;
                LogFileManager.Info("permettre la relecture de la zone identificateur statique ", GetType());
            }

            return true;
        }

        /// <summary>
        /// Checks only zones of TypeZone Identificateur, on the first page, and uses the first
        /// rectangle of each. With no such zones the result is true.
        /// </summary>
        public bool IsValidDocument(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);

            if (fileInfo.Exists)
            {
                // Stays -1 when the size cannot be read, so any later readable size counts as
                // growth and the retry counter does not go down.
                var length = -1L;
                try
                {
                    length = fileInfo.Length;
                }
                catch (Exception ex)
                {
                    LogFileManager.Error("Access denied to file " + filePath, this.GetType(), ex);
                }

                var counter = 5;

                do
                {
                    try
                    {
                        // PDFBox through Java interop; the document is loaded again on each
                        // attempt and disposed when the attempt ends.
                        using var document = org.apache.pdfbox.pdmodel.PDDocument.load(new java.io.File(filePath));
                        var pdfStripper = new org.apache.pdfbox.text.PDFTextStripper();
                        pdfStripper.setSortByPosition(true);
                        // Only page index 0 is read, whatever page the zones were defined on.
                        var currentPage = document.getPage(0);
                        var pdfStripperByArea = new org.apache.pdfbox.text.PDFTextStripperByArea();
                        pdfStripperByArea.setSortByPosition(true);
                        var iterator = 0;

                        // Takes every Identificateur zone, Rupture ones included, and ignores
                        // Regex and multi-value Value strings, unlike FixeIdentifierFound.
                        var identifierZones = Zones.Where(indexZone => indexZone.TypeZone == TypeZone.Identificateur).ToList();

                        foreach (var zone in identifierZones)
                        {
                            iterator++;
                            // Each zone gets its own region name; every extractRegions call
                            // extracts all regions added so far. A zone with no coordinates throws
                            // and goes to the retry path.
                            pdfStripperByArea.addRegion("RegionArea" + iterator, new java.awt.Rectangle(zone.ZonesCoordinate[0].X, zone.ZonesCoordinate[0].Y, zone.ZonesCoordinate[0].Width, zone.ZonesCoordinate[0].Height));
                            pdfStripperByArea.extractRegions(currentPage);
                            var regionValue = pdfStripperByArea.getTextForRegion("RegionArea" + iterator);
                            // CR and LF are removed without a replacement, then the text is
                            // trimmed: "AB\r\nCD \r\n" becomes "ABCD".
                            regionValue = regionValue.Replace("\r", "");
                            regionValue = regionValue.Replace("\n", "");
                            regionValue = regionValue.Trim();
                            LogFileManager.Info("Valeur de l'identificateur :  " + regionValue, GetType());

                            // Exact, case-sensitive comparison; the first mismatch ends the check
                            // with false.
                            if (!regionValue.Equals(zone.Value))
                                return false;
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        Thread.Sleep(1000);
                        var checkFileInfo = new FileInfo(filePath);
                        var length2 = checkFileInfo.Length;
                        if (!(length2 > length))
                        {
                            counter--;
                        }
                        LogFileManager.Error("Error reading pdf file : fichier corrompu", this.GetType(), ex);
                        continue;
                    }

                } while (counter > 0);
            }

            return false;
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape syntax, so the delimiter is chosen from the
        /// content. If both quote kinds occur, the text is split on double quotes and rebuilt with
        /// concat: a"b'c becomes concat("a", '"', "b'c"). Null is treated as empty.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            value = value ?? string.Empty;

            if (!value.Contains("\""))
                return "\"" + value + "\"";

            if (!value.Contains("'"))
                return "'" + value + "'";

            return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
        }

        /// <summary>
        /// Reads the raw XML instead of deserializing it. ERP is matched on its Name attribute and
        /// Modele on its Name child element, both exactly. When the DocumentNaming element is
        /// missing, the indexer returns null and the exception ends in an empty string. InnerText
        /// joins the text of all descendants of the serialized Naming.
        /// </summary>
        public static string GetDocumentNaming(string erp, string model)
        {
            try
            {
                string path = "Modeles/ERP[@Name=" + XPathLiteral(erp) + "]/Modele[Name=" + XPathLiteral(model) + "]";
                var doc = new XmlDocument();

                doc.Load(GESCOMConst.MODELESDOCUMENTS_FILE);

                XmlNode node = doc.SelectSingleNode(path);

                if (node != null)
                {
                    return node["DocumentNaming"].InnerText;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Same lookup as GetDocumentNaming, returning the text of the FolderNaming element.
        /// </summary>
        public static string GetFolderNaming(string erp, string model)
        {
            try
            {
                string path = "Modeles/ERP[@Name=" + XPathLiteral(erp) + "]/Modele[Name=" + XPathLiteral(model) + "]";
                var doc = new XmlDocument();

                doc.Load(GESCOMConst.MODELESDOCUMENTS_FILE);

                XmlNode node = doc.SelectSingleNode(path);

                if (node != null)
                {
                    return node["FolderNaming"].InnerText;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks whether another "Other" model already uses the given non-Rupture identifiers.
        /// Rupture entries are dropped from the input first, and a null list throws here and
        /// returns false.
        /// </summary>
        public static bool IsIdentificateurExist(List<ZoneIndex> identificateurs, string typeDocument)
        {
            var zoneModelIdentifiers = new List<ZoneModel>();
            bool identifierExists = false;

            try
            {
                identificateurs = identificateurs.Where(id => !id.Rupture).ToList();

                var models = ObjectXMLSerializer<Models>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);

                var lstListZoneModel = models.Erps.Where(erp => erp.Name == "Other").Select(erp => erp.ZoneModels);

                foreach (var listZoneModel in lstListZoneModel)
                {
                    zoneModelIdentifiers.AddRange(listZoneModel);
                }

                foreach (var model in zoneModelIdentifiers)
                {
                    // The name test inside the Where empties the list for the model named
                    // typeDocument, so that model is skipped by the Any() check below.
                    var toCompare = model.Zones.Where(zoneIndex => zoneIndex.TypeZone == TypeZone.Index && !zoneIndex.Rupture && model.Name != typeDocument).Select(zoneIndex => zoneIndex.Value).ToList();
                    List<string> splitedValues = new List<string>();

                    foreach (var value in toCompare)
                    {
                        if (value.Contains(GESCOMConst.IdentiferMultiValuesSeparator))
                            splitedValues.AddRange(value.Split(new string[] { GESCOMConst.IdentiferMultiValuesSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList());
                        else
                            splitedValues.Add(value);
                    }

                    // Compared only when the input and stored value counts match and, below,
                    // splitting yields exactly one piece per stored value: stored "A","B" gives 2
                    // pieces and is compared, while stored "A", separator, "B" plus "C" gives 3
                    // pieces against 2 values and is skipped.
                    if (toCompare.Any() && identificateurs != null && identificateurs.Any() && identificateurs.Count == toCompare.Count)
                    {
                        if (splitedValues.Count == toCompare.Count)
                        {
                            // Every input value must appear among the stored values, in any order
                            // and with case. A duplicate input value matches the same stored value
                            // again.
                            foreach (var identificateur in identificateurs)
                            {
                                identifierExists = toCompare.Contains(identificateur.Value);
                                if (!identifierExists)
                                    break;
                            }
                        }
                    }

                    if (identifierExists)
                        break;
                }

                return identifierExists;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
                return false;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when no model produced an entry or when the first
        /// access fails. A model with no DMS and no Windows outputs gets an entry with a null list.
        /// A model whose first DMS entry has an IdServer gets its distinct non-empty IdServer
        /// values. Any other model adds nothing.
        /// </summary>
        public static List<OutputValidator> ValidateOutputs()
        {
            List<OutputValidator> outputValidators = null;

            try
            {
                List<ZoneModel> zonesModel = GetModels();

                foreach (var model in zonesModel)
                {
                    if ((model.ListIdDocTypeDms == null || model.ListIdDocTypeDms.Count == 0) && (model.OutputsWindowsFolder == null || model.OutputsWindowsFolder.Count == 0))
                    {
                        if (outputValidators == null)
                            outputValidators = new List<OutputValidator>();

                        outputValidators.Add(new OutputValidator(model.Name, null));
                    }
                    else if (model.ListIdDocTypeDms != null && model.ListIdDocTypeDms.Count > 0 && !string.IsNullOrEmpty(model.ListIdDocTypeDms[0].IdServer))
                    {
                        if (outputValidators == null)
                            outputValidators = new List<OutputValidator>();

                        var lstExistsIdOutputDms = model.ListIdDocTypeDms.Where(idDocTypeDms => !string.IsNullOrEmpty(idDocTypeDms.IdServer)).Select(x => x.IdServer).ToList();

                        outputValidators.Add(new OutputValidator(model.Name, lstExistsIdOutputDms.Distinct().ToList()));
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de la récupération de la liste des sorties des modèles configurés.", typeof(ZoneModel), ex);
            }

            return outputValidators;
        }

        /// <summary>
        /// Exact, case-sensitive id match; null when nothing matches or when OutputsWindowsFolder
        /// or an id is null.
        /// </summary>
        public OutputWindowsFolder GetWindowsFolder(string id)
        {
            try
            {
                return OutputsWindowsFolder.Where(windowsFolder => windowsFolder.IdWindowsFolder.Equals(id)).FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// RootFolder of every Windows output of every "Other" model, in model order with
        /// duplicates kept. A model whose OutputsWindowsFolder is null makes AddRange throw, which
        /// returns null for the whole call.
        /// </summary>
        public static List<string> GetAllWindowsFolder()
        {
            var models = new List<ZoneModel>();
            var outputWindowsFolder = new List<OutputWindowsFolder>();
            var listRootFolder = new List<string>();

            try
            {
                var objects = ObjectXMLSerializer<Models>.Load(GESCOMConst.MODELESDOCUMENTS_FILE);

                var lstListZoneModel = objects.Erps.Where(erp => erp.Name == "Other").Select(erp => erp.ZoneModels);

                foreach (var listZoneModel in lstListZoneModel)
                {
                    models.AddRange(listZoneModel);
                }

                foreach (var model in models)
                {
                    outputWindowsFolder.AddRange(model.OutputsWindowsFolder);
                }

                foreach (var folder in outputWindowsFolder)
                {
                    listRootFolder.Add(folder.RootFolder);
                }

                return listRootFolder;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, typeof(ZoneModel), ex);
                return null;
            }
        }
    }
}
