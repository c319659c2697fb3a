/*
 * Connects the keyboard window to its input devices and helper windows. Settings are pushed into
 * the shared eye-gaze client before it is initialized. Each device change opens or drops the USB
 * IO board and decides whether a polling timer runs. That timer reads the board switch and gamepad
 * buttons, then hands changes to the dispatcher, which routes them to game handlers or to eye-gaze
 * switch events. Global shortcut keys calibrate, open settings, toggle eye input or minimize. A
 * separate minimize window stands in for the hidden keyboard, and the keyboard comes back when
 * that window closes, unless the main window is itself closing.
 */
namespace Bririvia.Keyboard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Xml.Serialization;
    using Bririvia.Keyboard.Common;
    using Bririvia.Keyboard.Common.EyeGaze;
    using Bririvia.Keyboard.Properties;
    using Bririvia.Game;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// CustomKeyboardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomKeyboardWindow : KeyboardWindowBase, INotifyPropertyChanged, IEyeGazePointListener
    {
        /// <summary>
        /// All client properties are set before Initialize is called at the end, so initialization
        /// sees the configured values. Mouse operation mode, mouse operation enablement and
        /// expand-click mode are fixed here rather than read from settings.
        /// </summary>
        private void InitializeEyeGazeClient()
        {
            EyeGazeClient.Instance.GazeDataProcessFrameRate = Settings.Default.GazeDataProcessFrameRate;
            EyeGazeClient.Instance.AverageGazePoints = Settings.Default.AverageLevelSliderValue;

            EyeGazeClient.Instance.GazeTimeCountDownIndicatorType = Settings.Default.CountDownIndicatorType;

            EyeGazeClient.Instance.ShowGazeControlClickTime = Settings.Default.ShowGazeTimeOnGazeControl;

            EyeGazeClient.Instance.ClickByMouse = Settings.Default.ClickByMouse;

            EyeGazeClient.Instance.RingClickSE = Settings.Default.RingClickSE;
            EyeGazeClient.Instance.ClickSEVolume = Settings.Default.ClickSEVolume;

            // The fill and stroke colors both come from the same color index setting, so they
            // always change together.
            EyeGazeClient.Instance.CountDownColor = SettingWindow.GetGazeTimeCountDownColor(Settings.Default.GazeTimeCountDownColorIndex);
            EyeGazeClient.Instance.CountDownStrokeColor = SettingWindow.GetCountDownStrokeColor(Settings.Default.GazeTimeCountDownColorIndex);

            EyeGazeClient.Instance.CountDownOpacity = Settings.Default.GazeTimeCountDownOpacity;

            EyeGazeClient.Instance.MouseOperationMode = false;
            EyeGazeClient.Instance.IsMouseOperationEnabled = true;
            EyeGazeClient.Instance.ExpandClickMouseOperationMode = true;

            EyeGazeClient.Instance.GazeDisplayMode = Settings.Default.ShowGazeHistory;
            EyeGazeClient.Instance.GazeCircleSize = Settings.Default.GazeHistoryCircleSize;
            EyeGazeClient.Instance.EnableEyeInputOnGazeDisplayMode = true;

            EyeGazeClient.Instance.GazeControlClickTime = Settings.Default.KeyboardGazeTimeSliderValue;
            EyeGazeClient.Instance.GazeControlRepeatClickTime = Settings.Default.KeyboardGazeRepeatTimeSliderValue;
            EyeGazeClient.Instance.GazeControlClickStartTime = Settings.Default.KeyboardGazeStartTime;

            // This goes through the property below, which raises PropertyChanged only if the
            // client's current value differs from true.
            this.IsEyeInputEnabled = true;

            // Initialization starts with EyeGazeDevice.None, and this window is passed for both
            // object parameters.
            EyeGazeClient.Instance.Initialize(EyeGazeDevice.None, this, this);
        }

        private void UninitializeEyeGazeClient()
        {
            EyeGazeClient.Instance.Uninitialize();
        }

        /// <summary>
        /// The value lives in the shared client, not in a field. Code that writes
        /// EyeGazeClient.Instance.IsEyeInputEnabled directly, as SetOperationEnebled and
        /// LaunchTobiiSettingApp do, changes this property without raising PropertyChanged.
        /// </summary>
        public bool IsEyeInputEnabled
        {
            get { return EyeGazeClient.Instance.IsEyeInputEnabled; }
            set
            {
                if (EyeGazeClient.Instance.IsEyeInputEnabled != value)
                {
                    EyeGazeClient.Instance.IsEyeInputEnabled = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("IsEyeInputEnabled"));
                }
            }
        }

        /// <summary>
        /// Keeps m_usbIoClient in step with the hardware on each device change. With no board held,
        /// an open is tried. Otherwise the held board is checked and dropped if it reports
        /// disconnected.
        /// </summary>
        protected override void OnDeviceChanged()
        {
            if (m_usbIoClient == null)
            {
                // Open USB IO Board
                try
                {
                    UsbIoClient usbIoClient = new UsbIoClient();
                    usbIoClient.Open();
                    // The field is set only after Open succeeds. A failed open leaves it null, and
                    // the open is tried again on the next device change.
                    m_usbIoClient = usbIoClient;
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Information, 0, ex.ToString());
                }
            }
            else
            {
                bool isConnected = false;
                try
                {
                    // An exception here leaves isConnected false, so a board that cannot be
                    // queried is closed and released just like a disconnected one.
                    isConnected = m_usbIoClient.IsConnected();
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }

                if (!isConnected)
                {
                    m_usbIoClient.Close();
                    m_usbIoClient = null;
                }
            }

            // The timer decision depends on whether m_usbIoClient is null, so it must be
            // recomputed after the board state above has changed.
            this.UpdateOuterSwitchCheckTimerState();

            // The eye-gaze client is notified later, at Background priority. The base handler,
            // called synchronously on the next line, therefore runs first.
            this.Dispatcher.BeginInvoke(new Action(() => { EyeGazeClient.Instance.OnDeviceChanged(); }), DispatcherPriority.Background, null);

            base.OnDeviceChanged();
        }

        /// <summary>
        /// Runs the polling timer only when some feature consumes switch input and a device exists
        /// to poll. Example: ClickByMouse on, no combo shortcut, no switch key and a board open
        /// gives checkOuterSwitch true and m_isSwitchInputEnabled true, so the timer starts. The
        /// same settings with no board reach Stop.
        /// </summary>
        internal void UpdateOuterSwitchCheckTimerState()
        {
            bool checkOuterSwitch = false;
            if (this.IsGameComboShortcutExisting)
            {
                try
                {
                    // Check Xinput Gamepad
                    Win32Imports.JOYINFO joyInfo = new Win32Imports.JOYINFO();
                    Win32Imports.JOYINFOEX joyInfoEx = new Win32Imports.JOYINFOEX();
                    // joyGetPosEx needs dwSize set to the structure size before the call. Success
                    // of either query alone counts as a gamepad being present.
                    joyInfoEx.dwSize = (uint)Marshal.SizeOf(typeof(Win32Imports.JOYINFOEX));
                    if (Win32Imports.joyGetPos(Win32Imports.JOYSTICKID1, ref joyInfo) == Win32Imports.JOYERR_NOERROR
                        || Win32Imports.joyGetPosEx(Win32Imports.JOYSTICKID1, ref joyInfoEx) == Win32Imports.JOYERR_NOERROR)
                    {
                        // Game PAD exist.
                        checkOuterSwitch = true;
                    }
                    GC.KeepAlive(joyInfo);
                    GC.KeepAlive(joyInfoEx);
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
            }

            if (!checkOuterSwitch)
            {
                // The USB board is only a reason to poll when it is open and either the game
                // switch key or mouse-click input would use it.
                if (this.IsGameSwitchKeyExisting || Settings.Default.ClickByMouse)
                {
                    if (m_usbIoClient != null)
                    {
                        checkOuterSwitch = true;
                    }
                }
            }

            // This is refreshed on every call, even with no timer, because the timer callback
            // reads it when deciding whether to raise eye-gaze switch events.
            m_isSwitchInputEnabled = Settings.Default.ClickByMouse; // マウス入力有効の場合

            if (m_outerSwitchCheckTimer != null)
            {
                // Only this path starts the timer. Every other combination, including a gamepad
                // found while no feature needs polling, falls through to Stop.
                if (m_isSwitchInputEnabled || this.IsGameComboShortcutExisting || this.IsGameSwitchKeyExisting)
                {
                    if (checkOuterSwitch)
                    {
                        m_outerSwitchCheckTimer.Start();
                        return;
                    }
                }
            }

            if (m_outerSwitchCheckTimer != null)
            {
                m_outerSwitchCheckTimer.Stop();
            }
        }

        /// <summary>
        /// Device reads happen in this callback, and comparison and event dispatch happen on the
        /// dispatcher thread. The Enabled check skips a tick that fires after Stop. The Interlocked
        /// flag makes a tick that arrives while another is still reading return immediately instead
        /// of overlapping it.
        /// </summary>
        private void OuterSwitchCheckTimer_Elapsed(object sender, EventArgs e)
        {
            if (m_outerSwitchCheckTimer.Enabled && Interlocked.Exchange(ref m_outerSwitchChecking, 1) == 0)
            {
                try
                {
                    // Any read failure leaves this false, so an unreadable board looks like a
                    // released switch.
                    bool switchBoxPressed = false;
                    if (Settings.Default.ClickByMouse || this.IsGameSwitchKeyExisting)
                    {
                        // USB IO Board スイッチ状態取得
                        try
                        {
                            if (m_usbIoClient != null)
                            {
                                switchBoxPressed = m_usbIoClient.GetSwitchState();
                            }
                        }
                        catch (Exception ex)
                        {
                            ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                        }
                    }

                    // joyGetPos is tried first, and joyGetPosEx only if it fails. When neither
                    // succeeds the state stays 0, meaning no buttons pressed.
                    uint joyButtonState = 0;
                    if (this.IsGameComboShortcutExisting)
                    {
                        try
                        {
                            // Check Xinput Gamepad
                            Win32Imports.JOYINFO joyInfo = new Win32Imports.JOYINFO();
                            Win32Imports.JOYINFOEX joyInfoEx = new Win32Imports.JOYINFOEX();
                            joyInfoEx.dwSize = (uint)Marshal.SizeOf(typeof(Win32Imports.JOYINFOEX));
                            if (Win32Imports.joyGetPos(Win32Imports.JOYSTICKID1, ref joyInfo) == Win32Imports.JOYERR_NOERROR)
                            {
                                // gamePad exist.
                                joyButtonState = joyInfo.dwButtons;
                            }
                            else if (Win32Imports.joyGetPosEx(Win32Imports.JOYSTICKID1, ref joyInfoEx) == Win32Imports.JOYERR_NOERROR)
                            {
                                // gamePad exist.
                                joyButtonState = joyInfoEx.dwButtons;
                            }
                            GC.KeepAlive(joyInfo);
                            GC.KeepAlive(joyInfoEx);
                        }
                        catch (Exception ex)
                        {
                            ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                        }
                    }

                    // The lambda captures this tick's readings. Comparing with
                    // m_usbIoSwitchPressed on the dispatcher thread means only press and release
                    // edges produce switch events.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (switchBoxPressed != m_usbIoSwitchPressed)
                        {
                            m_usbIoSwitchPressed = switchBoxPressed;

                            // The game switch handler gets first refusal. When it returns true,
                            // the eye-gaze client receives no down or up for that edge. Example: a
                            // press with the switch key present, handled false and mouse-click
                            // input on calls OnSwitchDown(true).
                            bool handled = false;
                            if (this.IsGameSwitchKeyExisting)
                            {
                                handled = this.OnSwitchStateChanged(m_usbIoSwitchPressed);
                            }

                            if (m_isSwitchInputEnabled && !handled)
                            {
                                if (m_usbIoSwitchPressed)
                                {
                                    EyeGazeClient.Instance.OnSwitchDown(true);
                                }
                                else
                                {
                                    EyeGazeClient.Instance.OnSwitchUp(true);
                                }
                            }
                        }

                        // Gamepad buttons are forwarded on every tick, changed or not, so
                        // OnGamePadButtonStateChanged receives repeated identical states.
                        if (this.IsGameComboShortcutExisting)
                        {
                            this.OnGamePadButtonStateChanged(joyButtonState);
                        }
                    }), DispatcherPriority.Normal);
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }

                // The flag is cleared once the work has been queued, not when the queued lambda
                // runs. The catch above guarantees this line is reached after any exception.
                Interlocked.Exchange(ref m_outerSwitchChecking, 0);
            }
        }

        private void RegisterShortcutKey()
        {
            // The delegate is stored in a field so it stays referenced for as long as the hook is
            // registered, instead of being a temporary.
            m_shortcutKeyCallback = this.OnShortcutKeyPressed;
            byte extendedKey = 3;
            SetShortcutKeyHook(m_shortcutKeyCallback, extendedKey);
        }

        private void UnregisterShortcutKey()
        {
            ReleaseShortcutKeyHook();
        }

        /// <summary>
        /// Converts the hooked virtual key to a WPF Key and acts on F1, 1 or NumPad1, F3 and F4.
        /// Any other key is ignored.
        /// </summary>
        private void OnShortcutKeyPressed(int vk)
        {
            Key key = KeyInterop.KeyFromVirtualKey(vk);
            switch (key)
            {
                case Key.F1:
                    if (EyeGazeClient.Instance.CanCalibrate)
                    {
                        try
                        {
                            EyeGazeClient.Instance.CalibrateEyeDevice();
                        }
                        catch (Exception ex)
                        {
                            ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                        }
                    }
                    break;

                case Key.D1:
                case Key.NumPad1:

                    // Eye input is turned off while settings are open. SettingWindow_Closed turns
                    // it back on.
                    this.IsEyeInputEnabled = false;
                    this.ShowSettingWindow();

                    break;

                case Key.F3:
                    {
                        this.IsEyeInputEnabled = !this.IsEyeInputEnabled;

                        break;
                    }
                case Key.F4:
                    {
                        // F4 toggles: it restores through the same handler the minimize window's
                        // Normalize event uses, or else minimizes.
                        if (m_minimized)
                        {
                            this.MinimizeWindow_Normalize(this, EventArgs.Empty);
                        }
                        else
                        {
                            this.Minimize();
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Allows at most one settings window. It is owned by the keyboard window, and the
        /// reference is cleared in its Closed handler.
        /// </summary>
        private void ShowSettingWindow()
        {
            if (m_settingWindow == null)
            {
                m_settingWindow = new SettingWindow(this);

                m_settingWindow.Owner = this;
                m_settingWindow.Closed += this.SettingWindow_Closed;

                m_settingWindow.Show();
            }
        }

        private void SettingWindow_Closed(object sender, EventArgs e)
        {
            if (m_settingWindow != null)
            {
                m_settingWindow.Closed -= this.SettingWindow_Closed;
                m_settingWindow = null;

                // Eye input is set to true on close whatever its value was before the settings
                // window opened.
                this.IsEyeInputEnabled = true;
            }
        }

        private void NotifyRingClickSESettingChanged()
        {
            if (m_settingWindow != null)
            {
                m_settingWindow.NotifyRingClickSESettingChanged();
            }
        }

        /// <summary>
        /// Saves the eye-input state when operation is disabled and writes it back on enable. It
        /// writes the client directly, so IsEyeInputEnabled raises no PropertyChanged here.
        /// </summary>
        internal void SetOperationEnebled(bool isEnabled)
        {
            this.IsEnabled = isEnabled;
            if (!this.IsEnabled)
            {
                m_isEyeInputEnabledBeforeOperationDisabled = EyeGazeClient.Instance.IsEyeInputEnabled;
                EyeGazeClient.Instance.IsEyeInputEnabled = false;
            }
            else
            {
                EyeGazeClient.Instance.IsEyeInputEnabled = m_isEyeInputEnabledBeforeOperationDisabled;
            }
        }

        /// <summary>
        /// Only this path marks the window as minimized. MinimizeCore alone, as used by the
        /// settings helpers below, shows the minimize window without setting m_minimized.
        /// </summary>
        private void Minimize()
        {
            this.MinimizeCore();
            m_minimized = true;
        }

        private void MinimizeCore()
        {
            // The minimize window is created once and reused. Its three handlers are detached in
            // MinimizeWindow_Closed.
            if (m_minimizeWindow == null)
            {
                m_minimizeWindow = new MinimizeWindow();
                m_minimizeWindow.Normalize += this.MinimizeWindow_Normalize;
                m_minimizeWindow.SourceInitialized += this.MinimizeWindow_SourceInitialized;
                m_minimizeWindow.Closed += this.MinimizeWindow_Closed;
                m_minimizeWindow.Show();
            }
            if (m_currentAnalogStick != null)
            {
                // Gaze no longer moves the stick while the keyboard is hidden, so it is let go.
                m_currentAnalogStick.IsChecked = false;
            }
            this.HideKeyboard();
        }

        /// <summary>
        /// Queued at Render priority so it runs after the minimize window's source exists.
        /// SetWindowPos with the settings window's handle as the insert-after window places the
        /// minimize window directly below the settings window, without moving, resizing or
        /// activating it.
        /// </summary>
        private void MinimizeWindow_SourceInitialized(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (m_settingWindow != null)
                {
                    WindowInteropHelper settingWindowHelper = new WindowInteropHelper(m_settingWindow);
                    WindowInteropHelper minimizeWindowHelper = new WindowInteropHelper(m_minimizeWindow);
                    Win32Imports.SetWindowPos(minimizeWindowHelper.Handle, settingWindowHelper.Handle, 0, 0, 0, 0,
                        Win32Imports.SWP_NOACTIVATE | Win32Imports.SWP_NOMOVE | Win32Imports.SWP_NOSIZE);
                }
            }), DispatcherPriority.Render);

        }

        /// <summary>
        /// Closes the minimize window while m_minimized stays true. The Closed handler shows the
        /// keyboard, and EndNormalizeOnSetting can then minimize again because the flag is still
        /// set.
        /// </summary>
        internal void NormalizeOnSetting()
        {
            if (m_minimized && m_minimizeWindow != null)
            {
                m_minimizeWindow.Close();
            }
        }

        internal void EndNormalizeOnSetting()
        {
            if (m_minimized)
            {
                this.MinimizeCore();
            }
        }

        /// <summary>
        /// Returns the existing minimize window or creates one, leaving m_minimized unchanged.
        /// EndMinimizeOnSetting closes it again only when the keyboard was not minimized by the
        /// user.
        /// </summary>
        internal MinimizeWindow MinimizeOnSetting()
        {
            if (m_minimizeWindow == null)
            {
                this.MinimizeCore();
            }

            return m_minimizeWindow;
        }

        internal void EndMinimizeOnSetting()
        {
            if (m_minimizeWindow != null && !m_minimized)
            {
                m_minimizeWindow.Close();
            }
        }

        /// <summary>
        /// Close raises Closed, whose handler clears m_minimizeWindow and shows the keyboard.
        /// m_minimized is cleared afterwards.
        /// </summary>
        private void MinimizeWindow_Normalize(object sender, EventArgs e)
        {
            if (m_minimizeWindow != null)
            {
                m_minimizeWindow.Close();
                m_minimized = false;
            }
        }

        /// <summary>
        /// Detaches all three handlers and drops the reference, so the next MinimizeCore creates a
        /// new window. The keyboard is not reshown while the main window is closing.
        /// </summary>
        private void MinimizeWindow_Closed(object sender, EventArgs e)
        {
            m_minimizeWindow.Normalize -= this.MinimizeWindow_Normalize;
            m_minimizeWindow.Closed -= this.MinimizeWindow_Closed;
            m_minimizeWindow.SourceInitialized -= this.MinimizeWindow_SourceInitialized;
            m_minimizeWindow = null;

            if (!m_closing)
            {
                this.ShowKeyboard();
            }
        }

        private void InitializeEyeGazeRecorder()
        {
            // A zero key setting is treated as unset and replaced with a fixed default before the
            // recorder is initialized.
            if (Settings.Default.DesktopRecordStartKey == 0)
            {
                Settings.Default.DesktopRecordStartKey = 119;
            }
            if (Settings.Default.RecordCancelKey == 0)
            {
                Settings.Default.RecordCancelKey = 13;
            }

            // The recorder is given the window and dispatcher before Initialize. Recording is
            // enabled only if the setting asks for it.
            EyeGazeRecorder.Instance.MainWindow = this;
            EyeGazeRecorder.Instance.Dispatcher = this.Dispatcher;
            EyeGazeRecorder.Instance.Initialize();

            if (Settings.Default.EnableGazeRecording)
            {
                EyeGazeRecorder.Instance.EnableRecording();
            }
        }

        private void UninitializeEyeGazeRecorder()
        {
            // Recording is disabled before the recorder is uninitialized.
            EyeGazeRecorder.Instance.DisableRecording();
            EyeGazeRecorder.Instance.Uninitialize();
        }

        /// <summary>
        /// Acts only when the current client is that client type and reports it can launch its
        /// settings app. Windows are pushed down so the app is visible, then raised after the
        /// awaited launch. The saved eye-input state is written back whatever the launch changed.
        /// As an async void method, its exceptions do not reach the caller.
        /// </summary>
        internal async void LaunchTobiiSettingApp()
        {
            var client = EyeGazeClient.Instance.CurrentClient as Common.EyeGaze.Tobii.TobiiClient;
            if (client != null && client.CanLaunchEyeTrackingSettings)
            {
                bool isEyeInpuEnabled = EyeGazeClient.Instance.IsEyeInputEnabled;
                this.BringAllWindowBottom();

                await client.LaunchEyeTrackingSettings();

                this.BringAllWindowTop();

                EyeGazeClient.Instance.IsEyeInputEnabled = isEyeInpuEnabled;
            }
        }

        /// <summary>
        /// Owner links are cleared and saved first, since an owned window stays above its owner.
        /// Each window then loses its topmost style and goes to the bottom of the z-order without
        /// being moved, resized or activated.
        /// </summary>
        private void BringAllWindowBottom()
        {
            if (m_ownerWindowDictionary == null)
            {
                m_ownerWindowDictionary = new Dictionary<Window, Window>();
            }

            foreach (var win in System.Windows.Application.Current.Windows)
            {
                var window = win as Window;
                if (window != null)
                {
                    m_ownerWindowDictionary[window] = window.Owner;
                    window.Owner = null;

                    WindowInteropHelper wih = new WindowInteropHelper(window);
                    int exStyle = Win32Imports.GetWindowLong(wih.Handle, Win32Imports.GWL_EXSTYLE);
                    exStyle &= ~Win32Imports.WS_EX_TOPMOST;
                    Win32Imports.SetWindowLong(wih.Handle, Win32Imports.GWL_EXSTYLE, exStyle);

                    Win32Imports.SetWindowPos(wih.Handle, Win32Imports.HWND_BOTTOM, 0, 0, 0, 0,
                        Win32Imports.SWP_NOSIZE | Win32Imports.SWP_NOMOVE | Win32Imports.SWP_NOACTIVATE);
                }
            }
        }

        /// <summary>
        /// Requires a prior BringAllWindowBottom, which creates m_ownerWindowDictionary. Every
        /// application window is made topmost, including any that were not topmost before. Owners
        /// are then restored and the saved map is emptied.
        /// </summary>
        private void BringAllWindowTop()
        {
            foreach (var win in System.Windows.Application.Current.Windows)
            {
                var window = win as Window;
                if (window != null)
                {
                    WindowInteropHelper wih = new WindowInteropHelper(window);
                    int exStyle = Win32Imports.GetWindowLong(wih.Handle, Win32Imports.GWL_EXSTYLE);
                    exStyle |= Win32Imports.WS_EX_TOPMOST;
                    Win32Imports.SetWindowLong(wih.Handle, Win32Imports.GWL_EXSTYLE, exStyle);

                    Win32Imports.SetWindowPos(wih.Handle, Win32Imports.HWND_TOPMOST, 0, 0, 0, 0,
                        Win32Imports.SWP_NOSIZE | Win32Imports.SWP_NOMOVE | Win32Imports.SWP_NOACTIVATE);
                }
            }

            foreach (var ownerEntry in m_ownerWindowDictionary)
            {
                ownerEntry.Key.Owner = ownerEntry.Value;
            }
            m_ownerWindowDictionary.Clear();
        }
    }
}
