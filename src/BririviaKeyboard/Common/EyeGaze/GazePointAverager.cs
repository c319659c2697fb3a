/*
 * Smooths gaze by keeping the latest Count valid samples and averaging them. The queue itself is
 * the lock shared by Add on the device thread and by the readers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>
    /// デバイスのスレッドから届く視線サンプルを溜め、直近の有効なサンプルの平均を返します。
    /// 無効なサンプル（目が見つからないなど）が届くと溜めたサンプルを捨てます。
    /// </summary>
    internal class GazePointAverager
    {
        readonly Queue<Point> m_points = new Queue<Point>();

        /// <summary>平均するサンプル数（1 未満は 1）。</summary>
        public int Count { get; set; } = 1;

        public void Add(EyeData data)
        {
            lock (m_points)
            {
                if (!data.IsValid)
                {
                    // An invalid sample empties the queue, so GetAveragePoint returns null until a
                    // valid one arrives.
                    m_points.Clear();
                    return;
                }
                m_points.Enqueue(data.GazePoint);
                // Example: Count 3 and samples (0,0), (3,0), (6,3) and (9,6) leave the last three,
                // which average to (6,3); Count 0 or less is treated as 1.
                while (m_points.Count > System.Math.Max(1, this.Count))
                {
                    m_points.Dequeue();
                }
            }
        }

        public void Clear()
        {
            lock (m_points)
            {
                m_points.Clear();
            }
        }

        /// <summary>平均の視線位置。有効なサンプルが無いときは null。</summary>
        public Point? GetAveragePoint()
        {
            lock (m_points)
            {
                if (m_points.Count == 0)
                {
                    return null;
                }
                return new Point(m_points.Average(p => p.X), m_points.Average(p => p.Y));
            }
        }
    }
}
