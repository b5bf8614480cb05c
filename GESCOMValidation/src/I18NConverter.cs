/*
 * Binding converter that ignores the bound value and returns I18n._ applied to the
 * ConverterParameter text, or an empty string when no parameter is given; converting back throws
 * NotSupportedException.
 */
using OPI;
using System;
using System.Windows.Data;

namespace GESCOMValidation
{
    public class I18NConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var str = parameter?.ToString();
            if (string.IsNullOrEmpty(str)) return string.Empty;
            return I18n._(str);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
