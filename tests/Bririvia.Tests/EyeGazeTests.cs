/*
 * Exercises the keyboard's eye-gaze layer: the EyeTribe client against a local TrackerServer over
 * a socket, the TM5 client against the QuickLink2 native library, and the helpers for dwell
 * clicking, gaze averaging and calibration-offset adjustment. Client events arrive on the clients'
 * own threads, so each client test records them in an EventLog and waits on it with Next, which
 * blocks up to the shared Timeout. Handlers are attached before Connect so that no early event is
 * lost. The helper tests instead feed fixed timestamps and points, so their expected values follow
 * from the settings by arithmetic.
 */
extern alias keyboard;

using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using EyeTribeServerStandIn;
using keyboard::Bririvia.Keyboard.Common.EyeGaze;
using keyboard::Bririvia.Keyboard.Common.EyeGaze.EyeTribe;
using keyboard::Bririvia.Keyboard.Common.EyeGaze.TM5;
using Xunit;

namespace Bririvia.Tests
{
    public class EyeGazeTests
    {
        /// <summary>
        /// Upper bound on every wait here; a wait that runs out throws TimeoutException or, with
        /// SpinWait, falls through to a failing assertion.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        /// <summary>Collects the clients' events, raised on their own threads, in order.</summary>
        class EventLog
        {
            /// <summary>
            /// BlockingCollection lets the event threads add and the test thread take without
            /// further locking, and events come out in the order they were added.
            /// </summary>
            readonly BlockingCollection<Tuple<string, object>> m_events = new BlockingCollection<Tuple<string, object>>();

            public void Add(string name, object args) { m_events.Add(Tuple.Create(name, args)); }

            /// <summary>Waits for the next event of that name that passes the filter, skipping others.</summary>
            public T Next<T>(string name, Func<T, bool> filter = null)
            {
                // The deadline is fixed once per call, so skipping many unwanted events still ends
                // within Timeout overall rather than per event.
                var deadline = DateTime.Now + Timeout;
                Tuple<string, object> item;
                // The remaining time is clamped at zero because TryTake rejects negative timeouts
                // other than minus one millisecond; at zero it only takes an event already queued.
                // Events passed over are consumed, so a later Next cannot find them.
                while (m_events.TryTake(out item, deadline - DateTime.Now > TimeSpan.Zero ? deadline - DateTime.Now : TimeSpan.Zero))
                {
                    // The cast runs before the filter, so an event of this name whose payload is
                    // not a T throws InvalidCastException instead of being skipped.
                    if (item.Item1 == name && (filter == null || filter((T)item.Item2)))
                    {
                        return (T)item.Item2;
                    }
                }
                throw new TimeoutException(name);
            }
        }

        /// <summary>
        /// Records every event the client raises under a short name and returns only after a
        /// Connected report; the handlers go on before Connect so that the first reports are not
        /// missed.
        /// </summary>
        static EyeTribeClient ConnectEyeTribe(TrackerServer server, EventLog log)
        {
            var client = new EyeTribeClient("localhost", server.Port);
            client.ReportConnectionResult += (s, e) => log.Add("connection", e.ConnectionState);
            client.ReportEyeData += (s, e) => log.Add("eyedata", e.Data);
            client.EyeTribeFrameDataReceived += (s, e) => log.Add("frame", e.Data);
            client.CalibrationStarted += (s, e) => log.Add("started", e);
            client.CalibrationPointStarted += (s, e) => log.Add("pointstarted", e);
            client.CalibrationPointPointed += (s, e) => log.Add("pointed", e);
            client.CalibrationCompleted += (s, e) => log.Add("completed", e);
            Assert.True(client.Connect());
            // Any earlier connection report with another state is skipped by the filter.
            Assert.Equal(ConnectionStates.Connected, log.Next<ConnectionStates>("connection", s => s == ConnectionStates.Connected));
            return client;
        }

