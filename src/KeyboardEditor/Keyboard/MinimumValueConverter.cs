/*
 * Multi-binding converter that yields the smallest of its bound double values and quietly ignores
 * inputs that are not doubles.
 */
using System;
using System.Windows.Data;

namespace Bririvia.Keyboard
{
    //複数の浮動小数点数の中から最小の値を見つけるコンバータ
    public class MinimumValueConverter : IMultiValueConverter
    {
        public MinimumValueConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starting at double.MaxValue means no usable input yields double.MaxValue; for values
            // {3.0, "x", 1.5} the result is 1.5.
            double result = double.MaxValue;
            foreach (object valueObj in values)
            {
                try
                {
                    // Unboxing accepts only boxed doubles, so an int, string or null throws and is
                    // skipped; NaN never compares less, so it is ignored.
                    double valueDouble = (double)valueObj;
                    if (valueDouble < result)
                    {
                        result = valueDouble;
                    }
                }
                catch
                { }

            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: an empty array is returned.
            return new object[0];
        }
    }


}
