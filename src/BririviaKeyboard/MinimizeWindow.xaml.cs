/*
 * A small window shown while the keyboard is hidden; a mouse click or a gaze selection on its
 * button raises Normalize. It registers with EyeGazeClient once its handle exists, unregisters on
 * close, and answers gaze hit tests only inside NormalizeButton.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Bririvia.Keyboard.Common;
using Bririvia.Keyboard.Common.EyeGaze;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// キーボードを隠している間に表示する小さなウィンドウ。視線でも押せます。
    /// </summary>
    public partial class MinimizeWindow : Window, IEyeGazeClickable
    {
        public MinimizeWindow()
        {
            InitializeComponent();

            // 作業領域の右下に表示する
            var workArea = SystemParameters.WorkArea;
            // Width and Height are read after InitializeComponent. For example, with a work area
            // ending at 1920 by 1040 and a 120 by 60 window, the window sits at 1800, 980.
            Left = workArea.Right - Width;
            Top = workArea.Bottom - Height;
        }

        /// <summary>
        /// キーボードを元に戻す操作をしたときに発生します。
        /// </summary>
        public event EventHandler Normalize;

        protected override void OnSourceInitialized(EventArgs e)
        {
            // キーボードと同じく、押してもゲームからフォーカスを奪わない
            var handle = new WindowInteropHelper(this).Handle;
            var exStyle = Win32Imports.GetWindowLong(handle, Win32Imports.GWL_EXSTYLE);
            // OR-ing keeps the existing extended styles and only adds no-activate; the window
            // handle exists only from OnSourceInitialized on.
            Win32Imports.SetWindowLong(handle, Win32Imports.GWL_EXSTYLE, exStyle | Win32Imports.WS_EX_NOACTIVATE);
            base.OnSourceInitialized(e);
            EyeGazeClient.Instance.AddEyeGazeClickable(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            EyeGazeClient.Instance.RomovEyeGazeClickable(this);
            base.OnClosed(e);
        }

        public bool CanClick(Point point, bool isScrollMode)
        {
            // isScrollMode is ignored here, and the click and invoke tests are identical.
            return NormalizeButton.ScreenBounds.Contains(point);
        }

        public bool CanInvokeClick(Point point, bool isScrollMode)
        {
            return CanClick(point, isScrollMode);
        }

        public IEyeGazeFocusableControl GetFocusableControl(Point point)
        {
            return CanClick(point, false) ? NormalizeButton : null;
        }

        public void InvokeClick(MouseButtons button, ClickModes clickMode, Point point)
        {
            Normalize?.Invoke(this, EventArgs.Empty);
        }

        private void NormalizeButton_Click(object sender, RoutedEventArgs e)
        {
            Normalize?.Invoke(this, EventArgs.Empty);
        }
    }
}