        [Fact]
        public void EyeTribeClient_SetsPushModeKeepsHeartbeatAndReportsPushedFrames()
        {
            // A 500 ms heartbeat keeps the wait for three heartbeats near 1.5 s. The client is
            // given server.Port, not the 0 passed here.
            using (var server = new TrackerServer(0) { HeartbeatInterval = 500 })
            {
                server.Start();
                server.SetGaze(400, 300);
                var log = new EventLog();
                var client = ConnectEyeTribe(server, log);

                var frame = log.Next<EyeGazeData>("frame");
                // State is a flag set; only the Gaze bit is required.
                Assert.True((frame.State & GazeState.Gaze) == GazeState.Gaze);
                Assert.Equal(400, frame.AveragePosition.X);
                // The eye centre is a fraction rather than pixels: 0.4 where the average position
                // is 400.
                Assert.Equal(0.4f, frame.LeftEye.CenterPosition.X);
                var data = log.Next<EyeData>("eyedata");
                Assert.True(data.IsValid);
                Assert.Equal(new Point(400, 300), data.GazePoint);

                // The server drops a client that is silent for two heartbeat intervals: after
                // several intervals the client must still be served.
                SpinWait.SpinUntil(() => server.HeartbeatCount >= 3, Timeout);
                // SpinUntil returns false on timeout instead of throwing, so this assertion is
                // what fails if heartbeats stop.
                Assert.True(server.HeartbeatCount >= 3);
                server.SetGaze(null, null);
                // Valid samples pushed before the gaze was cleared may still be queued; the filter
                // skips them and waits for the first invalid one.
                Assert.False(log.Next<EyeData>("eyedata", d => !d.IsValid).IsValid);
                Assert.Equal(ConnectionStates.Connected, client.ConnectionState);

                client.Disconnect();
                // The state is Disconnected as soon as Disconnect returns, without waiting for an
                // event.
                Assert.Equal(ConnectionStates.Disconnected, client.ConnectionState);
            }
        }

        [Fact]
        public void EyeTribeClient_CalibrationRunEndsInCompletedOnly()
        {
            using (var server = new TrackerServer(0))
            {
                server.Start();
                var log = new EventLog();
                var client = ConnectEyeTribe(server, log);
                int pointedCount = 0;
                // Counts every CalibrationPointPointed raised from now on; handlers run on the
                // client's thread, hence Interlocked.
                client.CalibrationPointPointed += (s, e) => Interlocked.Increment(ref pointedCount);

                // Two points are announced, so the reply for the second point's Pointed call ends
                // the run.
                client.StartCalibration(2);
                Assert.True(log.Next<CalibrationEventArgs>("started").IsSucceeded);
                foreach (var target in new[] { new Point(100, 100), new Point(500, 100) })
                {
                    // The gaze sits 6 px right of and 8 px below each target, an error of sqrt(36
                    // + 64) = 10 px that the result reports for the second point.
                    server.SetGaze(target.X + 6, target.Y + 8);
                    client.StartPointCalibration((int)target.X, (int)target.Y);
                    Assert.True(log.Next<CalibrationEventArgs>("pointstarted").IsSucceeded);
                    client.PointCalibrationPointed();
                    // Only the first point gets a pointed event; for the last one the test waits
                    // on completed below.
                    if (target.X == 100)
                    {
                        Assert.True(log.Next<CalibrationEventArgs>("pointed").IsSucceeded);
                    }
                }
                // The last point's reply carries the result and raises only CalibrationCompleted.
                var result = log.Next<CalibrationCompletedEventArgs>("completed").Data;
                Assert.True(result.Result);
                Assert.Equal(2, result.CalibrationPoints.Count);
                var second = result.CalibrationPoints[1];
                Assert.Equal(CalibrationPointState.Valid, second.State);
                Assert.Equal(500, second.Coordinates.X);
                // 500 + 6, from the offset set in the loop.
                Assert.Equal(506, second.MeanEstimatedCoordinates.X);
                // Compared to three decimal places.
                Assert.Equal(10, second.MeanErrorPixels.Value, 3);
                // One pointed event for two points: the final point raised only Completed.
                Assert.Equal(1, pointedCount);
                client.Disconnect();
            }
        }

