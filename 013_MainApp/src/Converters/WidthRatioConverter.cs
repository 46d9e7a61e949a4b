/*
 * A one-way multi-value converter that multiplies a total length by a ratio, typically to size a
 * bar.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MainApp.Converters
{
    class WidthRatioConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The values array needs at least two entries. When either entry is not a double, such
            // as an unset binding value, the first value is passed through unchanged.
            if(values[0] is double && values[1] is double)
            {
                double total = (double)values[0];
                double ratio = (double)values[1];

                // Zero on either side yields 0. Otherwise the product is returned; for example, a
                // total of 200 with a ratio of 0.25 gives 50.
                if(ratio == 0 || total == 0)
                {
                    return 0d;
                }
                else
                {
                    return total * ratio;
                }
            }

            return values[0];
        }
        
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
