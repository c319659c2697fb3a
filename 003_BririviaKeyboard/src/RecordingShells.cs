// Compile shells of the gaze-recording types; replaced by the recording issue (9).
using System;
using System.Collections.Generic;
using System.Windows;
using Bririvia.Keyboard.Common.EyeGaze;

namespace Bririvia.Keyboard.EyeConRCData
{
    // Shell: filled by issue 9.
    public class RecordSummary
    {
        public DateTime RecordTime { get; set; }
        public bool VideoRecorded { get; set; }
    }

    // Shell: filled by issue 9.
    public class SlideDataBase
    {
        public double DisplayTime { get; set; }
    }

    // Shell: filled by issue 9.
    public class ImageSlideData : SlideDataBase
    {
        public string InternalPath { get; set; }
    }

    // Shell: filled by issue 9.
    public class ProjectData
    {
        public ProjectTypes Type { get; set; }
        public int ProjectVersion { get; set; }
        public List<RecordSummary> RecordSummaryList { get; } = new List<RecordSummary>();
        public List<SlideDataBase> SlideList { get; } = new List<SlideDataBase>();
        public static ProjectData LoadProject(string path) { return new ProjectData(); }
        public static void Save(string path, ProjectData project) { }
        public static void SaveRecordSummaries(string path, List<RecordSummary> summaries) { }
        public static void SaveRecordedSlideList(string path, List<SlideDataBase> slides) { }
    }

    // Shell: filled by issue 9.
    public class GazePointLog
    {
        internal static GazePointLog Create(Point? point, double time) { return new GazePointLog(); }
    }

    // Shell: filled by issue 9.
    public class FixedPointLog
    {
        internal static FixedPointLog Create(Point? point, double time) { return new FixedPointLog(); }
    }

    // Shell: filled by issue 9.
    public class EyePositionLog
    {
        internal static EyePositionLog Create(EyePositionData position, double time) { return new EyePositionLog(); }
    }

    // Shell: filled by issue 9.
    public class EyeGazeLogData
    {
        public DateTime LogDateTime { get; set; }
        public Size DisplayResolution { get; set; }
        public List<GazePointLog> GazePointLogs { get; } = new List<GazePointLog>();
        public List<FixedPointLog> FixedPointLogs { get; } = new List<FixedPointLog>();
        public List<EyePositionLog> EyePositionLogs { get; } = new List<EyePositionLog>();
        public static void Save(string path, EyeGazeLogData data) { }
    }
}

namespace Bririvia.Keyboard
{
    // Shell: filled by issue 9.
    public partial class PreparingCameraWindow : Window
    {
        public event EventHandler CountDownCompleted;
        public void ShowWithPrepareringCameraMessage() { }
        public void ShowWithCountDown(int seconds) { }
        public void CountDown(int seconds) { }
    }
}

namespace Bririvia.Keyboard.Common
{
    // Shell: filled by issue 9.
    public static class AppHelper
    {
        public static IList<Tuple<string, string>> FilterIgnoreCamera(IList<Tuple<string, string>> cameras) { return cameras; }
        public static Tuple<string, string> SelectCamera(IList<Tuple<string, string>> cameras, string cameraID) { return null; }
    }

    // Shell: filled by issue 9.
    public static class ScreenCapture
    {
        public static System.Drawing.Bitmap CaptureScreen(Point position, Size size) { return null; }
    }

    public static partial class MiscHelper
    {
        // Shell: filled by issue 9.
        public static void SaveImage(string path, System.Drawing.Bitmap image, int size, int quality) { }
    }
}