        [Fact]
        public void EyeTribeClient_ReportsErrorRepliesWithTheirMessage()
        {
            using (var server = new TrackerServer(0))
            {
                server.Start();
                var log = new EventLog();
                var client = ConnectEyeTribe(server, log);

                // Pointed with no point started comes back as a failure that carries the server's
                // message.
                client.PointCalibrationPointed();
                var pointed = log.Next<CalibrationEventArgs>("pointed");
                Assert.False(pointed.IsSucceeded);
                Assert.Equal("No calibration point started", pointed.Message);

                client.StartCalibration(9);
                Assert.True(log.Next<CalibrationEventArgs>("started").IsSucceeded);
                // A second start while the first calibration is still open is reported as failed.
                client.StartCalibration(9);
                Assert.False(log.Next<CalibrationEventArgs>("started").IsSucceeded);
                client.Disconnect();
            }
        }

        [Fact]
        public void EyeTribeData_ParsesNumbersWhateverTheCulture()
        {
            // Kept so the finally block can give the thread its culture back for later tests.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German formatting uses a comma as decimal separator, so parsing "11.6" or "20.5"
                // with the current culture would misread them.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var frame = EyeGazeData.Create(XElement.Parse(
                    "<frame><time>1234</time><fix>true</fix><state>7</state><avg><x>11.6</x><y>21</y></avg>"
                    + "<lefteye><psize>20.5</psize><pcenter><x>0.25</x><y>0.5</y></pcenter></lefteye></frame>"));
                // 11.6 becomes 11: the average position is cut, not rounded to 12.
                Assert.Equal(11, frame.AveragePosition.X);
                Assert.Equal(0.25f, frame.LeftEye.CenterPosition.X);
                Assert.Equal(20.5f, frame.LeftEye.Size);
                var result = CalibrationResultData.Create(XElement.Parse("<calibresult><result>false</result><deg>0.5</deg></calibresult>"));
                Assert.Equal(0.5f, result.AverageErrorDegrees);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Sets the gaze the QuickLink2 library reports: x and y as percentages of the screen,
        /// valid as 1 or 0.
        /// </summary>
        [DllImport("QuickLink2.dll")]
        static extern void QLStub_SetGazePoint(float xPercent, float yPercent, int valid);

        [Fact]
        public void TM5Client_TurnsFramesIntoScreenPointsAndDetailData()
        {
            // 25 % of 1920 and 50 % of 1080, the screen size given below, make the expected point
            // (480, 540).
            QLStub_SetGazePoint(25, 50, 1);
            var client = new TM5Client(new Size(1920, 1080));
            var log = new EventLog();
            client.ReportEyeData += (s, e) => log.Add("eyedata", e.Data);
            client.ReportEyeDetailData += (s, e) => log.Add("detail", e.Data);
            // The detail events and the fixation waited on below rest on these two settings, made
            // before Connect.
            client.CalculateFixedPoint(true);
            client.SetEyeDetailDataRequired(true);
            Assert.True(client.Connect());
            try
            {
                Assert.Equal(ConnectionStates.Connected, client.ConnectionState);
                Assert.Equal(new Point(480, 540), log.Next<EyeData>("eyedata").GazePoint);
                var first = log.Next<EyeDetailData>("detail");
                Assert.Equal(new Point(480, 540), first.GazePosition);
                Assert.Equal(new Point(0.4, 0.5), first.EyePosition.LeftEye);
                // The gaze stays put, so a fixation follows once it has lasted long enough.
                var fixation = log.Next<EyeDetailData>("detail", d => d.FixationPoint != null);
                Assert.Equal(new Point(480, 540), fixation.FixationPoint);
                // The fixation comes in a later frame than the first detail data.
                Assert.True(fixation.TimeStamp > first.TimeStamp);

                // valid = 0 marks the eyes as lost; the detail data then has no gaze, fixation or
                // eye position.
                QLStub_SetGazePoint(0, 0, 0);
                var lost = log.Next<EyeDetailData>("detail", d => d.GazePosition == null);
                Assert.Null(lost.FixationPoint);
                Assert.Null(lost.EyePosition.LeftEye);
            }
            finally
            {
                client.Disconnect();
                // The gaze goes back to the screen centre and valid, so later tests in the process
                // do not start with lost eyes.
                QLStub_SetGazePoint(50, 50, 1);
            }
            Assert.Equal(ConnectionStates.Disconnected, client.ConnectionState);
        }

