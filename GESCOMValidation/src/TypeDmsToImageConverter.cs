/*
 * Picks an icon for a DMSType in WPF bindings by comparing the bound value's text with each type
 * name, so both the enum value and its name as a string match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace GESCOMValidation
{
    public class TypeDmsToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or any DMSType member not listed below, yields no image.
            if (value == null) return null;
            var valueStr = value.ToString();
            if (valueStr == PeldaRa.DMSType.TEXTE.ToString()) return new BitmapImage(new Uri("Images/association-text.png", UriKind.RelativeOrAbsolute));
            if (valueStr == PeldaRa.DMSType.INT.ToString()) return new BitmapImage(new Uri("Images/association-entier.png", UriKind.RelativeOrAbsolute));
            if (valueStr == PeldaRa.DMSType.DATE.ToString()) return new BitmapImage(new Uri("Images/association-date.png", UriKind.RelativeOrAbsolute));
            if (valueStr == PeldaRa.DMSType.DECIMAL.ToString()) return new BitmapImage(new Uri("Images/association-decimal.png", UriKind.RelativeOrAbsolute));
            if (valueStr == PeldaRa.DMSType.LIST.ToString()) return new BitmapImage(new Uri("Images/association-liste.png", UriKind.RelativeOrAbsolute));

            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Icons cannot be turned back into types, so a two-way binding fails on write-back.
            throw new NotSupportedException();
        }
    }
}
