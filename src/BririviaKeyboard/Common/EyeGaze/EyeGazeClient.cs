/*
 * Drives gaze input for the keyboard. A tracker client picked in ConnectDevice pushes raw samples
 * into a shared averager from its own thread, and a DispatcherTimer on the owner window's
 * dispatcher takes one smoothed point per tick. Each tick passes the point to the listener, may
 * record it for the history overlay, finds the control under it (in the open expand view or
 * through the registered clickables) and feeds that control to the dwell timer. A dwell or switch
 * click either opens an expand view from a provider or sends a click, which overriders may alter,
 * to the first clickable that accepts it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Bririvia.Keyboard.Common.EyeGaze.EyeTribe;
using Bririvia.Keyboard.Common.EyeGaze.TM5;
using Bririvia.Keyboard.Common.EyeGaze.Tobii;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>
    /// 視線入力の中心です。つながっているアイトラッカーのクライアントを持ち、視線サンプルを平滑化して
    /// 登録されたキーボードと IEyeGazePointListener に渡し、視線フォーカスと注視クリック
    /// （カウントダウン、クリック音、リピート）、スイッチ クリック、拡大ビュー、
    /// 視線の履歴表示、キャリブレーションの入口を受け持ちます。UI スレッドで使います。
    /// </summary>
    public class EyeGazeClient
    {
        /// <summary>
        /// Singleton created on the first read of Instance; the constructor is private.
        /// </summary>
        static EyeGazeClient s_instance;

        readonly List<IClickModeOverrider> m_clickModeOverriders = new List<IClickModeOverrider>();
        readonly List<IEyeGazeClickable> m_eyeGazeClickables = new List<IEyeGazeClickable>();
        readonly List<IExpandDataProvider> m_expandDataProviders = new List<IExpandDataProvider>();
        readonly GazePointAverager m_averager = new GazePointAverager();
        readonly GazeDwellTimer m_dwellTimer = new GazeDwellTimer();
        /// <summary>
        /// Smoothed points with the time they were processed, oldest at the front; filled only
        /// while GazeDisplayMode is on.
        /// </summary>
        readonly Queue<Tuple<Point, DateTime>> m_gazeHistory = new Queue<Tuple<Point, DateTime>>();

        EyeGazeDevice m_device;
        Window m_owner;
        IEyeGazePointListener m_listener;
        /// <summary>
        /// Set before Connect is tried and cleared by DisconnectDevice, so it is null whenever no
        /// device attempt or connection is held.
        /// </summary>
        EyeGazeDeviceClient m_client;
        DispatcherTimer m_processTimer;
        GazeOverlayWindow m_overlay;
        CalibrationWindow m_calibrationWindow;
        /// <summary>
        /// The control whose IsEyeGazeFocused flag is set; only SetFocusedControl changes it, so
        /// the old control's flag is cleared before a new one is set.
        /// </summary>
        IEyeGazeFocusableControl m_focusedControl;
        /// <summary>
        /// Non-null only while the expand view is shown; its Provider receives DisposeExpandData
        /// when the view closes.
        /// </summary>
        ExpandData m_expandData;
        /// <summary>
        /// Last averaged point, refreshed every tick even while eye input is off; dwell clicks and
        /// OnSwitchDown read it.
        /// </summary>
        Point? m_gazePoint;
        bool m_isEyeInputEnabled;
        /// <summary>
        /// Ticks per second; 30 gives a timer interval of about 33.3 ms.
        /// </summary>
        int m_gazeDataProcessFrameRate = 30;
        SoundPlayer m_clickSound;
        /// <summary>
        /// Volume that m_clickSound was built for; it starts at -1, outside the 0 to 1 volume
        /// range.
        /// </summary>
        double m_clickSoundVolume = -1;

        private EyeGazeClient()
        {
            this.ExpandRate = 2;
        }

        public static EyeGazeClient Instance
        {
            get { return s_instance ?? (s_instance = new EyeGazeClient()); }
        }

        /// <summary>接続状態を通知します（デバイスのスレッドから発生することがあります）。</summary>
        internal event EventHandler<ReportConnectionResultEventArgs> ReportConnectionResult;

        /// <summary>視線の履歴を通知します（履歴表示モードの間）。</summary>
        internal event EventHandler<GazePointHistoryUpdatedEventArgs> GazePointHistoryUpdated;

        #region 設定

        /// <summary>1秒あたりに処理する視線の数。</summary>
        public int GazeDataProcessFrameRate
        {
            get { return m_gazeDataProcessFrameRate; }
            set
            {
                // Values below 1 become 1, so the interval is at most 1000 ms and the division
                // never uses zero.
                m_gazeDataProcessFrameRate = Math.Max(1, value);
                if (m_processTimer != null)
                {
                    m_processTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / m_gazeDataProcessFrameRate);
                }
            }
        }

        /// <summary>平均する視線サンプルの数。</summary>
        public int AverageGazePoints
        {
            get { return m_averager.Count; }
            set { m_averager.Count = value; }
        }

        /// <summary>カウントダウンの表示の種類（0: 扇形、それ以外: 輪）。</summary>
        public int GazeTimeCountDownIndicatorType { get; set; }

        /// <summary>視線コントロールにカウントダウンを表示するかどうか。</summary>
        public bool ShowGazeControlClickTime { get; set; }

        /// <summary>注視ではなくスイッチ（マウス ボタン代わり）でクリックするかどうか。</summary>
        public bool ClickByMouse { get; set; }

        public bool RingClickSE { get; set; }

        /// <summary>クリック音の音量（0～1）。</summary>
        public double ClickSEVolume { get; set; }

        public Color CountDownColor { get; set; }
        public Color CountDownStrokeColor { get; set; }
        public double CountDownOpacity { get; set; }

        /// <summary>マウス操作モード（キーボードの外のマウス操作）の設定。ウィンドウは常にオフにします。</summary>
        public bool MouseOperationMode { get; set; }
        public bool IsMouseOperationEnabled { get; set; }
        public bool ExpandClickMouseOperationMode { get; set; }

        /// <summary>視線の履歴を表示するモード。</summary>
        public bool GazeDisplayMode { get; set; }
        public double GazeCircleSize { get; set; }
        /// <summary>履歴表示モードでも視線入力（クリック）を行うかどうか。</summary>
        public bool EnableEyeInputOnGazeDisplayMode { get; set; }

        /// <summary>注視クリックまでのカウントダウンの時間（ミリ秒）。</summary>
        public int GazeControlClickTime
        {
            get { return m_dwellTimer.ClickTime; }
            set { m_dwellTimer.ClickTime = value; }
        }

        /// <summary>見続けたときにクリックを繰り返す間隔（ミリ秒、0 で繰り返さない）。</summary>
        public int GazeControlRepeatClickTime
        {
            get { return m_dwellTimer.RepeatTime; }
            set { m_dwellTimer.RepeatTime = value; }
        }

        /// <summary>見始めてからカウントダウンを始めるまでの時間（ミリ秒）。</summary>
        public int GazeControlClickStartTime
        {
            get { return m_dwellTimer.StartTime; }
            set { m_dwellTimer.StartTime = value; }
        }

        /// <summary>拡大ビューの拡大率。</summary>
        public double ExpandRate { get; private set; }

        #endregion

        /// <summary>最後にクリックした位置（スクリーンのデバイスピクセル）。</summary>
        public Point? LastClickPoint { get; private set; }

        /// <summary>使用中のデバイスのクライアント（EyeTribeClient、TM5Client、TobiiClient）。</summary>
        public object CurrentClient
        {
            get { return m_client; }
        }

        public bool IsEyeInputEnabled
        {
            get { return m_isEyeInputEnabled; }
            set
            {
                m_isEyeInputEnabled = value;
                // Turning input off drops focus, countdown, expand view and history; turning it on
                // restores nothing, and the next tick rebuilds the state.
                if (!value)
                {
                    ClearGazeState();
                }
            }
        }

        public void AddClickModeOverrider(IClickModeOverrider overrider) { m_clickModeOverriders.Add(overrider); }
        public void RomoveClickModeOverrider(IClickModeOverrider overrider) { m_clickModeOverriders.Remove(overrider); }
        public void AddEyeGazeClickable(IEyeGazeClickable clickable) { m_eyeGazeClickables.Add(clickable); }
        public void RomovEyeGazeClickable(IEyeGazeClickable clickable) { m_eyeGazeClickables.Remove(clickable); }
        public void AddExpandDataProvider(IExpandDataProvider provider) { m_expandDataProviders.Add(provider); }

        public void RomoveExpandDataProvider(IExpandDataProvider provider)
        {
            // Closing first lets DisposeExpandData still reach this provider before it leaves the
            // list.
            if (m_expandData != null && m_expandData.Provider == provider)
            {
                CloseExpandView();
            }
            m_expandDataProviders.Remove(provider);
        }

        /// <summary>
        /// デバイスに接続し、視線の処理を始めます。
        /// </summary>
        /// <param name="device">使うデバイス。None のときはつながっているものを探します。</param>
        /// <param name="owner">視線を処理するディスパッチャーを持つウィンドウ。</param>
        /// <param name="listener">平滑化した視線位置を受け取るもの。</param>
        public void Initialize(EyeGazeDevice device, Window owner, IEyeGazePointListener listener)
        {
            m_device = device;
            m_owner = owner;
            m_listener = listener;
            // One overlay serves the countdown, the expand view and the history trail; ShowOverlay
            // and the tick handler expect it to exist.
            m_overlay = new GazeOverlayWindow();
            this.GazePointHistoryUpdated += m_overlay.EyeGazeClient_GazePointHistoryUpdated;
            // Ticks run on the owner's dispatcher at Input priority, so focus changes and clicks
            // happen on the UI thread; OnDeviceChanged treats a non-null timer as a sign that
            // Initialize has run.
            m_processTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(1000.0 / m_gazeDataProcessFrameRate), DispatcherPriority.Input, ProcessTimer_Tick, owner.Dispatcher);
            // デバイスはウィンドウの OnDeviceChanged が起動後に探させる（接続の通知を受ける記録はその前に登録される）
        }

        public void Uninitialize()
        {
            if (m_processTimer != null)
            {
                m_processTimer.Stop();
                // With the timer gone, later OnDeviceChanged calls do nothing.
                m_processTimer = null;
            }
            DisconnectDevice();
            ClearGazeState();
            if (m_overlay != null)
            {
                this.GazePointHistoryUpdated -= m_overlay.EyeGazeClient_GazePointHistoryUpdated;
                m_overlay.Close();
                m_overlay = null;
            }
        }

        /// <summary>
        /// デバイスが抜き差しされたとき、接続が無ければデバイスを探し直します。
        /// </summary>
        public void OnDeviceChanged()
        {
            // Reconnects only after Initialize, and only when there is no client or it reports
            // Disconnected; a client in any other state is left alone.
            if (m_processTimer != null && (m_client == null || m_client.ConnectionState == ConnectionStates.Disconnected))
            {
                DisconnectDevice();
                ConnectDevice();
            }
        }

        void ConnectDevice()
        {
            // Primary screen size in pixels from GetSystemMetrics, handed to the TM5 and Tobii
            // clients.
            var screenSize = new Size(Win32Imports.GetSystemMetrics(Win32Imports.SystemMetricValues.SM_CXSCREEN), Win32Imports.GetSystemMetrics(Win32Imports.SystemMetricValues.SM_CYSCREEN));
            // With None the three kinds are tried in this order and the first whose Connect
            // returns true is kept; otherwise only the configured device is tried.
            var devices = m_device == EyeGazeDevice.None
                ? new[] { EyeGazeDevice.EyeTribe, EyeGazeDevice.TM5, EyeGazeDevice.Tobii }
                : new[] { m_device };
            foreach (var device in devices)
            {
                EyeGazeDeviceClient client;
                if (device == EyeGazeDevice.EyeTribe)
                {
                    // このマシンの Tracker Server
                    client = new EyeTribeClient("localhost", 6555);
                }
                else if (device == EyeGazeDevice.TM5)
                {
                    client = new TM5Client(screenSize);
                }
                else
                {
                    client = new TobiiClient(screenSize);
                }
                // 接続の通知を受ける側が CurrentClient を見るため、先に持っておく
                m_client = client;
                // Handlers are attached before Connect, so samples and state changes raised while
                // connecting are not lost.
                client.ReportEyeData += Client_ReportEyeData;
                client.ReportConnectionResult += Client_ReportConnectionResult;
                try
                {
                    if (client.Connect())
                    {
                        m_processTimer.Start();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // A throwing Connect is logged and handled like one that returned false.
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
                // Detaches and disconnects the failed client before the next candidate is tried.
                DisconnectDevice();
            }
            // Reached only when every candidate failed; listeners get a Disconnected result raised
            // on this thread.
            this.ReportConnectionResult?.Invoke(this, new ReportConnectionResultEventArgs(ConnectionStates.Disconnected));
        }

        void DisconnectDevice()
        {
            var client = m_client;
            if (client == null)
            {
                return;
            }
            // Handlers come off and m_client is cleared before Disconnect, so notifications raised
            // while disconnecting no longer reach this class.
            client.ReportEyeData -= Client_ReportEyeData;
            client.ReportConnectionResult -= Client_ReportConnectionResult;
            m_client = null;
            // 切れた後でもデバイスの後始末をする
            client.Disconnect();
            // Dropping buffered samples keeps the next device from averaging in points from this
            // one.
            m_averager.Clear();
        }

        void Client_ReportEyeData(object sender, ReportEyeDataEventArgs e)
        {
            // Runs on the device's thread; samples only accumulate here, and the timer tick
            // consumes them.
            m_averager.Add(e.Data);
        }

        void Client_ReportConnectionResult(object sender, ReportConnectionResultEventArgs e)
        {
            if (e.ConnectionState != ConnectionStates.Connected)
            {
                // トラッカーが外れた後の古い視線でクリックし続けない
                m_averager.Clear();
            }
            if (e.ConnectionState == ConnectionStates.Disconnected)
            {
                // 切れたクライアントは UI スレッドで手放す（次のデバイス変更で探し直す）
                m_owner.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The sender check ignores a late Disconnected from a client that has already
                    // been replaced, for example by a reconnect in OnDeviceChanged.
                    if (m_client == sender)
                    {
                        DisconnectDevice();
                        ClearGazeState();
                    }
                }));
            }
            // Forwarded on the thread that raised it, which may be the device thread.
            this.ReportConnectionResult?.Invoke(this, e);
        }

        /// <summary>
        /// 平滑化した視線を1つ処理します。
        /// </summary>
        void ProcessTimer_Tick(object sender, EventArgs e)
        {
            var now = DateTime.Now;
            // Reading the average before the enabled check keeps m_gazePoint current even while
            // input is off.
            m_gazePoint = m_averager.GetAveragePoint();
            if (!m_isEyeInputEnabled)
            {
                return;
            }
            if (m_gazePoint == null)
            {
                // A missing point is handled as looking at nothing, so focus and any countdown
                // end.
                UpdateDwell(null, now);
                return;
            }
            var point = m_gazePoint.Value;
            m_listener?.OnEyeGazePoint(point);

            if (this.GazeDisplayMode)
            {
                m_gazeHistory.Enqueue(Tuple.Create(point, now));
                // Trims entries older than GazeHistoryTime; entries are added in time order, so
                // the oldest are always at the front.
                while (now - m_gazeHistory.Peek().Item2 > GazeOverlayWindow.GazeHistoryTime)
                {
                    m_gazeHistory.Dequeue();
                }
                ShowOverlay();
                this.GazePointHistoryUpdated?.Invoke(this, new GazePointHistoryUpdatedEventArgs(m_gazeHistory.ToArray(), now));
                // Unless EnableEyeInputOnGazeDisplayMode is set, history mode only draws the
                // trail, and no control gets focus or a click.
                if (!this.EnableEyeInputOnGazeDisplayMode)
                {
                    return;
                }
            }
            else if (m_gazeHistory.Count > 0)
            {
                // Leaving history mode clears the queue and the overlay trail once; the Count
                // check keeps this from running on every tick.
                m_gazeHistory.Clear();
                m_overlay.ClearGazeHistory();
            }

            IEyeGazeFocusableControl control = null;
            // While the expand view is open, only its cloned controls count, and HitTestExpandView
            // yields the one under the point.
            if (m_expandData != null)
            {
                // 拡大ビューの外を見たら拡大ビューを閉じる
                if (!m_overlay.HitTestExpandView(point, out control))
                {
                    CloseExpandView();
                }
            }
            // Also true right after the view was closed above, so the same tick falls back to the
            // registered clickables.
            if (m_expandData == null)
            {
                // The first clickable that accepts the point wins, so registration order decides
                // where areas overlap.
                var clickable = m_eyeGazeClickables.FirstOrDefault(c => c.CanClick(point, false));
                if (clickable != null)
                {
                    control = clickable.GetFocusableControl(point);
                }
            }
            UpdateDwell(control, now);
        }

        /// <summary>
        /// 視線フォーカスと注視クリックのカウントダウンを進めます。
        /// </summary>
        void UpdateDwell(IEyeGazeFocusableControl control, DateTime now)
        {
            // A control counts down only if it exists, can be clicked and clicking is not left to
            // a switch; with ClickByMouse, focus still moves but no dwell click fires.
            bool canClick = control != null && !this.ClickByMouse && control.CanClick;
            // チェックボックスやアナログスティックは見続けてもオンとオフを繰り返さない
            switch (m_dwellTimer.Update(control, canClick, now, !(control is System.Windows.Controls.Primitives.ToggleButton)))
            {
                case GazeDwellEvents.FocusChanged:
                    SetFocusedControl(control);
                    break;
                case GazeDwellEvents.Click:
                    PerformClick(m_gazePoint.Value, control);
                    break;
            }

            var progress = m_dwellTimer.GetProgress(now);
            // Bounds are empty when the control cannot be clicked, which also avoids reading them
            // from a null control.
            var bounds = canClick ? control.GazeFocusScreenBounds : Rect.Empty;
            // The countdown is drawn only while the dwell timer reports progress, the setting is
            // on and there are bounds to draw around; otherwise any drawn countdown is hidden.
            if (progress.HasValue && this.ShowGazeControlClickTime && !bounds.IsEmpty)
            {
                ShowOverlay();
                m_overlay.ShowCountDown(bounds, progress.Value, this.GazeTimeCountDownIndicatorType, this.CountDownColor, this.CountDownStrokeColor, this.CountDownOpacity);
            }
            else
            {
                m_overlay?.HideCountDown();
            }
        }

        void SetFocusedControl(IEyeGazeFocusableControl control)
        {
            if (m_focusedControl != null)
            {
                m_focusedControl.IsEyeGazeFocused = false;
            }
            m_focusedControl = control;
            if (control != null)
            {
                control.IsEyeGazeFocused = true;
            }
        }

        /// <summary>
        /// 注視またはスイッチによるクリックです。拡大ビューの中なら元のキーを、虫眼鏡が使える
        /// キーなら拡大ビューを開き、それ以外はその位置をクリックします。
        /// </summary>
        void PerformClick(Point point, IEyeGazeFocusableControl control)
        {
            if (m_expandData != null)
            {
                FrameworkElement element;
                var clone = control as FrameworkElement;
                // Inside the expand view the gazed control is a clone, and the dictionary maps it
                // to the real element; for a 40 x 40 element, its local (20, 20) is turned into
                // the screen point that gets clicked.
                if (clone != null && m_expandData.ExpandElementDictionary != null && m_expandData.ExpandElementDictionary.TryGetValue(clone, out element))
                {
                    var center = element.PointToScreen(new Point(element.ActualWidth / 2, element.ActualHeight / 2));
                    // The view closes before the click is sent; a clone missing from the
                    // dictionary produces no click, and the view stays open.
                    CloseExpandView();
                    InvokeClick(center);
                }
                return;
            }

            if (control != null)
            {
                // The first provider that can expand at this point supplies the data; a null
                // result or Cancel set falls through to a normal click.
                var provider = m_expandDataProviders.FirstOrDefault(p => p.CanExpand(point));
                var data = provider?.ProvideExpandData(point);
                if (data != null && !data.Cancel)
                {
                    // Focus and dwell are reset so the expand view starts its own countdown from
                    // the beginning.
                    SetFocusedControl(null);
                    m_dwellTimer.Reset();
                    m_expandData = data;
                    ShowOverlay();
                    m_overlay.ShowExpandView(data);
                    return;
                }
            }
            InvokeClick(point);
        }

        void InvokeClick(Point point)
        {
            // Defaults to a left single click before the overriders run.
            var button = MouseButtons.Left;
            var clickMode = ClickModes.Click;
            // Overriders run in registration order, each seeing the previous one's result; the
            // array copy keeps the loop valid if an overrider changes the list.
            foreach (var overrider in m_clickModeOverriders.ToArray())
            {
                overrider.OverrideClickMode(ref button, ref clickMode, point);
            }
            // Whether the mode is Scroll is passed, so clickables can accept or decline a scroll;
            // the sound plays only when one takes the click.
            var clickable = m_eyeGazeClickables.FirstOrDefault(c => c.CanInvokeClick(point, clickMode == ClickModes.Scroll));
            if (clickable != null)
            {
                clickable.InvokeClick(button, clickMode, point);
                PlayClickSound();
            }
        }

        void CloseExpandView()
        {
            // Needs an open view, since data is dereferenced; m_expandData is cleared first, so
            // the view already counts as closed while the provider disposes the data.
            var data = m_expandData;
            m_expandData = null;
            SetFocusedControl(null);
            m_dwellTimer.Reset();
            m_overlay?.HideExpandView();
            data.Provider?.DisposeExpandData(data);
        }

        /// <summary>
        /// 外部スイッチが押されたとき、スイッチでクリックする設定なら視線の位置のクリックできるキーをクリックします。
        /// </summary>
        /// <param name="isOuterSwitch">外部スイッチからの入力かどうか。</param>
        public void OnSwitchDown(bool isOuterSwitch)
        {
            // Switch clicks need switch mode, enabled input, a current point and a clickable
            // focused control; that control is the one dwell tracking last set, with no new hit
            // test.
            if (this.ClickByMouse && m_isEyeInputEnabled && m_gazePoint.HasValue && m_focusedControl != null && m_focusedControl.CanClick)
            {
                PerformClick(m_gazePoint.Value, m_focusedControl);
            }
        }

        /// <summary>
        /// 外部スイッチが離されたとき。クリックは押したときに済んでいるので何もしません。
        /// </summary>
        public void OnSwitchUp(bool isOuterSwitch)
        {
        }

        public bool CanCalibrate
        {
            get
            {
                var tobii = m_client as TobiiClient;
                // EyeTribe can calibrate only while connected; Tobii only when its settings app
                // can be launched.
                return (m_client is EyeTribeClient && m_client.ConnectionState == ConnectionStates.Connected)
                    || (tobii != null && tobii.CanLaunchEyeTrackingSettings);
            }
        }

        /// <summary>
        /// キャリブレーションを行います。EyeTribe はキャリブレーション ウィンドウを、Tobii は設定アプリケーションを使います。
        /// その間は視線入力を止めます。
        /// </summary>
        public async void CalibrateEyeDevice()
        {
            // The saved state is restored when the calibration window closes, so input is not
            // forced on afterwards.
            bool isEyeInputEnabled = this.IsEyeInputEnabled;
            var eyeTribe = m_client as EyeTribeClient;
            var tobii = m_client as TobiiClient;
            // The null check prevents a second EyeTribe calibration window; input stays off until
            // the open one closes.
            if (eyeTribe != null && m_calibrationWindow == null)
            {
                this.IsEyeInputEnabled = false;
                m_calibrationWindow = new CalibrationWindow(eyeTribe);
                m_calibrationWindow.Closed += (sender, e) =>
                {
                    m_calibrationWindow = null;
                    this.IsEyeInputEnabled = isEyeInputEnabled;
                };
                m_calibrationWindow.Show();
            }
            else if (tobii != null)
            {
                (m_owner as CustomKeyboardWindow)?.LaunchTobiiSettingApp();
            }
        }

        void ClearGazeState()
        {
            if (m_expandData != null)
            {
                CloseExpandView();
            }
            // The expand view closes first, which also resets focus and dwell; the overlay calls
            // allow a null overlay before Initialize or after Uninitialize.
            SetFocusedControl(null);
            m_dwellTimer.Reset();
            m_gazeHistory.Clear();
            m_overlay?.HideCountDown();
            m_overlay?.ClearGazeHistory();
        }

        void ShowOverlay()
        {
            // Needs m_overlay to exist, so it is reached only on paths that run after Initialize.
            if (!m_overlay.IsVisible)
            {
                m_overlay.Show();
            }
        }

        /// <summary>
        /// クリック音を鳴らします。音は短く減衰する音を音量に合わせて作ります。
        /// </summary>
        void PlayClickSound()
        {
            if (!this.RingClickSE)
            {
                return;
            }
            try
            {
                // The wave is rebuilt only when the volume setting has changed since the last
                // build; Load reads the stream before the first Play.
                if (m_clickSound == null || m_clickSoundVolume != this.ClickSEVolume)
                {
                    m_clickSoundVolume = this.ClickSEVolume;
                    m_clickSound = new SoundPlayer(CreateClickWave(m_clickSoundVolume));
                    m_clickSound.Load();
                }
                m_clickSound.Play();
            }
            catch (Exception ex)
            {
                // Playback errors are logged, and the click itself has already been delivered.
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }
        }

        static Stream CreateClickWave(double volume)
        {
            const int sampleRate = 22050;
            // 22050 / 25 = 882 samples, which is 40 ms of mono 16-bit PCM, or 1764 data bytes.
            const int sampleCount = sampleRate / 25;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // RIFF WAVE header: chunk size 36 + 1764 = 1800, then a 16-byte fmt chunk with PCM
            // format 1, 1 channel, 22050 Hz, 44100 bytes per second, block align 2 and 16 bits,
            // then the data chunk size.
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + sampleCount * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(sampleRate);
            writer.Write(sampleRate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(sampleCount * 2);
            for (int i = 0; i < sampleCount; i++)
            {
                double t = (double)i / sampleRate;
                // A 1500 Hz sine that decays with an 8 ms time constant; at the last sample (t
                // about 0.04 s) the envelope is e^-5, about 0.7 percent. Volume is clamped to 0 to
                // 1 and scales the peak up to short.MaxValue.
                writer.Write((short)(Math.Sin(2 * Math.PI * 1500 * t) * Math.Exp(-t / 0.008) * Math.Max(0, Math.Min(1, volume)) * short.MaxValue));
            }
            // Rewinding lets SoundPlayer read the wave from its start.
            stream.Position = 0;
            return stream;
        }
    }
}
