/*
 * Runs a nine-point gaze calibration for an EyeTribe client inside a WPF window, then shows how
 * well it worked. The window starts on an eye-position panel that frame events keep updated. A
 * button click shuffles a 3×3 grid of panel points into a queue and asks the client to start.
 * Control then alternates between client events, which are marshalled onto the window's
 * dispatcher, and two DispatcherTimers. Each point is drawn, its screen position goes to the
 * client after 500 ms, and one second after the client confirms the point the marker is hidden and
 * the sample is reported. On completion the result goes to GazePointAdjuster and is drawn on a
 * result canvas, while invalid points are queued again. The handlers share the point queue, the
 * current screen point kept in CaliblationPanel.Tag, and the closing flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// Logic for CalibrationWindow.xaml
    /// </summary>
    public partial class CalibrationWindow : Window
    {
        const uint WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Points still to show, in panel coordinates. It is filled in shuffled order at start and
        /// refilled with failed points after an unsuccessful result. StartPointCariblation dequeues
        /// from it, so it must hold a point whenever that method runs.
        /// </summary>
        private Queue<Point> m_calibrationPointQueue;
        private Button m_calibrationButton;
        private bool m_checkCalibrationPoint;
        private Random m_random;
        /// <summary>
        /// Keeps each point on screen for one second after the client confirms it, then reports the
        /// sample.
        /// </summary>
        private DispatcherTimer m_caliblationTimer;
        /// <summary>
        /// Waits 500 ms between drawing a point and telling the client where it is.
        /// </summary>
        private DispatcherTimer m_caliblationPointDelayTimer;
        private bool m_closed;

        private System.Windows.Media.Animation.Storyboard m_calibrationPointStoryboard;

        private EyeTribeClient m_client;

        /// <summary>
        /// Wires both timers and all six client events. DispatcherTimer ticks run on the window's
        /// thread, so the tick handlers change elements directly without going through the
        /// Dispatcher.
        /// </summary>
        internal CalibrationWindow(EyeTribeClient client)
        {
            InitializeComponent();

            m_client = client;

            m_caliblationTimer = new DispatcherTimer(DispatcherPriority.Normal);
            m_caliblationTimer.Interval = TimeSpan.FromMilliseconds(1000);
            m_caliblationTimer.Tick += new EventHandler(CaliblationTimer_Tick);

            m_caliblationPointDelayTimer = new DispatcherTimer(DispatcherPriority.Normal);
            m_caliblationPointDelayTimer.Interval = TimeSpan.FromMilliseconds(500);
            m_caliblationPointDelayTimer.Tick += new EventHandler(CaliblationPointDelayTimer_Tick);

            // Looked up once here and started again for every point.
            m_calibrationPointStoryboard = (System.Windows.Media.Animation.Storyboard)(this.Resources["CalibrationPointStoryboard"]);

            m_random = new Random();

            // Each handler added here is removed in OnClosing, so a closed window gets no more
            // client events. A new handler must be added to both lists.
            m_client.EyeTribeFrameDataReceived += EyeTribeClient_EyeTribeFrameDataReceived;
            m_client.CalibrationStarted += EyeTribeClient_CalibrationStarted;
            m_client.CalibrationPointStarted += EyeTribeClient_CalibrationPointStarted;
            m_client.CalibrationPointPointed += EyeTribeClient_CalibrationPointPointed;
            m_client.CalibrationCompleted += EyeTribeClient_CalibrationCompleted;
            m_client.CalibrationAborted += EyeTribeClient_CalibrationAborted; ;
        }

        // ウィンドウが閉じるときのイベントハンドラ
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {            
            m_client.EyeTribeFrameDataReceived -= EyeTribeClient_EyeTribeFrameDataReceived;
            m_client.CalibrationStarted -= EyeTribeClient_CalibrationStarted;
            m_client.CalibrationPointStarted -= EyeTribeClient_CalibrationPointStarted;
            m_client.CalibrationPointPointed -= EyeTribeClient_CalibrationPointPointed;
            m_client.CalibrationCompleted -= EyeTribeClient_CalibrationCompleted;
            m_client.CalibrationAborted -= EyeTribeClient_CalibrationAborted; ;

            m_closed = true;

            base.OnClosing(e);
        }

        private void CalibrationButton_Click(object sender, RoutedEventArgs e)
        {
            EyePositonAdjustPanel.Visibility = Visibility.Hidden;
            CaliblationPanel.Visibility = Visibility.Visible;
            CalibrationPoint.Visibility = Visibility.Hidden;
            // Forces a layout pass so that CaliblationPanel.ActualWidth and ActualHeight, used for
            // the grid below, match the panel as it is now shown.
            this.InvalidateMeasure();
            this.UpdateLayout();

            // キャリブレーションポイントをランダムにシャッフルする
            List<Point> pointList = new List<Point>();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Builds a 3×3 grid inset 50 units from each edge, in panel coordinates. For a
                    // 1000×600 panel the x values are 50, 500 and 950, and the y values are 50,
                    // 300 and 550. Points are added column by column, with i as the outer loop.
                    pointList.Add(new Point(50 + (CaliblationPanel.ActualWidth - 100) * i / 2, 50 + (CaliblationPanel.ActualHeight - 100) * j / 2));
                }
            }

            m_calibrationPointQueue = new Queue<Point>();
            // Each pass draws a random remaining point and removes it, so all nine enter the queue
            // exactly once, in random order.
            while (pointList.Count > 0)
            {
                int index = m_random.Next(pointList.Count);
                m_calibrationPointQueue.Enqueue(pointList[index]);
                pointList.RemoveAt(index);
            }

            // Tells the client how many points to expect (nine here). The reply arrives as
            // CalibrationStarted.
            m_client.StartCalibration(m_calibrationPointQueue.Count);
        }

        private void EyeTribeClient_CalibrationStarted(object sender, CalibrationEventArgs e)
        {
            // Invoke blocks the raising thread until the first point is drawn. On failure the
            // window asks the client to abort instead of showing a point.
            if (e.IsSucceeded)
            {
                // キャリブレーションの開始に成功した
                this.Dispatcher.Invoke(() =>
                {
                    // キャリブレーションポイントを表示
                    StartPointCariblation();
                });
            }
            else
            {
                // キャリブレーションの開始に失敗
                m_client.AbortCalibration();
            }
        }

        /// <summary>
        /// Shows the next queued point and schedules its start. Dequeue throws on an empty queue,
        /// so the later callers check Count first; the first call follows the nine-point fill. The
        /// panel point is converted with PointToScreen, and that screen point, kept in
        /// CaliblationPanel.Tag, is what the delay timer later sends to the client.
        /// </summary>
        private void StartPointCariblation()
        {
            Point point = m_calibrationPointQueue.Dequeue();
            Point screenPoint = CaliblationPanel.PointToScreen(point);
            CaliblationPanel.Tag = screenPoint;
            // Canvas.SetLeft and SetTop place the element's top-left corner, so half its size is
            // subtracted to centre the marker on the point.
            Canvas.SetLeft(CalibrationPoint, point.X - CalibrationPoint.Width / 2);
            Canvas.SetTop(CalibrationPoint, point.Y - CalibrationPoint.Height / 2);
            CalibrationPoint.Visibility = Visibility.Visible;

            m_checkCalibrationPoint = false;
            // The client hears about this point only when the 500 ms delay ticks.
            m_caliblationPointDelayTimer.Start();
        }

        private void CaliblationPointDelayTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the tick one-shot; otherwise the client would receive the same
            // point every 500 ms.
            m_caliblationPointDelayTimer.Stop();

            Point point = (Point)CaliblationPanel.Tag;
            // The cast truncates toward zero, so a screen point of (512.7, 300.2) is sent as (512,
            // 300).
            m_client.StartPointCalibration((int)point.X, (int)point.Y);
        }

        private void EyeTribeClient_CalibrationPointStarted(object sender, CalibrationEventArgs e)
        {
            if (e.IsSucceeded)
            {
                // キャリブレーションポイントの設定に成功した

                // キャリブレーションポイントが作成された後、視点が落ち着くのを待ってデータを取る
                m_checkCalibrationPoint = true;
                // BeginInvoke queues the animation and the one-second timer on the window's thread
                // without blocking the caller. Starting the storyboard with isControllable set to
                // true is what lets Stop(this) in CaliblationTimer_Tick end it.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // キャリブレーションポイントが作成された後、視点が落ち着くのを待ってデータを取る
                    m_calibrationPointStoryboard.Begin(this, true);
                    m_caliblationTimer.Start();
                })
                , DispatcherPriority.Normal);

            }
            else
            {
                // キャリブレーションポイントの設定に失敗
                m_client.AbortCalibration();
            }
        }

        /// <summary>
        /// Fires once, one second after the point's animation began. The marker is hidden and the
        /// client is told to take this point; its answer comes back as CalibrationPointPointed.
        /// </summary>
        private void CaliblationTimer_Tick(object sender, EventArgs e)
        {
            m_caliblationTimer.Stop();
            m_calibrationPointStoryboard.Stop(this);
            CalibrationPoint.Visibility = Visibility.Hidden;

            m_client.PointCalibrationPointed();
        }

        private void EyeTribeClient_CalibrationPointPointed(object sender, CalibrationEventArgs e)
        {
            // A failed sample aborts the whole calibration rather than retrying the point.
            if (e.IsSucceeded)
            {
                // ポイントの見値の取得に成功
                if (m_calibrationPointQueue.Count > 0)
                {
                    // 残りのポイントがあればキャリブレーションポイントを生成。
                    this.Dispatcher.Invoke(() =>
                    {
                        // Invoke waits until the next point is drawn and its delay timer has
                        // started.
                        StartPointCariblation();
                    });
                }
                else
                {
                    m_client.AbortCalibration();
                }
            }
            else
            {
                // キャリブレーションポイントの見値の取得に失敗
                m_client.AbortCalibration();
            }
        }

        private void EyeTribeClient_CalibrationCompleted(object sender, CalibrationCompletedEventArgs e)
        {
            // A true Result builds the full result view. A false Result instead queues the failed
            // points and resumes point-by-point calibration.
            if (e.Data.Result)
            {
                // 計算結果を表示
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Removes drawings from an earlier successful run, since the same canvas is
                    // reused after recalibration.
                    ResultPointCanvas.Children.Clear();

                    // Passes the raw result, the 3×3 grid shape and the primary screen size in
                    // device-independent units to the shared GazePointAdjuster. The frame handler
                    // later uses it to correct gaze points.
                    GazePointAdjuster.Instance.SetCalibrationResult(e.Data, 3, 3, new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight));

                    // The mean estimated gaze points below are drawn with the green brush.
                    SolidColorBrush greenBrush = new SolidColorBrush(Colors.Green);
                    SolidColorBrush blackBrush = new SolidColorBrush(Colors.Black);
                    SolidColorBrush yellowBrush = new SolidColorBrush(Colors.Yellow);
                    SolidColorBrush redBrush = new SolidColorBrush(Colors.Red);

                    // テスト位置
                    for (int i = 0; i < 5; i++)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            // Walks a 5×5 grid at quarter steps of the inset panel. It skips the
                            // nine cells where both i and j are even, because those fall on the
                            // calibration points, which leaves 16 test positions. For a 1000-wide
                            // panel the x values are 50, 275, 500, 725 and 950; when j is even,
                            // only 275 and 725 pass.
                            if (i % 2 == 1 || j % 2 == 1)
                            {
                                // Each test position gets a 100-unit yellow disc with a 10-unit
                                // black dot at its centre.
                                Ellipse testPoint = new Ellipse();
                                testPoint.Width = 100;
                                testPoint.Height = 100;
                                testPoint.Fill = yellowBrush;
                                Canvas.SetLeft(testPoint, 50 + (CaliblationPanel.ActualWidth - 100) * i / 4 - testPoint.Width / 2);
                                Canvas.SetTop(testPoint, 50 + (CaliblationPanel.ActualHeight - 100) * j / 4 - testPoint.Height / 2);
                                ResultPointCanvas.Children.Add(testPoint);

                                testPoint = new Ellipse();
                                testPoint.Width = 10;
                                testPoint.Height = 10;
                                testPoint.Fill = blackBrush;
                                Canvas.SetLeft(testPoint, 50 + (CaliblationPanel.ActualWidth - 100) * i / 4 - testPoint.Width / 2);
                                Canvas.SetTop(testPoint, 50 + (CaliblationPanel.ActualHeight - 100) * j / 4 - testPoint.Height / 2);
                                ResultPointCanvas.Children.Add(testPoint);
                            }
                        }
                    }

                    // 補正結果位置を表示
                    foreach (CalibrationPointResult point in e.Data.CalibrationPoints)
                    {
                        // Coordinates and MeanEstimatedCoordinates go onto the canvas as given,
                        // with black marking the target, so the gap between the two dots shows
                        // each point's error.
                        Ellipse calPoint = new Ellipse();
                        calPoint.Width = 10;
                        calPoint.Height = 10;
                        calPoint.Fill = blackBrush;
                        Canvas.SetLeft(calPoint, point.Coordinates.X - calPoint.Width / 2);
                        Canvas.SetTop(calPoint, point.Coordinates.Y - calPoint.Height / 2);
                        ResultPointCanvas.Children.Add(calPoint);

                        calPoint = new Ellipse();
                        calPoint.Width = 10;
                        calPoint.Height = 10;
                        calPoint.Fill = greenBrush;
                        Canvas.SetLeft(calPoint, point.MeanEstimatedCoordinates.X - calPoint.Width / 2);
                        Canvas.SetTop(calPoint, point.MeanEstimatedCoordinates.Y - calPoint.Height / 2);
                        ResultPointCanvas.Children.Add(calPoint);
                    }

                    // 直行直角補正グリッドを表示
                    for (int i = 0; i < 5; i++)
                    {
                        // Each pass adds one full-width horizontal and one full-height vertical
                        // red line through the same quarter positions the test points use. The
                        // lines start at (0,0) and are moved into place with Canvas.SetTop and
                        // SetLeft.
                        Line xLine = new Line();
                        xLine.X1 = 0;
                        xLine.X2 = CaliblationPanel.ActualWidth;
                        xLine.Y1 = 0;
                        xLine.Y2 = 0;
                        xLine.Stroke = redBrush;
                        Canvas.SetLeft(xLine, 0);
                        Canvas.SetTop(xLine, 50 + (CaliblationPanel.ActualHeight - 100) * i / 4);
                        ResultPointCanvas.Children.Add(xLine);

                        Line yLine = new Line();
                        yLine.X1 = 0;
                        yLine.X2 = 0;
                        yLine.Y1 = 0;
                        yLine.Y2 = CaliblationPanel.ActualHeight;
                        yLine.Stroke = redBrush;
                        Canvas.SetLeft(yLine, 50 + (CaliblationPanel.ActualWidth - 100) * i / 4);
                        Canvas.SetTop(yLine, 0);
                        ResultPointCanvas.Children.Add(yLine);
                    }


                    // Showing the success panel switches the frame handler to its gaze-check
                    // branch.
                    CalibrationSuccessPanel.Visibility = Visibility.Visible;
                    CaliblationPanel.Visibility = Visibility.Hidden;
                }));
            }
            else
            {
                // キャリブレーションポイントの見値の取得に失敗
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // 補正に失敗したポイントを再度調整
                    foreach (CalibrationPointResult result in e.Data.CalibrationPoints)
                    {
                        // Points whose state is not Valid are queued again and shown one more
                        // time. Their Coordinates are screen pixels, queued as panel positions.
                        if (result.State != CalibrationPointState.Valid)
                        {
                            m_calibrationPointQueue.Enqueue(CaliblationPanel.PointFromScreen(new Point(result.Coordinates.X, result.Coordinates.Y)));
                        }
                    }
                    // If every point was Valid, nothing was queued and the client is asked to
                    // abort.
                    if (m_calibrationPointQueue.Count > 0)
                    {
                        // 残りのポイントがあればキャリブレーションポイントを生成。
                        StartPointCariblation();
                    }
                    else
                    {
                        m_client.AbortCalibration();
                    }
                }));
            }
        }

        private void EyeTribeClient_CalibrationAborted(object sender, CalibrationEventArgs e)
        {
            // After a successful abort the eye-position panel is shown again. Any other failure
            // asks the client to abort once more. The client raises this off the UI thread.
            if (e.IsSucceeded)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    EyePositonAdjustPanel.Visibility = Visibility.Visible;
                    CaliblationPanel.Visibility = Visibility.Hidden;
                }));
            }
            else
            {
                m_client.AbortCalibration();
            }
        }

        /// <summary>
        /// Frames go through BeginInvoke, so the caller is not blocked and frames are handled in
        /// the order they were queued. The visible panel picks the work: eye markers on the adjust
        /// panel, gaze checks on the success panel, and nothing while calibration runs.
        /// </summary>
        private void EyeTribeClient_EyeTribeFrameDataReceived(object sender, EyeTribeFrameDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // OnClosing removes this handler, but callbacks queued before that still run
                // afterwards. This flag makes them return without touching the window.
                if (m_closed)
                    return;

                // 視線位置を取得
                if (EyePositonAdjustPanel.Visibility == Visibility.Visible)
                {
                    // Either the Eyes flag or the Presence flag is enough to draw the eye markers;
                    // with neither flag, both markers are hidden.
                    if (((e.Data.State & GazeState.Eyes) == GazeState.Eyes) || ((e.Data.State & GazeState.Presence) == GazeState.Presence))
                    {
                        // CenterPosition is scaled by the window size, so it is used as a
                        // fraction. An X of 0.4 in a 1000-wide window puts the marker's left edge
                        // at 400 plus half its width. A negative X, or a Y of zero or below, hides
                        // the marker.
                        if (e.Data.LeftEye.CenterPosition.X >= 0 && e.Data.LeftEye.CenterPosition.Y > 0)
                        {
                            LeftEye.Visibility = Visibility.Visible;
                            Canvas.SetLeft(LeftEye, LeftEye.Width / 2 + ActualWidth * e.Data.LeftEye.CenterPosition.X);
                            Canvas.SetTop(LeftEye, LeftEye.Height / 2 + ActualHeight * e.Data.LeftEye.CenterPosition.Y);
                        }
                        else
                        {
                            LeftEye.Visibility = Visibility.Hidden;
                        }

                        if (e.Data.RightEye.CenterPosition.X >= 0 && e.Data.RightEye.CenterPosition.Y > 0)
                        {
                            RightEye.Visibility = Visibility.Visible;
                            Canvas.SetLeft(RightEye, RightEye.Width / 2 + ActualWidth * e.Data.RightEye.CenterPosition.X);
                            Canvas.SetTop(RightEye, RightEye.Height / 2 + ActualHeight * e.Data.RightEye.CenterPosition.Y);
                        }
                        else
                        {
                            RightEye.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        LeftEye.Visibility = Visibility.Hidden;
                        RightEye.Visibility = Visibility.Hidden;
                    }
                }
                else if (CalibrationSuccessPanel.Visibility == Visibility.Visible)
                {
                    if ((e.Data.State & GazeState.Gaze) == GazeState.Gaze)
                    {
                        // AveragePosition is taken as a screen point and converted to
                        // success-panel coordinates. The raw marker is centred on it, and the
                        // adjusted marker is centred on the point GazePointAdjuster corrects.
                        Point rawPoint = CalibrationSuccessPanel.PointFromScreen(new Point(e.Data.AveragePosition.X, e.Data.AveragePosition.Y));
                        Canvas.SetLeft(EyePointEllipse, rawPoint.X - EyePointEllipse.ActualWidth / 2);
                        Canvas.SetTop(EyePointEllipse, rawPoint.Y - EyePointEllipse.ActualHeight / 2);

                        Point point = GazePointAdjuster.Instance.AdjustGazePoint(rawPoint);
                        Canvas.SetLeft(EyeAdjustPointEllipse, point.X - EyeAdjustPointEllipse.ActualWidth / 2);
                        Canvas.SetTop(EyeAdjustPointEllipse, point.Y - EyeAdjustPointEllipse.ActualHeight / 2);

                        // The brushes are looked up from the window resources on every frame.
                        Brush normalPointBrush = (Brush)Resources["NormalCheckPointBrush"];
                        Brush hitPointBrush = (Brush)Resources["HitCheckPointBrush"];
                        foreach (var child in CheckPointPanel.Children)
                        {
                            Ellipse checkPoint = child as Ellipse;
                            if (checkPoint != null)
                            {
                                Point centerPoint = checkPoint.TransformToAncestor(CalibrationSuccessPanel).Transform(new Point(checkPoint.ActualWidth / 2, checkPoint.ActualHeight / 2));
                                // Treats each check point as a circle of radius ActualWidth / 2
                                // around its centre and compares squared distances. For a 60-wide
                                // point the limit is 900: an offset of (20, 20) gives 800 and is a
                                // hit, while (25, 25) gives 1250 and is not. Only Ellipse children
                                // are tested, and every frame resets misses to the normal brush.
                                if (Math.Pow(point.X - centerPoint.X, 2) + Math.Pow(point.Y - centerPoint.Y, 2) <= Math.Pow(checkPoint.ActualWidth / 2, 2))
                                {
                                    checkPoint.Fill = hitPointBrush;
                                }
                                else
                                {
                                    checkPoint.Fill = normalPointBrush;
                                }
                            }
                        }
                    }
                }
            }));
        }

        private void AcceptCalibrationButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing runs OnClosing, which unsubscribes from the client.
            Close();
        }

        private void RecalibrationButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the eye-position panel. A new calibration starts only when
            // CalibrationButton_Click runs again, which rebuilds the queue.
            EyePositonAdjustPanel.Visibility = Visibility.Visible;
            CaliblationPanel.Visibility = Visibility.Hidden;
            CalibrationSuccessPanel.Visibility = Visibility.Hidden;

        }

        [StructLayout(LayoutKind.Sequential)]
        struct INPUT
        {
            public INPUTTYPE type;
            public INPUT_UNION input;
        }

        /// <summary>
        /// Explicit layout with every field at offset 0 overlays the three input structs like a C
        /// union; INPUT.type says which one applies.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct INPUT_UNION
        {
            [FieldOffset(0)]
            public MOUSEINPUT mi;
            [FieldOffset(0)]
            public KEYBDINPUT ki;
            [FieldOffset(0)]
            public HARDWAREINPUT hi;
        }

        struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public uint mouseData;
            public MOUSEEVENTF dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        struct KEYBDINPUT
        {
            public ushort wVk;
            public ushort wScan;
            public uint dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        struct HARDWAREINPUT
        {
            public uint uMsg;
            public ushort wParamL;
            public ushort wParamH;
        }


        private enum INPUTTYPE : int
        {
            INPUT_MOUSE = 0x00,
            INPUT_KEYBOARD = 0x01,
            INPUT_HARDWARE = 0x02
        }

        private enum MOUSEEVENTF : int
        {
            MOUSEEVENTF_ABSOLUTE = 0x8000,
            MOUSEEVENTF_HWHEEL = 0x01000,
            MOUSEEVENTF_MOVE = 0x0001,
            MOUSEEVENTF_MOVE_NOCOALESCE = 0x2000,
            MOUSEEVENTF_LEFTDOWN = 0x0002,
            MOUSEEVENTF_LEFTUP = 0x0004,
            MOUSEEVENTF_RIGHTDOWN = 0x0008,
            MOUSEEVENTF_RIGHTUP = 0x0010,
            MOUSEEVENTF_MIDDLEDOWN = 0x0020,
            MOUSEEVENTF_MIDDLEUP = 0x0040,
            MOUSEEVENTF_VIRTUALDESK = 0x4000,
            MOUSEEVENTF_WHEEL = 0x0800,
            MOUSEEVENTF_XDOWN = 0x0080,
            MOUSEEVENTF_XUP = 0x0100
        }

        enum KEYEVENTF : int
        {
            KEYEVENTF_EXTENDEDKEY = 0x0001,
            KEYEVENTF_KEYUP = 0x0002
        }

        // http://www.kbdedit.com/manual/low_level_vk_list.html
        enum VirtualKeys : int
        {
            VK_BACK = 0x08, VK_RETURN = 0x0D, VK_CONTROL = 0x11, VK_ESCAPE = 0x1B, VK_SPACE = 0x20,
            VK_PRIOR = 0x21, VK_NEXT = 0x22, VK_END = 0x23, VK_HOME = 0x24, VK_INSERT = 0x2D, VK_DELETE = 0x2E,
            VK_VOLUME_UP = 0xAF, VK_VOLUME_DOWN = 0xAE,
            VK_A = 0x41, VK_C = 0x43, VK_V = 0x56, VK_X = 0x58, VK_Z = 0x5A,
        }

        [DllImport("User32.dll")]
        extern static uint SendInput(int nInputs, INPUT[] pInputs, int cbSize);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = false)]
        extern static IntPtr GetMessageExtraInfo();

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = false)]
        extern static uint MapVirtualKey(uint uCode, uint uMapType);
    }
}
