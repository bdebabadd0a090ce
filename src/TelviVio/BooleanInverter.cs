/*
 * Turns a bound boolean into its opposite; the incoming value must be a bool, and converting back
 * throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelviVio
{
    public class BooleanInverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Invert Boolean Value
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
