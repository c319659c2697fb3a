/*
 * Maps a bool or nullable bool binding value to one of three Visibility settings held on the
 * converter instance, one each for true, false and null. Convert only chooses among those
 * properties, and converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Bririvia.Keyboard
{
    //nullable Boolean型とBoolean型とVisibility型の間の変換
    [ValueConversion(typeof(bool?), typeof(Visibility))]
    public class NullableBoolToVisibilityConverter : IValueConverter
    {
        public NullableBoolToVisibilityConverter()
        {
        }

        /// <summary>
        /// All three properties default to Visibility.Visible, the enum's zero value, so each one
        /// that should hide or collapse must be set explicitly.
        /// </summary>
        public Visibility VisibilityOnTrue { set; get; }
        public Visibility VisibilityOnFalse { set; get; }
        public Visibility VisibilityOnNull { set; get; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Value is null
            if (value == null)
            {
                // A null reference is handled first, so the bool? branch below only sees boxed
                // values.
                return VisibilityOnNull;
            }

            //Value is Nullable Boolean
            if (value is bool?)
            {
                bool? nullableBoolVal = (bool?)value;
                if (nullableBoolVal.HasValue == false)
                {
                    return VisibilityOnNull;
                }
                
                if (nullableBoolVal.Value)
                {
                    return VisibilityOnTrue;
                }
                else
                {
                    return VisibilityOnFalse;
                }
            }

            //Value is Boolean
            if (value is bool)
            {
                if ((bool)value)
                {
                    return this.VisibilityOnTrue;
                }
                else
                {
                    return this.VisibilityOnFalse;
                }
            }

            // Any other type, for example a string or an int, is treated the same as null.
            return this.VisibilityOnNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue makes WPF leave the binding source unchanged.
            return DependencyProperty.UnsetValue;
        }
    }
}
