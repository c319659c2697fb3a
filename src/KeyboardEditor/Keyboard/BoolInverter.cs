/*
 * Negates boolean binding values, so a binding can use the opposite of a bool source property such
 * as an enabled flag. Anything that is not a bool is handed back unchanged rather than raising an
 * error, in both directions.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Bririvia.Keyboard
{
    //コントロールの有効、無効などのVisibilityをバインディングで制御する場合の補助になるコンバータ
    [ValueConversion(typeof(bool), typeof(Visibility))]
    internal class BoolInverter : IValueConverter
    {
        public BoolInverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool?)
            {
                bool? boolVal = (bool?)value;

                if(boolVal.HasValue )
                {
                    if (boolVal.Value)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if(value is bool )
            {
                if((bool)value)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Null or any non-boolean value, such as a string, passes through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Negates a boxed bool; when the cast throws for null or another type, the empty
                // catch falls through and the value is returned as is.
                return !(bool)value;
            }
            catch
            {
            }

            return value;
        }
    }
}
