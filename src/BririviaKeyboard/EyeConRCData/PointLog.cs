using System.Windows;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// スクリーン上の位置 (ピクセル) のログです。
    /// </summary>
    public abstract class PointLog
    {
        /// <summary>最初の検出からの時間 (秒)</summary>
        public double Time { get; set; }

        public Point Position { get; set; }
    }
}
