/*
 * Builds a multi-binding that picks singular or plural text from an integer count. The three bound
 * values are the count, the singular text and the plural text. The nested converter chooses one of
 * the texts, turns it into a string and passes it through an optional second converter with its
 * own parameter. Texts that are not bindings are wrapped as bindings whose source is the value
 * itself.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace IXDEFEN.RocketUI.MarkupExtensions
{
    public class PluralizableExtension : MarkupExtension
    {
        public BindingBase Value { get; set; }

        public object SingularText { get; set; }

        public object PluralText { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Binding order matters: the converter reads index 0 as the count, index 1 as the
            // singular text and index 2 as the plural text.
            var result = new MultiBinding
            {
                Converter = new PluralizeConverter(Converter, ConverterParameter),
                Bindings =
                {
                    Value,
                    SingularText as BindingBase ?? new Binding { Source = SingularText },
                    PluralText as BindingBase ?? new Binding { Source = PluralText }
                }
            };

            return result.ProvideValue(serviceProvider);
        }

        private class PluralizeConverter : IMultiValueConverter
        {
            private readonly IValueConverter _postConverter;
            private readonly object _postConverterParameter;

            public PluralizeConverter(IValueConverter converter, object converterParameter)
            {
                _postConverter = converter;
                _postConverterParameter = converterParameter;
            }

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Any count that is not a boxed int, including null or a long, yields UnsetValue,
                // so the binding falls back as if no value was produced.
                if (values[0] is int)
                {
                    var value = (int)values[0];
                    // Only exactly 1 picks the singular text; 0 and -1 both take values[2].
                    object result = value == 1 ? values[1]?.ToString() : values[2]?.ToString();
                    if (_postConverter != null)
                    {
                        result = _postConverter.Convert(result, typeof(string), _postConverterParameter, culture);
                    }
                    return result;
                }
                return DependencyProperty.UnsetValue;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
