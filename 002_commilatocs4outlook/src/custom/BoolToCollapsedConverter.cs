/*
 * Maps a bool to Visibility for WPF bindings and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Shows a setting row for true, collapses it for false.
    /// </summary>
    public class BoolToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, null included, collapses the row.
            return value is bool visible && visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible gives true; Hidden and Collapsed both give false.
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