        [Fact]
        public void GazeDwellTimer_ClicksAfterStartDelayAndClickTimeRepeatsAndCancelsOnLeave()
        {
            // Milliseconds: 100 ms before progress starts, 200 ms more to the click, then a click
            // every 300 ms.
            var dwell = new GazeDwellTimer() { StartTime = 100, ClickTime = 200, RepeatTime = 300 };
            var key = new object();
            var t0 = new DateTime(2020, 1, 1);
            // Updates with a fixed clock so each expected event follows from the settings alone;
            // true lets the target be clicked.
            Func<object, int, GazeDwellEvents> at = (target, ms) => dwell.Update(target, true, t0.AddMilliseconds(ms));

            Assert.Equal(GazeDwellEvents.FocusChanged, at(key, 0));
            Assert.Null(dwell.GetProgress(t0.AddMilliseconds(50)));
            // At 200 ms, 100 ms of the 200 ms click time has run, 100 / 200 = 0.5; at 50 ms it is
            // still in the start delay, hence null.
            Assert.Equal(0.5, dwell.GetProgress(t0.AddMilliseconds(200)));
            Assert.Equal(GazeDwellEvents.None, at(key, 299));
            // 100 + 200 = 300 ms, the first click.
            Assert.Equal(GazeDwellEvents.Click, at(key, 300));
            Assert.Equal(GazeDwellEvents.None, at(key, 599));
            // 300 + 300 = 600 ms, the first repeat.
            Assert.Equal(GazeDwellEvents.Click, at(key, 600));

            // Looking away cancels; coming back waits the whole start delay and click time again.
            Assert.Equal(GazeDwellEvents.FocusChanged, at(null, 700));
            Assert.Null(dwell.GetProgress(t0.AddMilliseconds(750)));
            // Back at 800 ms the count starts over: 800 + 100 + 200 = 1100 ms.
            Assert.Equal(GazeDwellEvents.FocusChanged, at(key, 800));
            Assert.Equal(GazeDwellEvents.None, at(key, 1099));
            Assert.Equal(GazeDwellEvents.Click, at(key, 1100));
        }

        [Fact]
        public void GazeDwellTimer_DoesNotClickWhatCannotBeClickedNorRepeatWithoutRepeatTimeOrOnAToggle()
        {
            // No start delay and no repeat time.
            var dwell = new GazeDwellTimer() { StartTime = 0, ClickTime = 100, RepeatTime = 0 };
            var key = new object();
            var t0 = new DateTime(2020, 1, 1);
            Assert.Equal(GazeDwellEvents.FocusChanged, dwell.Update(key, false, t0));
            // With false the target is not clicked however long it is looked at.
            Assert.Equal(GazeDwellEvents.None, dwell.Update(key, false, t0.AddMilliseconds(500)));
            // Once it can be clicked, the time already dwelt counts: 600 ms is past the 100 ms
            // click time, so it clicks at once.
            Assert.Equal(GazeDwellEvents.Click, dwell.Update(key, true, t0.AddMilliseconds(600)));
            Assert.Equal(GazeDwellEvents.None, dwell.Update(key, true, t0.AddMilliseconds(5000)));
            // With RepeatTime 0 nothing follows the click and there is no progress to show.
            Assert.Null(dwell.GetProgress(t0.AddMilliseconds(5000)));

            // A toggle (check box, analog stick) is clicked once however long it is looked at.
            dwell.RepeatTime = 300;
            var toggle = new object();
            // false as the fourth argument marks the target as a toggle.
            Assert.Equal(GazeDwellEvents.FocusChanged, dwell.Update(toggle, true, t0, false));
            Assert.Equal(GazeDwellEvents.Click, dwell.Update(toggle, true, t0.AddMilliseconds(100), false));
            Assert.Equal(GazeDwellEvents.None, dwell.Update(toggle, true, t0.AddMilliseconds(5000), false));
        }

