/*
 * Turns a stream of target and time samples into focus-change and click events for dwell clicking.
 * Update restarts the countdown when the target changes and fires once the click time is reached;
 * GetProgress reads the same two timestamps to draw the countdown.
 */
using System;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>
    /// 注視クリックの時間を計ります。対象を見始めてから開始時間とクリック時間が過ぎるとクリックし、
    /// 見続ける間はリピート時間ごとに繰り返します（リピート時間が 0 か、繰り返せない対象なら繰り返しません）。
    /// 視線が対象から外れると取り消します。時刻は呼び出し側が渡します。
    /// </summary>
    internal class GazeDwellTimer
    {
        DateTime m_countStart;
        DateTime m_nextClick;

        /// <summary>見始めてからカウントダウンを始めるまでの時間（ミリ秒）。</summary>
        public int StartTime { get; set; }

        /// <summary>カウントダウンの時間（ミリ秒）。</summary>
        public int ClickTime { get; set; }

        /// <summary>クリックを繰り返す間隔（ミリ秒）。</summary>
        public int RepeatTime { get; set; }

        /// <summary>見ている対象。</summary>
        public object Target { get; private set; }

        /// <summary>
        /// 視線の対象を知らせます。
        /// </summary>
        /// <param name="target">視線の下の対象。無いときは null。</param>
        /// <param name="canClick">対象がクリックを受けるかどうか。</param>
        /// <param name="now">現在の時刻。</param>
        /// <param name="canRepeat">見続ける間クリックを繰り返すかどうか（オンとオフを切り替える対象は繰り返さない）。</param>
        /// <returns>対象が変わったとき FocusChanged、クリックする時刻になったとき Click。</returns>
        public GazeDwellEvents Update(object target, bool canClick, DateTime now, bool canRepeat = true)
        {
            if (!Equals(target, this.Target))
            {
                this.Target = target;
                // Example with StartTime 200 and ClickTime 800: a new target seen at t gives
                // countStart t+200 and nextClick t+1000. A change always returns FocusChanged, so
                // even with zero times the click comes at the next Update at the earliest.
                m_countStart = now.AddMilliseconds(this.StartTime);
                m_nextClick = m_countStart.AddMilliseconds(this.ClickTime);
                return GazeDwellEvents.FocusChanged;
            }
            if (target != null && canClick && now >= m_nextClick)
            {
                m_countStart = now;
                // With RepeatTime 500 the next click is due 500 ms later, and countStart moves to
                // now so progress restarts. Otherwise MaxValue blocks further clicks until the
                // target changes.
                m_nextClick = canRepeat && this.RepeatTime > 0 ? now.AddMilliseconds(this.RepeatTime) : DateTime.MaxValue;
                return GazeDwellEvents.Click;
            }
            return GazeDwellEvents.None;
        }

        /// <summary>
        /// 次のクリックまでのカウントダウンの進み（0～1）。カウントダウン中でなければ null。
        /// </summary>
        public double? GetProgress(DateTime now)
        {
            // Nothing is shown while still inside StartTime or after a final, non-repeating click.
            if (this.Target == null || now < m_countStart || m_nextClick == DateTime.MaxValue)
            {
                return null;
            }
            double span = (m_nextClick - m_countStart).TotalMilliseconds;
            // In the example above, progress at t+600 is (600-200)/800 = 0.5; a zero span, such as
            // ClickTime 0, reads as complete.
            return span <= 0 ? 1 : Math.Min(1, (now - m_countStart).TotalMilliseconds / span);
        }

        /// <summary>対象を忘れます。</summary>
        public void Reset()
        {
            // Only the target is cleared, so the next non-null target counts as a change and
            // restarts timing; a following null target does not.
            this.Target = null;
        }
    }

    internal enum GazeDwellEvents
    {
        None,
        FocusChanged,
        Click
    }
}
