/*
 * Holds one index field to check before validation: its name, type, category, entered value and
 * its position on a page, and reports errors to WPF bindings. A binding reads the indexer with
 * "Value" through IDataErrorInfo, which parses each line of Value according to Type and stores the
 * first failure in Error. Setting Error raises a change for IsValid. Category controls the view
 * button's visibility, DecimalSeparator shapes the tooltip, and Equals and Clone let callers match
 * and copy entries by position rather than by value.
 */
using PeldaRa;
using OPI;
using System;
using System.Windows;

namespace GESCOMValidation
{
    public class IndexValidationModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo, ICloneable
    {
        private string _name;
        private string _idMetadata;
        private string _value;
        private PeldaRa.DMSCategory _category;
        private PeldaRa.DMSType _type;
        private string _dateFormat;
        private string _decimalThousandSeparator;
        private string _decimalSeparator;
        /// <summary>
        /// Starts true, as does the IsMultiple field below, so a new model reports both as set
        /// until told otherwise.
        /// </summary>
        private bool _isEnabledButtonView = true;
        /// <summary>
        /// Defaults to Visible, the first Visibility member, until the Category setter collapses
        /// it.
        /// </summary>
        private Visibility _buttonViewVisibility;
        private string _error;
        private bool _isMultiple = true;
        private bool _isControl = false;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Tooltip
        {
            get
            {
                // Falls back to the type name; DATE and DECIMAL replace it with a format hint. For
                // example, DECIMAL with DecimalSeparator "," gives the pattern "00,00", and a null
                // separator gives "0000".
                var strTooltip = Type.ToString();
                if (Type == DMSType.DATE) strTooltip = string.Format(I18n._("uctIndexesValidation.TooltipFormat"), "dd-MM-yyyy");
                if (Type == DMSType.DECIMAL) strTooltip = string.Format(I18n._("uctIndexesValidation.TooltipFormat"), "00" + DecimalSeparator + "00");
                return strTooltip;
            }           
        }
        public string IdMetadata
        {
            get
            {
                return _idMetadata;
            }
            set
            {
                _idMetadata = value;
                OnPropertyChanged("IdMetadata");
            }
        }
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
                // Also raises Tooltip, so bound tooltips are read again whenever the value is
                // edited.
                OnPropertyChanged("Tooltip");
            }
        }
        public DMSCategory Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
                // This setter only ever collapses the button (zones not read from the page: STATIC,
                // SQL, Composite). Setting Category back to SIMPLE does not show it again.
                if (_category != PeldaRa.DMSCategory.SIMPLE) ButtonViewVisibility = System.Windows.Visibility.Collapsed;
                OnPropertyChanged("Category");
            }
        }
        public DMSType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        /// <summary>
        /// DateFormat and the two separator setters raise no PropertyChanged, so bound views see
        /// new values only when they read them again. The date check below uses a fixed pattern,
        /// not DateFormat.
        /// </summary>
        public string DateFormat
        {
            get
            {
                return _dateFormat;
            }
            set
            {
                _dateFormat = value;
            }
        }
        public string DecimalThousandSeparator
        {
            get
            {
                return _decimalThousandSeparator;
            }
            set
            {
                _decimalThousandSeparator = value;
            }
        }
        public string DecimalSeparator
        {
            get
            {
                return _decimalSeparator;
            }
            set
            {
                _decimalSeparator = value;
            }
        }


        public bool IsEnabledButtonView
        {
            get
            {
                return _isEnabledButtonView;
            }
            set
            {
                // These setters skip the event when the value is unchanged, whereas Name, Value,
                // Category and Type raise it on every assignment.
                if (_isEnabledButtonView == value) return;
                _isEnabledButtonView = value;
                OnPropertyChanged("IsEnabledButtonView");
            }
        }

        public Visibility ButtonViewVisibility
        {
            get
            {
                return _buttonViewVisibility;
            }
            set
            {
                if (_buttonViewVisibility == value) return;
                _buttonViewVisibility = value;
                OnPropertyChanged("ButtonViewVisibility");
            }
        }
        public bool IsMultiple
        {
            get
            {
                return _isMultiple;
            }
            set
            {
                if (_isMultiple == value) return;
                _isMultiple = value;
                OnPropertyChanged("IsMultiple");
            }
        }
        public bool IsControl
        {
            get
            {
                return _isControl;
            }
            set
            {
                if (_isControl == value) return;
                _isControl = value;
               OnPropertyChanged("IsControl");
            }
        }

        /// <summary>
        /// Only as current as the last indexer call, since that is where Error is written.
        /// </summary>
        public bool IsValid => string.IsNullOrEmpty(Error);

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Holds the message from the last validation. Setting it raises IsValid.
        /// </summary>
        public string Error
        {
            get
            {
                return _error;
            }

            set
            {
                _error = value;
                OnPropertyChanged("IsValid");
            }
        }

        public int Page { get; set; }

        public string ZoneValueCoordinates { get; set; }

        public string KeyWordCoordinates { get; set; }

        /// <summary>
        /// Settable only within this assembly, unlike the other coordinate properties.
        /// </summary>
        public string KeyWordSearchZoneCoordinates { get; internal set; }

        public string RegexSearchZoneCoordinates { get; internal set; }

        public string this[string columnName]
        {
            get
            {
                // Only the "Value" column is checked; any other column returns the Error left by
                // the last Value check, unchanged.
                if (columnName == "Value")
                {
                    // Cleared first so a previous error does not survive a value that now passes;
                    // this raises IsValid on every check.
                    Error = string.Empty;
                    // An empty value is an error only for IsControl entries; otherwise it passes
                    // with no further checks.
                    if (string.IsNullOrEmpty(Value) && IsControl)
                    {
                        Error = I18n._("GESCOMUIL.window.ConditionWindow.ErrorMessage.CheckIndex");
                        return Error;
                    }

                    if (!string.IsNullOrEmpty(Value))
                    {
                        // Each non-empty line is checked on its own, and the first failing line
                        // decides the message. Blank lines are dropped, so with a CRLF newline
                        // "12\r\n\r\nab" checks "12" and then "ab".
                        string[] values = Value.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var v in values)
                        {
                            if (!string.IsNullOrEmpty(v))
                                if (Type == PeldaRa.DMSType.DATE)
                                {

                                    DateTime dt;
                                    // The pattern is exact: day and month need two digits, the
                                    // year four, joined by hyphens. A one-digit day, or slashes
                                    // instead of hyphens, fails.
                                    if (!DateTime.TryParseExact(v, "dd-MM-yyyy", new System.Globalization.CultureInfo("fr-fr"), System.Globalization.DateTimeStyles.None, out dt))
                                    {
                                        Error = string.Format(I18n._("GESCOMValidation.WindowValidation.Error.Date"), "dd-MM-yyyy");
                                        return Error;
                                    }
                                }

                            if (!string.IsNullOrEmpty(v) && Type == PeldaRa.DMSType.DECIMAL)
                            {
                                // formatage des séparateurs
                                string decimalSeparator;
                                string decimalThousandSeparator;

                                // The configured separators are used only when both are set; if
                                // either is null, both come from the current culture.
                                if (DecimalSeparator != null && DecimalThousandSeparator != null)
                                {
                                    decimalSeparator = DecimalSeparator;
                                    // The word "space" stands for a blank group separator, so "1
                                    // 234,50" parses with separators "," and "space".
                                    decimalThousandSeparator = (DecimalThousandSeparator == "space" ? " " : DecimalThousandSeparator);
                                }
                                else
                                {
                                    // fallback : utilisation des valeurs par défaut localisées
                                    decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                                    decimalThousandSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
                                }

                                try
                                {
                                    // Keeps the current culture's name but swaps in a fresh
                                    // NumberFormatInfo carrying only these two separators; every
                                    // other number setting takes the invariant defaults of a new
                                    // NumberFormatInfo.
                                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.ToString())
                                    {
                                        NumberFormat = new System.Globalization.NumberFormatInfo
                                        {
                                            NumberDecimalSeparator = decimalSeparator,
                                            NumberGroupSeparator = decimalThousandSeparator
                                        }

                                    };

                                    // The parsed result is discarded; only whether parsing throws
                                    // matters, and any exception, including overflow beyond the
                                    // decimal range, counts as invalid.
                                    Convert.ToDecimal(v, ci);
                                }
                                catch (Exception)
                                {
                                    Error = I18n._("GESCOMUIL.window.ConditionWindow.ErrorMessage.Decimal");
                                    return Error;
                                }
                            }

                            if (!string.IsNullOrEmpty(v) && Type == PeldaRa.DMSType.INT)
                            {
                                // vérification si c'est bien un entier
                                if (!IsInteger(v))
                                {
                                    Error = I18n._("GESCOMUIL.window.ConditionWindow.ErrorMessage.Integer");
                                    return Error;
                                }
                            }
                        }
                    }
                }

                return Error;
            }
        }

        /// <summary>
        /// True only when the whole input is made of the digits 0-9, because the first digit run
        /// must equal the string. So "-5", "1.0" and "12a" fail, while digits of any length pass
        /// even past the int range.
        /// </summary>
        private bool IsInteger(string input)
        {
            var regex = new System.Text.RegularExpressions.Regex("[0-9]+");
            var match = regex.Match(input);
            return match.Value == input;
        }
        public override bool Equals(object obj)
        {
            var other = obj as IndexValidationModel;
            if (other == null) return false;
            // Equality uses the name, the page and three coordinate strings. Value, Type, Error
            // and RegexSearchZoneCoordinates are ignored, so two entries with different values at
            // the same position compare equal.
            return this.Name == other.Name
                && this.Page == other.Page
                && this.ZoneValueCoordinates == other.ZoneValueCoordinates
                && this.KeyWordSearchZoneCoordinates == other.KeyWordSearchZoneCoordinates
               && this.KeyWordCoordinates == other.KeyWordCoordinates;
        }

        public object Clone()
        {
            // Shallow copy: fields are copied as they are, including the PropertyChanged delegate,
            // so the copy notifies the same subscribers.
            return this.MemberwiseClone();
        }
    }
}
