/*
 * Builds a correction grid from a calibration result and shifts each gaze point by the offset
 * bilinearly interpolated from the four surrounding grid points. SetCalibrationResult sorts the
 * points into rows and columns and stores target minus mean estimate for each. AdjustGazePoint
 * finds the cell on each axis with FindCell and blends the offsets. One lock covers both, so no
 * point is corrected against a half-built grid.
 */
using System;
using System.Linq;
using System.Windows;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// キャリブレーション結果の格子（各ポイントの目標座標 cp と推定座標の平均 mecp）から、
    /// 視線位置のずれを格子上で双一次補間して補正します。結果がないときは補正しません。
    /// </summary>
    public class GazePointAdjuster
    {
        static GazePointAdjuster s_instance;

        readonly object m_lock = new object();

        // 格子の列の X 座標、行の Y 座標（昇順）と、各格子点のずれ [row, column]
        double[] m_columns;
        double[] m_rows;
        Vector[,] m_offsets;

        public static GazePointAdjuster Instance
        {
            get { return s_instance ?? (s_instance = new GazePointAdjuster()); }
        }

        /// <summary>
        /// キャリブレーション結果を設定します。ポイント数が列×行と合わないときは補正をやめます。
        /// </summary>
        public void SetCalibrationResult(CalibrationResultData data, int columnCount, int rowCount, Size screenSize)
        {
            lock (m_lock)
            {
                // Cleared first so a rejected result turns correction off rather than keeping the
                // previous grid.
                m_offsets = null;
                var points = data.CalibrationPoints;
                // For example, a 9-point calibration needs columnCount 3 and rowCount 3; any other
                // product disables correction.
                if (points.Count != columnCount * rowCount)
                {
                    return;
                }

                // 目標座標を上から下、左から右の順に並べて格子にする
                var sorted = points.OrderBy(p => p.Coordinates.Y).ThenBy(p => p.Coordinates.X).ToArray();
                var offsets = new Vector[rowCount, columnCount];
                m_columns = new double[columnCount];
                m_rows = new double[rowCount];
                for (int row = 0; row < rowCount; row++)
                {
                    // Each block of columnCount points after the Y sort is taken as one row and
                    // re-sorted by X, so slightly uneven Y values within a row cannot scramble the
                    // column order. The row's Y is the average of its points, while column X
                    // values come from the top row only.
                    var rowPoints = sorted.Skip(row * columnCount).Take(columnCount).OrderBy(p => p.Coordinates.X).ToArray();
                    m_rows[row] = rowPoints.Average(p => p.Coordinates.Y);
                    for (int column = 0; column < columnCount; column++)
                    {
                        var point = rowPoints[column];
                        if (row == 0)
                        {
                            m_columns[column] = point.Coordinates.X;
                        }
                        // 有効なポイントだけ、目標と推定のずれを補正量にする
                        offsets[row, column] = point.State == CalibrationPointState.Valid
                            ? new Vector(point.Coordinates.X - point.MeanEstimatedCoordinates.X, point.Coordinates.Y - point.MeanEstimatedCoordinates.Y)
                            : new Vector();
                    }
                }
                m_offsets = offsets;
            }
        }

        /// <summary>
        /// 視線位置を補正します。格子の外側では端のずれを使います。
        /// </summary>
        public Point AdjustGazePoint(Point point)
        {
            lock (m_lock)
            {
                if (m_offsets == null)
                {
                    return point;
                }
                double tx;
                int column = FindCell(m_columns, point.X, out tx);
                double ty;
                int row = FindCell(m_rows, point.Y, out ty);
                // At the last column or row the second index equals the first, so the edge offsets
                // are used unblended.
                int column2 = Math.Min(column + 1, m_columns.Length - 1);
                int row2 = Math.Min(row + 1, m_rows.Length - 1);
                // Example: columns [0,100], rows [0,100], top offsets (10,0) and (20,0), bottom
                // (30,0) and (40,0). Point (50,50) gives tx = ty = 0.5, top (15,0) and bottom
                // (35,0), so it becomes (75,50).
                Vector top = m_offsets[row, column] * (1 - tx) + m_offsets[row, column2] * tx;
                Vector bottom = m_offsets[row2, column] * (1 - tx) + m_offsets[row2, column2] * tx;
                return point + (top * (1 - ty) + bottom * ty);
            }
        }

        /// <summary>
        /// value を含む区間の始まりの添え字と、区間内の位置（0～1）を返します。
        /// </summary>
        static int FindCell(double[] lines, double value, out double t)
        {
            t = 0;
            // A value at or before the first line, or on a one-line axis, maps to index 0 with t
            // 0; a value at or beyond the last line maps to the last index with t 0.
            if (value <= lines[0] || lines.Length == 1)
            {
                return 0;
            }
            for (int i = 0; i < lines.Length - 1; i++)
            {
                if (value < lines[i + 1])
                {
                    t = (value - lines[i]) / (lines[i + 1] - lines[i]);
                    return i;
                }
            }
            return lines.Length - 1;
        }
    }
}
