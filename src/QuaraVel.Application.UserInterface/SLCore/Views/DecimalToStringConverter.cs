/*
 * Formats doubles with two decimals for one-way display.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SLCore.Views
{
    /// <summary>
    /// Shows a computed length with two decimals (6.6 as "6.60").
    /// </summary>
    public class DecimalToStringConverter : IValueConverter
    {
        /// <summary>
        /// Uses the binding's culture, so a decimal-comma culture shows 6.6 as "6,60"; a value that
        /// is not a double, null included, is returned as given.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is double d ? d.ToString("0.00", culture) : value;

        /// <summary>
        /// Values can't be written back: any conversion back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
