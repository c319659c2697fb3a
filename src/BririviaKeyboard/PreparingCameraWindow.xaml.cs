/*
 * Shows either a camera-preparing message or a countdown in seconds, and raises CountDownCompleted
 * when the countdown ends. A one-second DispatcherTimer on the window's dispatcher decrements the
 * count and refreshes the text, then stops itself at zero. Closing the window also stops the
 * timer, so no tick arrives afterwards.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// 記録の開始前に、カメラの準備中の表示と開始までのカウントダウンを行うウィンドウ
    /// </summary>
    public partial class PreparingCameraWindow : Window
    {
        private readonly DispatcherTimer m_countDownTimer;
        private int m_remainingSeconds;

        /// <summary>
        /// カウントダウンが 0 になったときに発生します。
        /// </summary>
        public event EventHandler CountDownCompleted;

        public PreparingCameraWindow()
        {
            InitializeComponent();

            m_countDownTimer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher) { Interval = TimeSpan.FromSeconds(1) };
            m_countDownTimer.Tick += CountDownTimer_Tick;
        }

        /// <summary>
        /// カメラの準備中のメッセージを表示します。
        /// </summary>
        public void ShowWithPrepareringCameraMessage()
        {
            PreparingCameraMessage.Visibility = Visibility.Visible;
            CountDownText.Visibility = Visibility.Collapsed;
            Show();
        }

        /// <summary>
        /// 表示して seconds 秒のカウントダウンを始めます。
        /// </summary>
        public void ShowWithCountDown(int seconds)
        {
            Show();
            CountDown(seconds);
        }

        /// <summary>
        /// 表示中のウィンドウで seconds 秒のカウントダウンを始めます。
        /// </summary>
        public void CountDown(int seconds)
        {
            m_remainingSeconds = seconds;
            CountDownText.Text = seconds.ToString(CultureInfo.CurrentCulture);
            // Swaps the message for the number, so calling this on a window opened with the
            // preparing message switches it to the countdown.
            PreparingCameraMessage.Visibility = Visibility.Collapsed;
            CountDownText.Visibility = Visibility.Visible;
            m_countDownTimer.Start();
        }

        private void CountDownTimer_Tick(object sender, EventArgs e)
        {
            // With seconds set to 3, the text shows 3, then 2 and 1, and the third tick fires the
            // event without ever showing 0; a value of 0 or less still waits one tick.
            m_remainingSeconds--;
            if (m_remainingSeconds > 0)
            {
                CountDownText.Text = m_remainingSeconds.ToString(CultureInfo.CurrentCulture);
                return;
            }

            m_countDownTimer.Stop();
            CountDownCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnClosed(EventArgs e)
        {
            m_countDownTimer.Stop();
            base.OnClosed(e);
        }
    }
}
