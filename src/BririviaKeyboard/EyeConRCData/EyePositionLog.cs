/*
 * Pairs one EyePositionData sample with its time in seconds; Create sets both in one call, and the
 * settable properties let XmlSerializer rebuild entries.
 */
using Bririvia.Keyboard.Common.EyeGaze;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// 目の位置のログです。
    /// </summary>
    public class EyePositionLog
    {
        /// <summary>最初の検出からの時間 (秒)</summary>
        public double Time { get; set; }

        public EyePositionData Position { get; set; }

        public static EyePositionLog Create(EyePositionData position, double time)
        {
            return new EyePositionLog() { Position = position, Time = time };
        }
    }
}
