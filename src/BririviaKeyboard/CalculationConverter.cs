/*
 * Two WPF binding converters: BoolInverter flips a boolean, and CalculationConverter combines
 * several bound numbers into one, using the operator passed as the converter parameter. Input of
 * an unexpected type is passed through or skipped, not reported as an error.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Bririvia.Keyboard
{
    [ValueConversion(typeof(bool), typeof(System.Windows.Visibility))]
    class BoolInverter : IValueConverter
    {
        #region IValueConverter メンバ
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var result = value;
            // A boxed bool also passes this test. A null value or any non-bool value is returned
            // unchanged, because result starts as value.
            if (value is Nullable<bool>) {
                var local = (Nullable<bool>)value;
                if (local.HasValue) {
                    if (local.Value) {
                        result = false;
                    } else {
                        result = true;
                    }
                }
            } else if(value is bool) {
                var local = (bool)value;
                if (local) {
                    result = false;
                } else {
                    result = true;
                }
            }
            return result;
        }

        //Mode==OneWay の binding では不要
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                // A non-bool value makes this cast throw, and the value is then returned as it is.
                bool val = (bool)value;
                return !val;
            } catch { }
            return value;
        }
        #endregion
    }

    /// <summary>
    /// 最初の数値に、残りの数値をパラメータ（+ - * /）の演算で順に適用する価値変換器。
    /// </summary>
    public class CalculationConverter : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // This stays 0 when no element of values unboxes as a double.
            double param = 0;
            if (parameter == null)
            {
                return 0;
            }

            int i = 0;
            // Finds the first element that unboxes as a double. Elements of other types, boxed int
            // included, throw on the cast and are skipped.
            for (; i < values.Length; i++)
            {
                try
                {
                    double param_temp = (double)values[i];
                    param = param_temp;
                    // The index is advanced here because break skips the loop's own increment.
                    // This makes the operator loops start at the element after the first value.
                    i++;
                }
                catch
                {
                    continue;
                }
                break;
            }

            // Example with values {"a", 10.0, 4.0, 3.0} and "-": the first loop takes 10.0 and
            // leaves i at 2, then 10 - 4 - 3 gives 3. An operator not listed here returns the
            // first double alone.
            if (parameter.Equals("+"))
            {

                for (; i < values.Length; i++)
                {
                    try
                    {
                        double temp = (double)values[i];
                        param += temp;
                    }
                    catch { }
                }
            }
            else if (parameter.Equals("-"))
            {

                for (; i < values.Length; i++)
                {
                    try
                    {
                        double temp = (double)values[i];
                        param -= temp;
                    }
                    catch { }
                }
            }
            else if (parameter.Equals("*"))
            {

                for (; i < values.Length; i++)
                {
                    try
                    {
                        double temp = (double)values[i];
                        param *= temp;
                    }
                    catch { }
                }
            }
            else if (parameter.Equals("/"))
            {

                for (; i < values.Length; i++)
                {
                    try
                    {
                        double temp = (double)values[i];
                        // Under double arithmetic, dividing by 0.0 gives infinity or NaN, not an
                        // exception.
                        param /= temp;
                    }
                    catch { }
                }
            }

            return param;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { };
        }
        #endregion
    }
}
