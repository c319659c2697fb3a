/*
 * A gaze sample built like FixedPointLog: Create unwraps position.Value, so passing null throws
 * instead of storing a point.
 */
using System.Windows;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// 視線位置のログです。
    /// </summary>
    public class GazePointLog : PointLog
    {
        public static GazePointLog Create(Point? position, double time)
        {
            return new GazePointLog() { Position = position.Value, Time = time };
        }
    }
}
