/*
 * Exercises the shared VideoCapturer singleton on real hardware: one test runs initialize,
 * prepare, start and stop in that order and checks the output file remains, while the other checks
 * that an unknown camera id throws a COMException and creates no file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using MFCapture;
using Xunit;

namespace Bririvia.Tests
{
    public class VideoCapturerTests
    {
        [Fact]
        public void RecordingSequenceLeavesTheFile()
        {
            var capturer = VideoCapturer.Instance;
            // Requires at least one camera; Item2 of the first entry is the camera id passed
            // below.
            var camera = capturer.GetCameraList()[0];
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wmv");
            int completed = 0;
            EventHandler handler = (s, e) => completed++;
            capturer.PrepareRecordingCompleted += handler;
            try
            {
                capturer.InitializeRecording(camera.Item2, file);
                capturer.PrepareRecording();
                // The handler must already have run by the time PrepareRecording returns.
                Assert.Equal(1, completed);
                capturer.StartRecording();
                Assert.Equal(0, capturer.StopRecording());
            }
            finally
            {
                // Unsubscribing in finally keeps the singleton from holding this handler in later
                // tests.
                capturer.PrepareRecordingCompleted -= handler;
            }
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void UnknownCameraIsRefused()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wmv");
            Assert.Throws<COMException>(() => VideoCapturer.Instance.InitializeRecording("no-such-camera", file));
            Assert.False(File.Exists(file));
        }
    }
}
