/*
 * A one-way WPF converter that picks the Severe color once a fill ratio reaches 0.9, and the
 * Normal color below that.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MainApp.Converters
{
    class FullRatioColorConverter : IValueConverter
    {
        public Color Normal { get; set; }
        public Color Severe { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double, or the cast throws InvalidCastException. For
            // example, 0.9 gives Severe and 0.89 gives Normal.
            return ((double)value >= 0.9) ? this.Severe : this.Normal;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
