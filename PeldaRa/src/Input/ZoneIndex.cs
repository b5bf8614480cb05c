/*
 * An XML-serializable model of one index zone on a document page, holding its rectangles, its
 * target type and composition, number and date formatting, search settings, an optional database
 * lookup and a text replacement. The copy constructor and the overloaded Equals work as a pair: a
 * zone is copied before editing, and Equals then compares the edited zone with that copy to tell
 * whether anything changed. Equals is not read-only: it can first overwrite this instance's
 * rectangles and Sample from the other zone. CompareValues and GetCoordonnees convert between
 * separator-joined strings and the lists they stand for.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Globalization;
using System.Windows;
using PeldaRa.Configuration;
using OPI;
using static PeldaRa.GESCOMEnum;

namespace PeldaRa.Input
{
    [XmlRoot("ZoneIndex")]
    public class ZoneIndex
    {
        /// <summary>
        /// Copy constructor. The new lists hold the same ZoneCoordinate and DMSIndex objects as the
        /// source, so editing an element changes both zones. The source must have a non-null
        /// Replacement, because its strings are read directly.
        /// </summary>
        public ZoneIndex(ZoneIndex zoneIndex)
        {
            ZonesCoordinate = new List<ZoneCoordinate>(zoneIndex.ZonesCoordinate);
            TypeZone = zoneIndex.TypeZone;
            ERPCategory = zoneIndex.ERPCategory;
            ERPComposition = zoneIndex.ERPComposition;
            ERPType = zoneIndex.ERPType;
            ListDmsIndex = new List<DMSIndex>(zoneIndex.ListDmsIndex);
            Value = zoneIndex.Value;
            DecimalSymbol = zoneIndex.DecimalSymbol;
            DigitGroupingSymbol = zoneIndex.DigitGroupingSymbol;
            DateFormat = zoneIndex.DateFormat;
            Culture = zoneIndex.Culture;
            IsDateWithoutDay = zoneIndex.IsDateWithoutDay;
            IsLastDay = zoneIndex.IsLastDay;
            Day = zoneIndex.Day;
            SqlRequest = zoneIndex.SqlRequest;
            // A null database configuration stays null; otherwise it is copied field by field
            // through the DataBaseConfiguration copy constructor.
            DataBaseConfiguration = zoneIndex.DataBaseConfiguration != null ? new DataBaseConfiguration(zoneIndex.DataBaseConfiguration) : null;
            DateCreation = zoneIndex.DateCreation;
            IsControl = zoneIndex.IsControl;
            Rupture = zoneIndex.Rupture;
            Sample = zoneIndex.Sample;
            SearchMode = zoneIndex.SearchMode;
            KeyWordSearchMode = zoneIndex.KeyWordSearchMode;
            KeyWord = zoneIndex.KeyWord;
            KeyWordZone = new VisualArea(zoneIndex.KeyWordZone);
            KeyWordSearchZone = new VisualArea(zoneIndex.KeyWordSearchZone);
            Page = zoneIndex.Page;
            RegexSearchMode = zoneIndex.RegexSearchMode;
            Regex = zoneIndex.Regex;
            RegexSearchZone = new VisualArea(zoneIndex.RegexSearchZone);
            IsMultiple = zoneIndex.IsMultiple;
            Replacement = new Replacement(zoneIndex.Replacement.NewString, zoneIndex.Replacement.OldString);
        }
        /// <summary>
        /// Builds an Index zone with exactly one DMSIndex of the given dmsType, which is kept apart
        /// from erpType. Sample, SearchMode, DataBaseConfiguration and the other members not set
        /// here keep their defaults, and Page stays 0.
        /// </summary>
        public ZoneIndex(List<ZoneCoordinate> zoneCoordinates, string value, DMSType dmsType, DMSCategory erpCategory, string erpComposition, DMSType erpType)
        {
            ZonesCoordinate = new List<ZoneCoordinate>(zoneCoordinates);
            TypeZone = TypeZone.Index;
            // The auto-property is still null at this point in construction, so a new list is
            // always created here.
            if (ListDmsIndex == null)
                ListDmsIndex = new List<DMSIndex>();
            ListDmsIndex.Add(new DMSIndex(dmsType));
            ERPCategory = erpCategory;
            ERPComposition = erpComposition;
            ERPType = erpType;
            Value = value;
            // The separators come from the currency format of the configured language. A group
            // separator made only of whitespace, such as a space, is stored as the literal word
            // "space", and a non-blank separator is kept as it is.
            string culture = GescomConfiguration.Instance.Preferences.Langue;
            DecimalSymbol = new CultureInfo(culture, false).NumberFormat.CurrencyDecimalSeparator;
            DigitGroupingSymbol = string.IsNullOrWhiteSpace(new CultureInfo(culture, false).NumberFormat.CurrencyGroupSeparator) ? "space" : new CultureInfo(culture, false).NumberFormat.CurrencyGroupSeparator;
            DateFormat = new CultureInfo(culture).DateTimeFormat.ShortDatePattern;
            // An empty replacement has NewString empty and OldString null.
            Replacement = new Replacement();
        }
        /// <summary>
        /// Parameterless constructor, needed by XmlSerializer. It sets every member that the
        /// comparison in Equals dereferences to a non-null value, except the three VisualArea
        /// zones, which start as null.
        /// </summary>
        public ZoneIndex()
        {
            ZonesCoordinate = new List<ZoneCoordinate>();
            TypeZone = TypeZone.Index;
            ERPCategory = DMSCategory.SIMPLE;
            ERPComposition = string.Empty;
            ERPType = DMSType.None;
            Value = string.Empty;
            Sample = string.Empty;
            ListDmsIndex = new List<DMSIndex>();
            Rupture = false;
            string culture = GescomConfiguration.Instance.Preferences.Langue;
            DecimalSymbol = new CultureInfo(culture, false).NumberFormat.CurrencyDecimalSeparator;
            DigitGroupingSymbol = string.IsNullOrWhiteSpace(new CultureInfo(culture, false).NumberFormat.CurrencyGroupSeparator) ? "space" : new CultureInfo(culture, false).NumberFormat.CurrencyGroupSeparator;
            DateFormat = new CultureInfo(culture, false).DateTimeFormat.ShortDatePattern;
            DataBaseConfiguration = new DataBaseConfiguration();
            IsControl = false;
            SearchMode = SearchChoice.PageX.ToString();
            KeyWordSearchMode = SearchChoice.PageX.ToString();
            KeyWord = string.Empty;
            // Setting the zones through their setters also resets the derived coordinate strings
            // to empty.
            KeyWordZone = null;
            KeyWordSearchZone = null;
            Page = 1;
            RegexSearchMode = SearchChoice.PageX.ToString();
            Regex = string.Empty;
            RegexSearchZone = null;
            IsMultiple = false;
            Replacement = new Replacement();
        }
        /// <summary>
        /// With IsMultiple false only the first rectangle takes part in comparisons; with
        /// IsMultiple true the list can hold several.
        /// </summary>
        public List<ZoneCoordinate> ZonesCoordinate { get; set; }
        public string DateCreation { get; set; }
        public TypeZone TypeZone { get; set; }
        public string Value { get; set; }
        public DMSCategory ERPCategory { get; set; }
        public string ERPComposition { get; set; }
        public DMSType ERPType { get; set; }
        public string Sample { get; set; }
        [XmlArray("ListDmsIndex")]
        public List<DMSIndex> ListDmsIndex { get; set; }
        public bool Rupture { get; set; }
        /// <summary>
        /// Compared with CompareValues, so order and the choice of separator or newline do not
        /// matter.
        /// </summary>
        public string MultipleValues { get; set; }
        public string DecimalSymbol { get; set; }
        /// <summary>
        /// Holds either a real separator or the word "space" set by the constructors.
        /// </summary>
        public string DigitGroupingSymbol { get; set; }
        public string DateFormat { get; set; }
        public string Culture { get; set; }
        public bool IsDateWithoutDay { get; set; }
        public bool IsLastDay { get; set; }
        public int Day { get; set; }
        public string SqlRequest { get; set; }
        /// <summary>
        /// Holds a SearchChoice name as text; the value KeyProximity turns on the keyword
        /// comparison in Equals.
        /// </summary>
        public string SearchMode { get; set; }
        public string KeyWordSearchMode { get; set; }
        public string KeyWord { get; set; }
        private VisualArea _keyWordZone;
        /// <summary>
        /// The setter keeps KeyWordCoordinates in step with the zone: a zone at X 10, Y 20, Width
        /// 100, Height 30 gives "10|20|100|30", and null gives an empty string.
        /// </summary>
        public VisualArea KeyWordZone
        {
            get
            {
                return _keyWordZone;
            }
            set
            {
                _keyWordZone = value;
                if (_keyWordZone != null)
                    KeyWordCoordinates = KeyWordZone.X + "|" + KeyWordZone.Y + "|" + KeyWordZone.Width + "|" + KeyWordZone.Height;
                else
                    KeyWordCoordinates = string.Empty;
            }
        }

        /// <summary>
        /// Not serialized. It is rebuilt whenever KeyWordZone is assigned, including by the
        /// deserializer. Assigning this string directly does not move the zone.
        /// </summary>
        [XmlIgnore]
        public string KeyWordCoordinates { get; set; }

        private VisualArea _keyWordSearchZone;
        /// <summary>
        /// Same derivation as KeyWordZone, feeding KeyWordSearchZoneCoordinates.
        /// </summary>
        public VisualArea KeyWordSearchZone
        {
            get
            {
                return _keyWordSearchZone;
            }
            set
            {
                _keyWordSearchZone = value;
                if (_keyWordSearchZone != null)
                    KeyWordSearchZoneCoordinates = _keyWordSearchZone.X + "|" + _keyWordSearchZone.Y + "|" + _keyWordSearchZone.Width + "|" + _keyWordSearchZone.Height;
                else
                    KeyWordSearchZoneCoordinates = string.Empty;
            }
        }

        [XmlIgnore]
        public string KeyWordSearchZoneCoordinates { get; set; }

        public int Page { get; set; }
        public bool IsControl { get; set; }
        public DataBaseConfiguration DataBaseConfiguration { get; set; }

        public string RegexSearchMode { get; set; }
        public string Regex { get; set; }

        private VisualArea _regexSearchZone;
        /// <summary>
        /// Same derivation again, feeding RegexSearchZoneCoordinates.
        /// </summary>
        public VisualArea RegexSearchZone
        {
            get
            {
                return _regexSearchZone;
            }
            set
            {
                _regexSearchZone = value;
                if (_regexSearchZone != null)
                    RegexSearchZoneCoordinates = _regexSearchZone.X + "|" + _regexSearchZone.Y + "|" + _regexSearchZone.Width + "|" + _regexSearchZone.Height;
                else
                    RegexSearchZoneCoordinates = string.Empty;
            }
        }

        [XmlIgnore]
        public string RegexSearchZoneCoordinates { get; set; }

        public Replacement Replacement { get; set; }
        public bool IsMultiple { get; set; }
        /// <summary>
        /// Compare deux ZoneIndex avant et après modification.
        /// </summary>
        /// <param name="zoneIndex">ZoneIndex à comparer</param>
        /// <returns>Vrai si les zones sont strictement les mêmes, Faux sinon</returns>
        public bool Equals(ZoneIndex zoneIndex, out bool isRegexConfigurationchanged)
        {
            try
            {
                bool isKeyProximityConfigurationChanged = false;
                // The keyword settings and Page count only when both zones use KeyProximity; a
                // change of mode itself is caught later by the SearchMode comparison.
                if (SearchMode == zoneIndex.SearchMode && zoneIndex.SearchMode == SearchChoice.KeyProximity.ToString())
                {
                    isKeyProximityConfigurationChanged =
                          !(KeyWord.Equals(zoneIndex.KeyWord) &&
                            KeyWordZone.Equals(zoneIndex.KeyWordZone) &&
                            KeyWordSearchMode.Equals(zoneIndex.KeyWordSearchMode) &&
                            KeyWordSearchZone.Equals(zoneIndex.KeyWordSearchZone)) ||
                           !(zoneIndex.Page == Page);
                }
                // Regex-setting change flag, set before any other comparison so it holds a value
                // even when the caller only checks it. A search zone added or removed on either
                // side counts as a change.
                isRegexConfigurationchanged = (!Regex.Equals(zoneIndex.Regex) || !RegexSearchMode.Equals(zoneIndex.RegexSearchMode) || (!zoneIndex.IsMultiple.Equals(IsMultiple)) || (RegexSearchZone != null ? !RegexSearchZone.Equals(zoneIndex.RegexSearchZone) : zoneIndex.RegexSearchZone != null));

                // This must run before IsZoneCoordinatesChanged and IsValueChanged. When both
                // zones are multiple with different rectangle counts, this instance takes over the
                // other's rectangles and Sample, so those two checks then see them as equal.
                RestoreZoneIndexCoordinate(zoneIndex);
                // Culture is checked only when the other zone has one, so a zone with an empty
                // Culture matches any culture. The string members use object.Equals, which treats
                // two nulls as equal.
                return !IsZoneCoordinatesChanged(zoneIndex) &&
                        object.Equals(zoneIndex.DigitGroupingSymbol, DigitGroupingSymbol) &&
                        object.Equals(zoneIndex.DecimalSymbol, DecimalSymbol) &&
                        object.Equals(zoneIndex.DateFormat, DateFormat) &&
                        (!string.IsNullOrEmpty(zoneIndex.Culture) ? object.Equals(zoneIndex.Culture, Culture) : true) &&
                        zoneIndex.IsLastDay.Equals(IsLastDay) &&
                        zoneIndex.TypeZone.Equals(TypeZone) &&
                        object.Equals(zoneIndex.Value, Value) &&
                        zoneIndex.ERPCategory.Equals(ERPCategory) &&
                        object.Equals(zoneIndex.ERPComposition, ERPComposition) &&
                        zoneIndex.ERPType.Equals(ERPType) &&
                        !IsValueChanged(zoneIndex) &&
                        zoneIndex.Rupture.Equals(Rupture) &&
                        CompareValues(zoneIndex.MultipleValues, MultipleValues) &&
                        object.Equals(SqlRequest, zoneIndex.SqlRequest) &&
                        DataBaseConfiguration.Equals(zoneIndex.DataBaseConfiguration) &&
                        zoneIndex.SearchMode.Equals(SearchMode) &&
                        zoneIndex.IsControl.Equals(IsControl) &&
                        !isKeyProximityConfigurationChanged &&
                        !isRegexConfigurationchanged &&
                        object.Equals(Replacement.OldString, zoneIndex.Replacement.OldString) &&
                        object.Equals(Replacement.NewString, zoneIndex.Replacement.NewString);
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, GetType(), ex);
                isRegexConfigurationchanged = false;
                return false;
            }
        }

        /// <summary>
        /// Copies rectangles and Sample from zoneIndex only when both zones are multiple and their
        /// counts differ; for example, 2 rectangles here against 3 there leaves this zone with
        /// those 3 and the other's Sample.
        /// </summary>
        private void RestoreZoneIndexCoordinate(ZoneIndex zoneIndex)
        {
            if (zoneIndex.IsMultiple.Equals(IsMultiple) && zoneIndex.IsMultiple && ZonesCoordinate.Count != zoneIndex.ZonesCoordinate.Count)
            {
                ZonesCoordinate.Clear();
                ZonesCoordinate.AddRange(zoneIndex.ZonesCoordinate);
                Sample = zoneIndex.Sample;
            }
        }
        /// <summary>
        /// A single zone needs an exact Sample match. A multiple zone compares Sample as a set of
        /// values through CompareValues, with the other zone's Sample as the old list.
        /// </summary>
        private bool IsValueChanged(ZoneIndex zoneIndex)
        {
            if (!IsMultiple)
            {
                return !object.Equals(zoneIndex.Sample, Sample);
            }
            else
            {
                return !CompareValues(zoneIndex.Sample, Sample);
            }
        }

        /// <summary>
        /// In single mode only the first rectangles are compared; an empty list here reports no
        /// change, and otherwise zoneIndex must hold at least one rectangle.
        /// </summary>
        private bool IsZoneCoordinatesChanged(ZoneIndex zoneIndex)
        {
            bool isCoordinateChanged = false;
            if (!IsMultiple)
            {
                if (ZonesCoordinate.Any())
                    isCoordinateChanged = !(ZonesCoordinate[0].X == zoneIndex.ZonesCoordinate[0].X && ZonesCoordinate[0].Y == zoneIndex.ZonesCoordinate[0].Y
                                                                  && ZonesCoordinate[0].Width == zoneIndex.ZonesCoordinate[0].Width
                                                                  && ZonesCoordinate[0].Height == zoneIndex.ZonesCoordinate[0].Height);
            }
            else
            {
                // In multiple mode equal counts give false at once. With different counts the
                // result stays true only while the first rectangles differ: 2 against 3 rectangles
                // with identical first rectangles gives false.
                isCoordinateChanged = !(ZonesCoordinate.Count == zoneIndex.ZonesCoordinate.Count);
                if (isCoordinateChanged)
                {
                    foreach (var item in zoneIndex.ZonesCoordinate)
                    {
                        isCoordinateChanged &= !(ZonesCoordinate[0].X == zoneIndex.ZonesCoordinate[0].X && ZonesCoordinate[0].Y == zoneIndex.ZonesCoordinate[0].Y
                                                                      && ZonesCoordinate[0].Width == zoneIndex.ZonesCoordinate[0].Width
                                                                      && ZonesCoordinate[0].Height == zoneIndex.ZonesCoordinate[0].Height);
                    }
                }
            }
            return isCoordinateChanged;
        }

        /// <summary>
        /// Compares two multi-value strings as unordered lists, dropping empty entries. Two null or
        /// empty strings are equal. Any exception is logged and returns false.
        /// </summary>
        public bool CompareValues(string oldValues, string newValues)
        {
            try
            {
                List<string> lstOldValues = new List<string>();
                List<string> lstNewValues = new List<string>();
                if (!string.IsNullOrEmpty(oldValues))
                    lstOldValues = oldValues.Split(new string[] { GESCOMConst.IdentiferMultiValuesSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!string.IsNullOrEmpty(newValues))
                {
                    // The new values are split on the multi-value separator only when they contain
                    // no line break; otherwise they are split on newlines, so a single value
                    // without either separator becomes a one-item list.
                    if (!newValues.Contains(Environment.NewLine) && newValues.Contains(GESCOMConst.IdentiferMultiValuesSeparator))
                        lstNewValues = newValues.Split(new string[] { GESCOMConst.IdentiferMultiValuesSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    else
                        lstNewValues = newValues.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }

                // Equal counts plus membership decide the result, so duplicates are not matched
                // one to one: old [A, B] and new [A, A] compare as equal.
                if (lstOldValues.Count() != lstNewValues.Count())
                    return false;
                foreach (var item in lstNewValues)
                {
                    if (!lstOldValues.Contains(item))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogFileManager.Error(string.Empty, GetType(), ex);
                return false;
            }
        }

        /// <summary>
        /// Joins each rectangle as X, Y, Width and Height with sep, and the rectangles with the
        /// multi-value separator; with sep ";", rectangles (1,2,3,4) and (5,6,7,8) give "1;2;3;4"
        /// and "5;6;7;8" joined by that separator. An empty list gives an empty string.
        /// </summary>
        public string GetCoordonnees(string sep)
        {
            string res = string.Empty;
            foreach (var item in ZonesCoordinate)
            {
                res += item.X.ToString() + sep + item.Y.ToString() + sep + item.Width.ToString() + sep + item.Height.ToString() + GESCOMConst.IdentiferMultiValuesSeparator;
            }
            if (!string.IsNullOrEmpty(res))
                res = res.Remove(res.LastIndexOf(GESCOMConst.IdentiferMultiValuesSeparator));
            return res;
        }
    }

    /// <summary>
    /// A target index, serialized as one XML element with its identifiers as attributes and Name as
    /// the element's text.
    /// </summary>
    [XmlRoot("DMSIndex")]
    public class DMSIndex
    {
        public DMSIndex()
        {
            DMSType = DMSType.None;
            Mandatory = false;
            ID = string.Empty;
            Name = string.Empty;
            IdServer = string.Empty;
            IdDocTypeDMS = string.Empty;
        }
        /// <summary>
        /// Unlike the other constructors, this one leaves IdServer and IdDocTypeDMS null, so those
        /// attributes are left out when serialized; value becomes Name.
        /// </summary>
        public DMSIndex(DMSType dmsType, bool mandatory, string id, string value)
        {
            DMSType = dmsType;
            Mandatory = mandatory;
            ID = id;
            Name = value;
        }
        public DMSIndex(DMSType dmsType, bool mandatory, string id, string value, string idServer, string idDocTypeDMS)
        {
            DMSType = dmsType;
            Mandatory = mandatory;
            ID = id;
            Name = value;
            IdServer = idServer;
            IdDocTypeDMS = idDocTypeDMS;
        }

        public DMSIndex(DMSIndex dmsIndex)
        {
            DMSType = dmsIndex.DMSType;
            Mandatory = dmsIndex.Mandatory;
            ID = dmsIndex.ID;
            Name = dmsIndex.Name;
            IdServer = dmsIndex.IdServer;
            IdDocTypeDMS = dmsIndex.IdDocTypeDMS;
        }
        public DMSIndex(DMSType dmsType)
        {
            DMSType = dmsType;
            Mandatory = false;
            ID = string.Empty;
            Name = string.Empty;
            IdServer = string.Empty;
            IdDocTypeDMS = string.Empty;
        }
        [XmlAttribute("DMSType")]
        public DMSType DMSType { get; set; }

        [XmlAttribute("mandatory")]
        public bool Mandatory { get; set; }

        [XmlAttribute("id")]
        public string ID { get; set; }

        /// <summary>
        /// Written as the element's inner text, not as an attribute.
        /// </summary>
        [XmlText]
        public string Name { get; set; }

        [XmlAttribute("idServer")]
        public string IdServer { get; set; }

        [XmlAttribute("idDocTypeDMS")]
        public string IdDocTypeDMS { get; set; }
    }

    /// <summary>
    /// A string replacement whose two strings are written as XML attributes; XmlSerializer leaves
    /// out a null OldString.
    /// </summary>
    [XmlRoot("Replacement")]
    public class Replacement
    {
        public Replacement()
        {
            NewString = string.Empty;
            OldString = null;
        }

        public Replacement(string newString, string oldString)
        {
            // A null new string is stored as empty, while a null old string is kept as null.
            NewString = newString == null ? string.Empty : newString;
            OldString = oldString;
        }
        [XmlAttribute]
        public string OldString { get; set; }
        [XmlAttribute]
        public string NewString { get; set; }
    }

    /// <summary>
    /// One rectangle in integer units, written as four XML attributes; the parameterless
    /// constructor gives an all-zero rectangle.
    /// </summary>
    [XmlRoot("ZoneCoordinate")]
    public class ZoneCoordinate
    {
        public ZoneCoordinate()
        {
            Width = Height = Y = X = 0;
        }
        public ZoneCoordinate(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
        [XmlAttribute]
        public int X { get; set; }
        [XmlAttribute]
        public int Y { get; set; }
        [XmlAttribute]
        public int Width { get; set; }
        [XmlAttribute]
        public int Height { get; set; }
    }

    /// <summary>
    /// Connection settings for a database; the parameterless constructor sets the strings to empty
    /// and leaves DataBaseType at its enum default.
    /// </summary>
    public class DataBaseConfiguration
    {
        public DataBaseConfiguration(DataBaseConfiguration config)
        {
            DataBaseType = config.DataBaseType;
            Server = config.Server;
            DataBase = config.DataBase;
            UserName = config.UserName;
            PassWord = config.PassWord;
        }
        public DataBaseConfiguration()
        {
            Server = string.Empty;
            DataBase = string.Empty;
            UserName = string.Empty;
            PassWord = string.Empty;
        }

        /// <summary>
        /// Comparer cet objet ave  un autre passé en paramétre. 
        /// Cette méthode compare les attribut entres eux et renvoi un booléen.
        /// </summary>
        /// <param name="dataBDConfig">Configuration de la base de donnée</param>
        /// <returns>Booléen</returns>
        public bool Equals(DataBaseConfiguration dataBDConfig)
        {
            // Uses string.Equals on each field, which is ordinal and case-sensitive. It throws
            // when a string here or the argument is null, and ZoneIndex.Equals catches that.
            return Server.Equals(dataBDConfig.Server) && DataBase.Equals(dataBDConfig.DataBase) && DataBaseType.Equals(dataBDConfig.DataBaseType) && UserName.Equals(dataBDConfig.UserName) && PassWord.Equals(dataBDConfig.PassWord);
        }

        public DataBaseType DataBaseType { get; set; }

        public string Server { get; set; }

        public string DataBase { get; set; }

        public string UserName { get; set; }

        public string PassWord { get; set; }
    }
}