        [Fact]
        public void GazePointAverager_AveragesTheLastSamplesAndForgetsThemWhenTheEyesAreLost()
        {
            // Count is how many of the latest samples are averaged.
            var averager = new GazePointAverager() { Count = 2 };
            Assert.Null(averager.GetAveragePoint());
            averager.Add(new EyeData() { GazePoint = new Point(0, 0), IsValid = true });
            averager.Add(new EyeData() { GazePoint = new Point(10, 20), IsValid = true });
            averager.Add(new EyeData() { GazePoint = new Point(30, 40), IsValid = true });
            // Only the last two samples count: ((10 + 30) / 2, (20 + 40) / 2) = (20, 30); (0, 0)
            // has dropped out.
            Assert.Equal(new Point(20, 30), averager.GetAveragePoint());
            averager.Add(new EyeData() { IsValid = false });
            // One invalid sample clears what was gathered, so the average is null, as for an empty
            // averager.
            Assert.Null(averager.GetAveragePoint());
        }

        [Fact]
        public void GazePointAdjuster_InterpolatesTheCalibrationOffsetsOverTheGrid()
        {
            // A 3 x 3 grid of Valid targets at x 100, 900, 1700 and y 100, 500, 900.
            var data = new CalibrationResultData();
            foreach (var y in new[] { 100, 500, 900 })
            {
                foreach (var x in new[] { 100, 900, 1700 })
                {
                    // The estimates lie 20 px left of the targets on the left column, on target elsewhere.
                    data.CalibrationPoints.Add(new CalibrationPointResult()
                    {
                        State = CalibrationPointState.Valid,
                        Coordinates = new EyePointF() { X = x, Y = y },
                        MeanEstimatedCoordinates = new EyePointF() { X = x == 100 ? x - 20 : x, Y = y }
                    });
                }
            }
            var adjuster = new GazePointAdjuster();
            // Before a calibration result is set, points pass through unchanged.
            Assert.Equal(new Point(50, 50), adjuster.AdjustGazePoint(new Point(50, 50)));
            // The grid is given as 3 columns by 3 rows on an 1800 x 1000 screen.
            adjuster.SetCalibrationResult(data, 3, 3, new Size(1800, 1000));
            // On the left column the correction is +20, undoing the estimates' 20 px shift.
            Assert.Equal(new Point(120, 300), adjuster.AdjustGazePoint(new Point(100, 300)));
            // Halfway between the +20 column at 100 and the 0 column at 900, the correction is
            // interpolated to +10.
            Assert.Equal(new Point(510, 300), adjuster.AdjustGazePoint(new Point(500, 300)));
            // Between two on-target columns the correction is 0.
            Assert.Equal(new Point(1300, 300), adjuster.AdjustGazePoint(new Point(1300, 300)));
            // Left of the grid the edge column's +20 is held rather than extrapolated, and y,
            // which has no offset anywhere, passes through even off screen.
            Assert.Equal(new Point(20, -50), adjuster.AdjustGazePoint(new Point(0, -50)));
        }
    }
}
