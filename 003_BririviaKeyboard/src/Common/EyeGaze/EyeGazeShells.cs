// Compile shells of the eye-gaze types; replaced by the eye-gaze issue (8).
// Signatures follow /work/contract-eyegaze.md; bodies do nothing and return defaults.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    public class EyeGazeClient
    {
        public static EyeGazeClient Instance { get; } = new EyeGazeClient();

        public int GazeDataProcessFrameRate { get; set; }
        public int AverageGazePoints { get; set; }
        public int GazeTimeCountDownIndicatorType { get; set; }
        public bool ShowGazeControlClickTime { get; set; }
        public bool ClickByMouse { get; set; }
        public bool RingClickSE { get; set; }
        public double ClickSEVolume { get; set; }
        public Color CountDownColor { get; set; }
        public Color CountDownStrokeColor { get; set; }
        public double CountDownOpacity { get; set; }
        public bool MouseOperationMode { get; set; }
        public bool IsMouseOperationEnabled { get; set; }
        public bool ExpandClickMouseOperationMode { get; set; }
        public bool GazeDisplayMode { get; set; }
        public double GazeCircleSize { get; set; }
        public bool EnableEyeInputOnGazeDisplayMode { get; set; }
        public int GazeControlClickTime { get; set; }
        public int GazeControlRepeatClickTime { get; set; }
        public int GazeControlClickStartTime { get; set; }

        public void Initialize(EyeGazeDevice device, Window owner, IEyeGazePointListener listener) { }
        public void Uninitialize() { }
        public bool IsEyeInputEnabled { get; set; }
        public void OnDeviceChanged() { }
        public void OnSwitchDown(bool isMouseClick) { }
        public void OnSwitchUp(bool isMouseClick) { }
        public bool CanCalibrate { get { return false; } }
        public void CalibrateEyeDevice() { }
        public object CurrentClient { get { return null; } }
        internal event EventHandler<ReportConnectionResultEventArgs> ReportConnectionResult;

        public void AddClickModeOverrider(IClickModeOverrider overrider) { }
        public void AddEyeGazeClickable(IEyeGazeClickable clickable) { }
        public void AddExpandDataProvider(IExpandDataProvider provider) { }
        public void RomoveClickModeOverrider(IClickModeOverrider overrider) { }
        public void RomovEyeGazeClickable(IEyeGazeClickable clickable) { }
        public void RomoveExpandDataProvider(IExpandDataProvider provider) { }

        public Point? LastClickPoint { get { return null; } }
        public double ExpandRate { get { return 1.0; } }
    }

    public interface IEyeGazePointListener
    {
        void OnEyeGazePoint(Point screenPoint);
    }

    public enum EyeGazeDevice { None, EyeTribe, TM5, Tobii }

    public enum ConnectionStates { Disconnected, Connecting, Connected }

    public class EyeData
    {
    }

    public class EyePositionData
    {
    }

    public class EyeDetailData
    {
        public double TimeStamp { get; set; }
        public Point? GazePosition { get; set; }
        public Point? FixationPoint { get; set; }
        public EyePositionData EyePosition { get; set; }
    }

    public interface IEyeGazeFocusableControl
    {
        bool IsEyeGazeFocused { get; set; }
        Rect ScreenBounds { get; }
        Rect GazeFocusScreenBounds { get; }
        bool CanClick { get; set; }
        void OnEyeGezeClick();
    }

    public interface IEyeGazeClickable
    {
        bool CanClick(Point point, bool isScrollMode);
        bool CanInvokeClick(Point point, bool isScrollMode);
        IEyeGazeFocusableControl GetFocusableControl(Point point);
        void InvokeClick(MouseButtons button, ClickModes clickMode, Point point);
    }

    public interface IClickModeOverrider
    {
        void OverrideClickMode(ref MouseButtons button, ref ClickModes clickMode, Point point);
    }

    public interface IExpandDataProvider
    {
        bool CanExpand(Point point);
        ExpandData ProvideExpandData(Point point);
        void DisposeExpandData(ExpandData data);
    }

    public class ExpandData
    {
        public bool Cancel { get; set; }
        public double Rate { get; set; }
        public Rect ScreenBounds { get; set; }
        public FrameworkElement ExpandViewElement { get; set; }
        public Point ExpandCenter { get; set; }
        public bool IsEyeGazeFocusableData { get; set; }
        public IDictionary<FrameworkElement, FrameworkElement> ExpandElementDictionary { get; set; }
        public IExpandDataProvider Provider { get; set; }
    }

    public enum MouseButtons { None, Left, Right, Middle }

    public enum ClickModes { None, Click, DoubleClick, Drag, Scroll }

    public class GazePointAdjuster
    {
        public static GazePointAdjuster Instance { get; } = new GazePointAdjuster();
        public void SetCalibrationResult(EyeTribe.CalibrationResultData result, int columns, int rows, Size screenSize) { }
        public Point AdjustGazePoint(Point point) { return point; }
    }
}

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    public enum CalibrationPointState { NoData, Resample, Valid }

    [Flags]
    public enum GazeState { Gaze = 1, Eyes = 2, Presence = 4, Fail = 8, Lost = 16 }

    public class EyeTribeClient
    {
        public event EventHandler<EyeTribeFrameDataReceivedEventArgs> EyeTribeFrameDataReceived;
        public event EventHandler<CalibrationEventArgs> CalibrationStarted;
        public event EventHandler<CalibrationEventArgs> CalibrationPointStarted;
        public event EventHandler<CalibrationEventArgs> CalibrationPointPointed;
        public event EventHandler<CalibrationEventArgs> CalibrationAborted;
        public event EventHandler<CalibrationCompletedEventArgs> CalibrationCompleted;
        public void StartCalibration(int pointCount) { }
        public void StartPointCalibration(int x, int y) { }
        public void PointCalibrationPointed() { }
        public void AbortCalibration() { }
    }
}

namespace Bririvia.Keyboard.Common.EyeGaze.TM5
{
    public class TM5Client
    {
        internal event EventHandler<ReportEyeDetailDataEventArgs> ReportEyeDetailData;
        public void CalculateFixedPoint(bool enabled) { }
        public void SetEyeDetailDataRequired(bool required) { }
    }
}

namespace Bririvia.Keyboard.Common.EyeGaze.Tobii
{
    public class TobiiClient
    {
        public bool CanLaunchEyeTrackingSettings { get { return false; } }
        public Task LaunchEyeTrackingSettings() { return Task.FromResult(0); }
    }
}
