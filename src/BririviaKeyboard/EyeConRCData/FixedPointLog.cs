/*
 * A fixation sample whose Create needs a non-null position, because reading Value of an empty
 * Point? throws InvalidOperationException.
 */
using System.Windows;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// 注視点のログです。
    /// </summary>
    public class FixedPointLog : PointLog
    {
        public static FixedPointLog Create(Point? position, double time)
        {
            return new FixedPointLog() { Position = position.Value, Time = time };
        }
    }
}
