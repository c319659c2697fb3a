/*
 * Computes the Margin of one key in a grid-shaped keyboard, so that neighbouring keys are spaced
 * apart and keys on the outer edge stay flush with the container. It is a one-way WPF
 * multi-binding converter that expects ten bound values in a fixed order. It returns
 * DependencyProperty.UnsetValue when the count or any type is wrong.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
namespace Bririvia.Data.Keyboard
{
    public class KeySpaceMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expected order: width, height, column count, row count, horizontal and vertical
            // spacing factors, column, row, column span, row span.
            if (values.Length != 10)
            {
                return DependencyProperty.UnsetValue;
            }
            if (!(values[0] is double) ||
                !(values[1] is double) ||
                !(values[2] is int) ||
                !(values[3] is int) ||
                !(values[4] is double) ||
                !(values[5] is double) ||
                !(values[6] is int) ||
                !(values[7] is int) ||
                !(values[8] is int) ||
                !(values[9] is int))
            {
                return DependencyProperty.UnsetValue;
            }

            double containerWidth = (double)values[0];
            double containerHeight = (double)values[1];
            // Counts and spans are clamped to at least 1, so the divisions below never divide by
            // zero. Positions are clamped to at least 0.
            int columns = Math.Max(1, (int)values[2]);
            int rows = Math.Max(1, (int)values[3]);
            double spaceX = (double)values[4];
            double spaceY = (double)values[5];
            int column = Math.Max(0, (int)values[6]);
            int row = Math.Max(0, (int)values[7]);
            int columnSpan = Math.Max(1, (int)values[8]);
            int rowSpan = Math.Max(1, (int)values[9]);

            // Each side gets half the gap. For example, width 300 over 3 columns with spaceX 0.2
            // gives 100 * 0.2 / 2 = 10, so two adjacent keys end up 20 apart.
            double totalColumnSpanMargin = containerWidth / columns * spaceX / 2;
            double totalRowSpanMargin = containerHeight / rows * spaceY / 2;

            Thickness realMargin = new Thickness(totalColumnSpanMargin, totalRowSpanMargin, totalColumnSpanMargin, totalRowSpanMargin);
            if (column == 0)
            {
                realMargin.Left = 0;
            }
            // A key that reaches the last column touches the right edge and gets no right margin.
            // For example, column 1 with span 2 out of 3 columns gives 3 >= 3.
            if (column + columnSpan >= columns)
            {
                realMargin.Right = 0;
            }
            if (row == 0)
            {
                realMargin.Top = 0;
            }
            if (row + rowSpan >= rows)
            {
                realMargin.Bottom = 0;
            }

            return realMargin;
        }

        /// <summary>
        /// Reverse conversion is not supported; an empty array is returned.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[0];
        }
    }
}
