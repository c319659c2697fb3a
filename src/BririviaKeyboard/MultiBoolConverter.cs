/*
 * Combines bound boolean values with AND or OR, chosen by the converter parameter. It also maps a
 * possibly-null boolean to one of three configurable Visibility values. Neither conversion can be
 * reversed.
 */
using System;
using System.Windows.Data;

namespace Bririvia.Keyboard
{
#pragma warning disable 660,661

    // Boolean を扱う、汎用的な MultiConverter
    internal class MultiBoolConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object ret = null;

            int parm = 0;
            // The parameter is cast to string, so a non-string parameter throws. Null, or text
            // other than exactly "AND" or "OR" under a culture-sensitive, case-sensitive compare,
            // leaves parm at 0. In that case neither combine step below runs and the result is
            // just the first bool.
            if (string.Compare((string)parameter, "AND", StringComparison.CurrentCulture) == 0)
            {
                parm = 1;
            }
            else if (string.Compare((string)parameter, "OR", StringComparison.CurrentCulture) == 0)
            {
                parm = 2;
            }


            bool isBoolVal = false;
            bool bRet = false;

            for (int i = 0; i < values.Length; i++)
            {
                // 一番最初に、値のセットされている bool 型の値を bRet の初期値とする
                if (!isBoolVal)
                {
                    // Values before the first bool, such as UnsetValue while a binding is still
                    // resolving, are skipped and do not count.
                    if (values[i] is bool)
                    {
                        isBoolVal = true;
                        bRet = (bool)values[i];
                    }
                    else if (values[i] is bool?)
                    {
                        isBoolVal = true;
                        // null 以外であれば
                        bool? check = (bool?)values[i];
                        if (check != null)
                        {
                            bRet = (bool)check;
                        }
                    }
                }
                else
                {
                    // 前回までの内容との AND, OR を判定する
                    bool calcVal = false;
                    // After the first bool, any non-bool value counts as false. Under AND this
                    // forces false; under OR it has no effect. For example, AND over {UnsetValue,
                    // true, "x"} seeds true, then "x" gives true && false = false.
                    if (values[i] is bool)
                    {
                        calcVal = (bool)values[i];
                    }
                    else if (values[i] is bool?)
                    {
                        // null 以外であれば
                        bool? check = (bool?)values[i];
                        if (check != null)
                        {
                            calcVal = (bool)check;
                        }
                    }

                    if (parm == 1)
                    {
                        bRet = bRet && calcVal;
                    }
                    if (parm == 2)
                    {
                        bRet = bRet || calcVal;
                    }
                }
            }

            // If no bool was found at all, null is returned rather than false.
            if (isBoolVal)
            {
                ret = bRet;
            }
            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { };
        }

        #endregion
    }
#pragma warning restore

    // 値が null の場合、または value が Nullable<bool> で、値が null なら visibilityOnNull を返す
    [ValueConversion(typeof(bool?), typeof(System.Windows.Visibility))]
    public class NullableBoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The three properties are never set in code, so any left unset in XAML keep the enum
        /// default, Visibility.Visible.
        /// </summary>
        public System.Windows.Visibility VisibilityOnTrue { get; set; }
        public System.Windows.Visibility VisibilityOnFalse { get; set; }
        public System.Windows.Visibility VisibilityOnNull { get; set; }

        #region IValueConverter Members

        /// <summary>
        /// Null maps to VisibilityOnNull, true to VisibilityOnTrue and false to VisibilityOnFalse.
        /// Any value of another type, such as the string "True", also returns VisibilityOnNull.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return this.VisibilityOnNull;
            }
            else if (value is bool?)
            {
                bool? b = (bool?)value;
                if (b == null)
                {
                    return this.VisibilityOnNull;
                }
                else if (b == true)
                {
                    return this.VisibilityOnTrue;
                }
                else
                {
                    return this.VisibilityOnFalse;
                }
            }
            else if (value is bool)
            {
                bool b = (bool)value;
                if (b == true)
                {
                    return this.VisibilityOnTrue;
                }
                else
                {
                    return this.VisibilityOnFalse;
                }
            }
            return this.VisibilityOnNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
