/*
 * Maps a bool to a WPF Visibility and back: true becomes Visible, while false or any non-bool
 * value becomes Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FenroRen.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
                return b ? Visibility.Visible : Visibility.Collapsed;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility v)
                return v == Visibility.Visible;
            // Only Visible reads back as true. Hidden, Collapsed and any non-Visibility value all
            // give false.
            return false;
        }
    }
}
