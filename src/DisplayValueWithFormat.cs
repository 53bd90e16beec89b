/*
 * Turns a gauge value and a format string into the text the gauge shows: values[0] is the float,
 * values[1] the format, and an empty format gives the plain number.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalbeNia.MeasureConverter
{
    public class DisplayValueWithFormat : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding that has not resolved yet hands in UnsetValue instead of the float.
            if (!(values[0] is float))
                return DependencyProperty.UnsetValue;
            return ((float)values[0]).ToString(values[1] as string, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
