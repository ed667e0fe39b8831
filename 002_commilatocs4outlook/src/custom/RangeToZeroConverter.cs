using System;
using System.Globalization;
using System.Windows.Data;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// The size settings store -1 for "off"; the number box (minimum 0) shows that as 0.
    /// </summary>
    public class RangeToZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int number && number < 0 ? 0 : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
