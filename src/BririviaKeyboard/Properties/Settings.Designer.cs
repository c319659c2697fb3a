namespace Bririvia.Keyboard.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedGamePad {
            get {
                return ((string)(this["SelectedGamePad"]));
            }
            set {
                this["SelectedGamePad"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int KeyboardAutoLayout {
            get {
                return ((int)(this["KeyboardAutoLayout"]));
            }
            set {
                this["KeyboardAutoLayout"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0")]
        public global::System.Windows.Point KeyboardPos {
            get {
                return ((global::System.Windows.Point)(this["KeyboardPos"]));
            }
            set {
                this["KeyboardPos"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0")]
        public global::System.Windows.Size KeyboardSize {
            get {
                return ((global::System.Windows.Size)(this["KeyboardSize"]));
            }
            set {
                this["KeyboardSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FitKeyboardToWorkAreaWidth {
            get {
                return ((bool)(this["FitKeyboardToWorkAreaWidth"]));
            }
            set {
                this["FitKeyboardToWorkAreaWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FitKeyboardToWorkAreaHeight {
            get {
                return ((bool)(this["FitKeyboardToWorkAreaHeight"]));
            }
            set {
                this["FitKeyboardToWorkAreaHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double KeyboardOpacity {
            get {
                return ((double)(this["KeyboardOpacity"]));
            }
            set {
                this["KeyboardOpacity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ExpandKeyboard {
            get {
                return ((bool)(this["ExpandKeyboard"]));
            }
            set {
                this["ExpandKeyboard"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FillGazeFocus {
            get {
                return ((bool)(this["FillGazeFocus"]));
            }
            set {
                this["FillGazeFocus"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClickByMouse {
            get {
                return ((bool)(this["ClickByMouse"]));
            }
            set {
                this["ClickByMouse"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int GazeDataProcessFrameRate {
            get {
                return ((int)(this["GazeDataProcessFrameRate"]));
            }
            set {
                this["GazeDataProcessFrameRate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int AverageLevelSliderValue {
            get {
                return ((int)(this["AverageLevelSliderValue"]));
            }
            set {
                this["AverageLevelSliderValue"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CountDownIndicatorType {
            get {
                return ((int)(this["CountDownIndicatorType"]));
            }
            set {
                this["CountDownIndicatorType"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowGazeTimeOnGazeControl {
            get {
                return ((bool)(this["ShowGazeTimeOnGazeControl"]));
            }
            set {
                this["ShowGazeTimeOnGazeControl"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RingClickSE {
            get {
                return ((bool)(this["RingClickSE"]));
            }
            set {
                this["RingClickSE"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double ClickSEVolume {
            get {
                return ((double)(this["ClickSEVolume"]));
            }
            set {
                this["ClickSEVolume"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GazeTimeCountDownColorIndex {
            get {
                return ((int)(this["GazeTimeCountDownColorIndex"]));
            }
            set {
                this["GazeTimeCountDownColorIndex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double GazeTimeCountDownOpacity {
            get {
                return ((double)(this["GazeTimeCountDownOpacity"]));
            }
            set {
                this["GazeTimeCountDownOpacity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowGazeHistory {
            get {
                return ((bool)(this["ShowGazeHistory"]));
            }
            set {
                this["ShowGazeHistory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public double GazeHistoryCircleSize {
            get {
                return ((double)(this["GazeHistoryCircleSize"]));
            }
            set {
                this["GazeHistoryCircleSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int KeyboardGazeTimeSliderValue {
            get {
                return ((int)(this["KeyboardGazeTimeSliderValue"]));
            }
            set {
                this["KeyboardGazeTimeSliderValue"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int KeyboardGazeRepeatTimeSliderValue {
            get {
                return ((int)(this["KeyboardGazeRepeatTimeSliderValue"]));
            }
            set {
                this["KeyboardGazeRepeatTimeSliderValue"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300")]
        public int KeyboardGazeStartTime {
            get {
                return ((int)(this["KeyboardGazeStartTime"]));
            }
            set {
                this["KeyboardGazeStartTime"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DesktopRecordStartKey {
            get {
                return ((int)(this["DesktopRecordStartKey"]));
            }
            set {
                this["DesktopRecordStartKey"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RecordCancelKey {
            get {
                return ((int)(this["RecordCancelKey"]));
            }
            set {
                this["RecordCancelKey"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableGazeRecording {
            get {
                return ((bool)(this["EnableGazeRecording"]));
            }
            set {
                this["EnableGazeRecording"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CaptureCamera {
            get {
                return ((bool)(this["CaptureCamera"]));
            }
            set {
                this["CaptureCamera"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedCameraID {
            get {
                return ((string)(this["SelectedCameraID"]));
            }
            set {
                this["SelectedCameraID"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CountDownBeforeRecording {
            get {
                return ((bool)(this["CountDownBeforeRecording"]));
            }
            set {
                this["CountDownBeforeRecording"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int RecordingStartCountDownTime {
            get {
                return ((int)(this["RecordingStartCountDownTime"]));
            }
            set {
                this["RecordingStartCountDownTime"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public int PrepareCameraTimeout {
            get {
                return ((int)(this["PrepareCameraTimeout"]));
            }
            set {
                this["PrepareCameraTimeout"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int DesktopCaptureSpan {
            get {
                return ((int)(this["DesktopCaptureSpan"]));
            }
            set {
                this["DesktopCaptureSpan"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int DesktopCaptureSize {
            get {
                return ((int)(this["DesktopCaptureSize"]));
            }
            set {
                this["DesktopCaptureSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        public int DesktopCaptureQuality {
            get {
                return ((int)(this["DesktopCaptureQuality"]));
            }
            set {
                this["DesktopCaptureQuality"] = value;
            }
        }
    }
}
