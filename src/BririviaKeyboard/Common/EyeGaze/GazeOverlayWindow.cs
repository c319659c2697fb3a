/*
 * Draws the dwell countdown, the fading gaze trail and the magnifier on a borderless, topmost,
 * transparent window covering the primary screen. The three layers share one root Canvas, added in
 * order so the countdown paints above the magnifier and the trail beneath both. Callers pass
 * screen device pixels, which ToLocal and PointFromScreen convert to window coordinates; that
 * conversion needs the window to be shown first. Extended styles let mouse input pass through and
 * keep the window from taking activation, and BringToTop re-asserts its z-order whenever something
 * is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>
    /// 画面全体に重ねる透明なウィンドウです。注視クリックのカウントダウン、視線の履歴、
    /// 拡大ビュー（虫眼鏡）を表示します。マウスは下のウィンドウに通します。
    /// 座標はすべてスクリーンのデバイスピクセルで受け取ります。
    /// </summary>
    internal class GazeOverlayWindow : Window
    {
        /// <summary>
        /// These are standard Win32 extended styles: click-through on a layered window, and no
        /// taskbar or Alt+Tab entry.
        /// </summary>
        const int WS_EX_TRANSPARENT = 0x20;
        const int WS_EX_TOOLWINDOW = 0x80;

        /// <summary>視線の履歴を表示する時間。</summary>
        internal static readonly TimeSpan GazeHistoryTime = TimeSpan.FromSeconds(1);

        readonly Canvas m_historyCanvas = new Canvas();
        readonly Border m_expandHost = new Border() { Visibility = Visibility.Collapsed };
        readonly Path m_countDown = new Path() { Visibility = Visibility.Collapsed };

        public GazeOverlayWindow()
        {
            this.WindowStyle = WindowStyle.None;
            this.AllowsTransparency = true;
            this.Background = Brushes.Transparent;
            this.Topmost = true;
            this.ShowInTaskbar = false;
            this.ShowActivated = false;
            this.ResizeMode = ResizeMode.NoResize;
            this.Left = 0;
            this.Top = 0;
            // PrimaryScreenWidth and PrimaryScreenHeight are in device-independent units, matching
            // the window's own Width and Height.
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;

            var canvas = new Canvas();
            canvas.Children.Add(m_historyCanvas);
            canvas.Children.Add(m_expandHost);
            canvas.Children.Add(m_countDown);
            this.Content = canvas;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var handle = new WindowInteropHelper(this).Handle;
            // Done here because the window handle exists only from OnSourceInitialized on; OR-ing
            // onto GetWindowLong's result keeps the existing style bits.
            Win32Imports.SetWindowLong(handle, Win32Imports.GWL_EXSTYLE, Win32Imports.GetWindowLong(handle, Win32Imports.GWL_EXSTYLE) | WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW | Win32Imports.WS_EX_NOACTIVATE);
        }

        /// <summary>
        /// カウントダウンを表示します。indicatorType が 0 のときは扇形、それ以外は輪で進みを示します。
        /// </summary>
        public void ShowCountDown(Rect screenBounds, double progress, int indicatorType, Color color, Color strokeColor, double opacity)
        {
            var bounds = ToLocal(screenBounds);
            double radius = Math.Min(bounds.Width, bounds.Height) / 2;
            var center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            bool pie = indicatorType == 0;
            if (!pie)
            {
                // Shrinking to 0.9 keeps the ring's stroke, which is centred on the circle, inside
                // the bounds: 0.9r plus half of the 0.18r thickness is 0.99r.
                radius *= 0.9;
            }
            Geometry geometry;
            // A full turn is drawn as an ellipse because an arc whose end equals its start draws
            // nothing.
            if (progress >= 1)
            {
                geometry = new EllipseGeometry(center, radius, radius);
            }
            else
            {
                double angle = 2 * Math.PI * progress;
                var start = new Point(center.X, center.Y - radius);
                // The arc starts at twelve o'clock and runs clockwise: progress 0.25 gives angle
                // π/2 and an end point at three o'clock.
                var end = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
                var figure = new PathFigure() { StartPoint = pie ? center : start, IsClosed = pie };
                if (pie)
                {
                    figure.Segments.Add(new LineSegment(start, true));
                }
                // isLargeArc must be true past half a turn; otherwise the shorter arc to the same
                // end point would be drawn.
                figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, progress > 0.5, SweepDirection.Clockwise, true));
                geometry = new PathGeometry(new[] { figure });
            }
            m_countDown.Data = geometry;
            m_countDown.Fill = pie ? new SolidColorBrush(color) : null;
            m_countDown.Stroke = new SolidColorBrush(pie ? strokeColor : color);
            // Example: 100 by 100 bounds in ring mode give radius 45 and a stroke 9 wide; small
            // bounds still get at least 2.
            m_countDown.StrokeThickness = pie ? 1 : Math.Max(2, radius / 5);
            m_countDown.Opacity = opacity;
            m_countDown.Visibility = Visibility.Visible;
            BringToTop();
        }

        public void HideCountDown()
        {
            m_countDown.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 視線の履歴を円で表示します。古い位置ほど薄くします。
        /// </summary>
        internal void EyeGazeClient_GazePointHistoryUpdated(object sender, GazePointHistoryUpdatedEventArgs e)
        {
            double size = EyeGazeClient.Instance.GazeCircleSize;
            m_historyCanvas.Children.Clear();
            foreach (var point in e.GazePoints)
            {
                var local = this.PointFromScreen(point.Item1);
                // Opacity falls linearly with age over GazeHistoryTime: a point 250 ms old is
                // drawn at 0.75, and one older than a second at 0.
                var circle = new Ellipse()
                {
                    Width = size,
                    Height = size,
                    Stroke = Brushes.Red,
                    StrokeThickness = 2,
                    Opacity = Math.Max(0, 1 - (e.Now - point.Item2).TotalMilliseconds / GazeHistoryTime.TotalMilliseconds)
                };
                // Offset by half the size so the circle is centred on the gaze point.
                Canvas.SetLeft(circle, local.X - size / 2);
                Canvas.SetTop(circle, local.Y - size / 2);
                m_historyCanvas.Children.Add(circle);
            }
        }

        public void ClearGazeHistory()
        {
            m_historyCanvas.Children.Clear();
        }

        /// <summary>
        /// 拡大ビューを、拡大の中心に合わせ画面からはみ出さないように表示します。
        /// </summary>
        public void ShowExpandView(ExpandData data)
        {
            var bounds = ToLocal(data.ScreenBounds);
            var center = this.PointFromScreen(data.ExpandCenter);
            // Example: bounds of 100 by 40 at Rate 2 give a 200 by 80 view.
            double width = bounds.Width * data.Rate;
            double height = bounds.Height * data.Rate;
            m_expandHost.Width = width;
            m_expandHost.Height = height;
            // The view is centred on ExpandCenter, then clamped into the range from 0 to window
            // size minus view size; a view wider than the window ends up at 0.
            Canvas.SetLeft(m_expandHost, Math.Max(0, Math.Min(this.Width - width, center.X - width / 2)));
            Canvas.SetTop(m_expandHost, Math.Max(0, Math.Min(this.Height - height, center.Y - height / 2)));
            m_expandHost.Child = data.ExpandViewElement;
            m_expandHost.Visibility = Visibility.Visible;
            BringToTop();
        }

        /// <summary>
        /// キーボードや復元ウィンドウは後から最前面に出るので、その上に置き直します（アクティブにはしません）。
        /// </summary>
        void BringToTop()
        {
            Win32Imports.SetWindowPos(new WindowInteropHelper(this).Handle, Win32Imports.HWND_TOPMOST, 0, 0, 0, 0,
                Win32Imports.SWP_NOACTIVATE | Win32Imports.SWP_NOMOVE | Win32Imports.SWP_NOSIZE);
        }

        public void HideExpandView()
        {
            m_expandHost.Child = null;
            m_expandHost.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 拡大ビューの上なら true を返し、その位置の拡大キーを focusable に返します。
        /// </summary>
        public bool HitTestExpandView(Point screenPoint, out IEyeGazeFocusableControl focusable)
        {
            focusable = null;
            if (m_expandHost.Visibility != Visibility.Visible)
            {
                return false;
            }
            // Hit-testing is done in the host's own coordinates, so the check below compares
            // against its ActualWidth and ActualHeight.
            var local = m_expandHost.PointFromScreen(screenPoint);
            if (local.X < 0 || local.Y < 0 || local.X >= m_expandHost.ActualWidth || local.Y >= m_expandHost.ActualHeight)
            {
                return false;
            }
            var result = VisualTreeHelper.HitTest(m_expandHost, local);
            if (result != null)
            {
                focusable = MiscHelper.FindVisualParent<ButtonBase>(result.VisualHit) as IEyeGazeFocusableControl;
            }
            // True whenever the point lies inside the magnifier, even if focusable stayed null
            // because the hit element has no ButtonBase ancestor implementing
            // IEyeGazeFocusableControl.
            return true;
        }

        Rect ToLocal(Rect screenBounds)
        {
            return new Rect(this.PointFromScreen(screenBounds.TopLeft), this.PointFromScreen(screenBounds.BottomRight));
        }
    }
}
