/*
 * Returns the smallest double among the bound values and ignores any value that cannot be unboxed
 * as a double.
 */
using System;
using System.Windows.Data;

namespace Bririvia.Keyboard
{
    public class MinimumValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starting at MaxValue means an empty array, or one with no doubles, returns
            // double.MaxValue. NaN is never less than min, so it is skipped too.
            double min = double.MaxValue;
            foreach (object val in values)
            {
                try
                {
                    // Unboxing needs an exact boxed double. A boxed int throws
                    // InvalidCastException and null throws NullReferenceException, and the empty
                    // catch swallows both. For example, {3.0, 5, 1.5} gives 1.5.
                    double d = (double)val;

                    if (d < min)
                    {
                        min = d;
                    }
                }
                catch
                {
                }
            }

            return min;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { };
        }

        #endregion
    }
}
