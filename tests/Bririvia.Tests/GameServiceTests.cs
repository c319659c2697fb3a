/*
 * Drives the game service, LansaRiaService, and the recording service against the gcdapi library:
 * tests set its physical inputs with gcdstub_SetInput and read its output slots with
 * gcdstub_GetOutputs. Watch polls the outputs about once a millisecond and logs each change on the
 * slots asked for, measured against m_seen, which carries the last seen values from one Watch call
 * to the next; Sequence and Time turn that log into strings and timings. Each test gets a fresh,
 * initialized service from the constructor, and Dispose uninitializes it and zeroes the inputs so
 * the next test starts neutral.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Bririvia.Game;
using Xunit;
using E = Bririvia.Game.GameControllerElements;

namespace Bririvia.Tests
{
    /// <summary>
    /// The game service driving the controller adapter stand-in (stubs/gcdapi) through its service
    /// classes. Output slots: Home 0, RightTrigger 4, LeftTrigger 7, RightX 9, RightY 10, LeftX 11,
    /// LeftY 12, X 17, A 18, B 19, Y 20. Timing is checked by order and ratios only.
    /// </summary>
    public class GameServiceTests : IDisposable
    {
        [DllImport("gcdapi.dll")]
        private static extern void gcdstub_SetInput(int index, sbyte value);

        /// <summary>
        /// Fills the given array with the output slots; Watch passes 36 entries, the size of
        /// m_seen.
        /// </summary>
        [DllImport("gcdapi.dll")]
        private static extern void gcdstub_GetOutputs([Out] sbyte[] outputs);

        /// <summary>
        /// One observed output change; Time is milliseconds since that Watch call began.
        /// </summary>
        private struct Change
        {
            public double Time;
            public int Slot;
            public sbyte Value;
        }

        private readonly LansaRiaService m_service = new LansaRiaService();

        /// <summary>
        /// The outputs last seen by Watch: neutral at the start, as the adapter is when it loads.
        /// </summary>
        private readonly sbyte[] m_seen = new sbyte[36];

        public GameServiceTests()
        {
            m_service.Initialize();
        }

        public void Dispose()
        {
            m_service.Uninitialize();
            // Inputs 0 to 29 are zeroed, which covers every input slot these tests move.
            for (int i = 0; i < 30; ++i)
            {
                gcdstub_SetInput(i, 0);
            }
        }

        /// <summary>
        /// Samples the adapter's outputs until done holds for the changes seen on the slots since
        /// the last look, or the time runs out.
        /// </summary>
        private List<Change> Watch(Func<List<Change>, bool> done, double milliseconds, params int[] slots)
        {
            var changes = new List<Change>();
            var outputs = new sbyte[36];
            var clock = Stopwatch.StartNew();
            // done is checked before each sample, so Watch returns as soon as the wanted changes
            // are in; on timeout it returns what it has and the test's assertions fail instead.
            while (!done(changes) && clock.Elapsed.TotalMilliseconds < milliseconds)
            {
                // A value that changes and changes back between two samples is not seen, so
                // presses have to outlast the poll.
                Thread.Sleep(1);
                gcdstub_GetOutputs(outputs);
                // Only slots that differ from the last look count, and m_seen is updated so the
                // next sample, or the next Watch, measures from here.
                foreach (int slot in slots.Where(s => outputs[s] != m_seen[s]))
                {
                    m_seen[slot] = outputs[slot];
                    changes.Add(new Change { Time = clock.Elapsed.TotalMilliseconds, Slot = slot, Value = outputs[slot] });
                }
            }
            return changes;
        }

        private static string Sequence(IEnumerable<Change> changes)
        {
            return string.Join(" ", changes.Select(c => c.Slot + ":" + c.Value));
        }

        private static double Time(List<Change> changes, int slot, sbyte value, int occurrence = 0)
        {
            // occurrence picks the n-th match counting from 0; ElementAt throws if there are
            // fewer.
            return changes.Where(c => c.Slot == slot && c.Value == value).ElementAt(occurrence).Time;
        }

        [Fact]
        public void PressesReachTheirSlotsAndHoldForTheirTime()
        {
            // A is pressed and released at once, twice.
            m_service.SetElementValue(E.A, 100);
            m_service.SetElementValue(E.A, 0);
            m_service.SetElementValue(E.A, 100);
            m_service.SetElementValue(E.A, 0);
            m_service.SetElementValueFor(E.X, 100, 200);
            m_service.SetElementValuesFor(new[] { E.B }, new sbyte[] { 100 }, 400);

            // Eight changes: A down and up twice, X down and up, B down and up.
            List<Change> changes = Watch(c => c.Count == 8, 5000, 17, 18, 19);

            Assert.Equal("18:100 18:0 18:100 18:0", Sequence(changes.Where(c => c.Slot == 18)));
            Assert.Equal("17:100 17:0", Sequence(changes.Where(c => c.Slot == 17)));
            Assert.Equal("19:100 19:0", Sequence(changes.Where(c => c.Slot == 19)));
            // The second A press is timed; A is only given a value, never a duration.
            double a = Time(changes, 18, 0, 1) - Time(changes, 18, 100, 1);
            double x = Time(changes, 17, 0) - Time(changes, 17, 100);
            double b = Time(changes, 19, 0) - Time(changes, 19, 100);
            // A still holds the minimum press: 40 ms, a fifth of X's 200 ms.
            Assert.InRange(x / a, 1, 10);
            // B holds 400 ms against X's 200 ms, a ratio of 2.
            Assert.InRange(b / x, 1.4, 3);

            // A press asked for while a timed press still holds lets go of it and presses again.
            m_service.SetElementValueFor(E.A, 100, 400);
            m_service.SetElementValue(E.A, 100);
            m_service.SetElementValue(E.A, 0);
            // Down for the timed press, up, down for the new press, up.
            Assert.Equal("18:100 18:0 18:100 18:0", Sequence(Watch(c => c.Count == 4, 1000, 18)));
        }

        [Fact]
        public void ValueOf127TogglesTheButton()
        {
            // 127 flips the button instead of setting a value; the returned mask has Y set while
            // it is on.
            Assert.Equal(E.Y, m_service.SetElementValue(E.Y, 127) & E.Y);
            Assert.Equal(E.None, m_service.ToggleElementValue(E.Y) & E.Y);
            // 127 through SetElementValues flips it back on, so slot 20 goes down, up, down.
            m_service.SetElementValues(new[] { E.Y }, new sbyte[] { 127 });

            Assert.Equal("20:100 20:0 20:100", Sequence(Watch(c => c.Count == 3, 5000, 20)));
        }

        [Fact]
        public void AnalogValuesAddToThePhysicalInputClamped()
        {
            gcdstub_SetInput(11, 30);
            gcdstub_SetInput(12, 70);
            gcdstub_SetInput(9, -30);
            var slots = new[] { 0, 4, 7, 9, 10, 11, 12 };
            // Worked values: triggers 0 + 50 = 50, RightY 0 + 50 = 50, LeftX 30 + 50 = 80, LeftY
            // 70 + 50 = 120 clamped to 100, RightX -30 - 90 = -120 clamped to -100; Home is not
            // analog and stays 0.
            var expected = new sbyte[] { 0, 50, 50, -100, 50, 80, 100 };

            // The AnalogElements mask names the six analog elements, and only them.
            m_service.SetAnalogElementValues(new[] { E.AnalogElements, E.RightX }, new sbyte[] { 50, -90 });
            // Done once every watched slot holds its expected value at the same time.
            List<Change> changes = Watch(c => slots.Select(s => m_seen[s]).SequenceEqual(expected), 5000, slots);

            Assert.Equal(expected, slots.Select(s => m_seen[s]));
            // Home did not change at all, not even briefly.
            Assert.DoesNotContain(changes, c => c.Slot == 0);
        }

        [Fact]
        public void ComboPlaysItsStepsInOrderWithTheirWaits()
        {
            // Each step's WaitTime runs before its values are set, so X holds 150 + 150 = 300 ms
            // and A 150 ms.
            m_service.ExecuteCombo(new[]
            {
                new ComboData { TargetElements = new[] { E.X }, Values = new sbyte[] { 100 } },
                new ComboData { WaitTime = 150 },
                new ComboData { WaitTime = 150, TargetElements = new[] { E.X, E.A }, Values = new sbyte[] { 0, 100 } },
                new ComboData { WaitTime = 150, TargetElements = new[] { E.A }, Values = new sbyte[] { 0 } },
            });

            List<Change> changes = Watch(c => c.Count == 4, 5000, 17, 18);

            Assert.Equal("17:100 17:0 18:100 18:0", Sequence(changes));
            double x = Time(changes, 17, 0) - Time(changes, 17, 100);
            double a = Time(changes, 18, 0) - Time(changes, 18, 100);
            // 300 / 150 = 2.
            Assert.InRange(x / a, 1.4, 3);
            // A goes down in the same step that lets X up, so the gap is small against A's hold.
            Assert.InRange(Time(changes, 18, 100) - Time(changes, 17, 0), 0, a / 3);
        }

        [Fact]
        public void RepeatComboRepeatsUntilStoppedAndThenKeepsItsLastValues()
        {
            // One pass: 30 + 30 ms of waiting, B down, then B up 60 ms later.
            uint id = m_service.RegisterRepeatCombo(new[]
            {
                new ComboData { WaitTime = 30 },
                new ComboData { WaitTime = 30 },
                new ComboData { TargetElements = new[] { E.B }, Values = new sbyte[] { 100 } },
                new ComboData { WaitTime = 60, TargetElements = new[] { E.B }, Values = new sbyte[] { 0 } },
            });
            m_service.StartRepeatCombo(id);
            List<Change> changes = Watch(c => c.Count == 3, 5000, 19);
            m_service.StopRepeatCombo(id);
            m_service.UnregisterRepeatCombo(id);
            // The id is no longer registered, so starting it again must not press B.
            m_service.StartRepeatCombo(id);

            Assert.Equal("19:100 19:0 19:100", Sequence(changes));
            // The time from one press of B to the next, one full pass of the combo.
            double period = Time(changes, 19, 100, 1) - Time(changes, 19, 100);
            // Over two periods B is released once and not pressed again.
            Assert.Equal("19:0", Sequence(Watch(c => false, 2 * period, 19)));
        }

        [Fact]
        public void RecordingReturnsTheChangesAboveTheThreshold()
        {
            var recorder = new ControllerInputRecordingService();
            recorder.Initialize();
            try
            {
                // Records Home, A and the analog elements, the analog ones only for moves of at
                // least the threshold of 20.
                recorder.StartControllerInputRecording(E.Home | E.A | E.AnalogElements, E.AnalogElements, 20);
                // Each input is moved once the adapter's output shows the one before.
                foreach (var input in new[] { new[] { 19, 100 }, new[] { 0, 100 }, new[] { 11, 10 }, new[] { 11, 60 }, new[] { 0, 0 }, new[] { 18, 100 } })
                {
                    gcdstub_SetInput(input[0], (sbyte)input[1]);
                    Watch(c => c.Any(x => x.Value == input[1]), 5000, input[0]);
                }
                ControllerInputRecordData[] records = recorder.StopControllerInputRecording();

                // B is outside the mask and LeftX moving from 0 to 10 is under the threshold, so
                // neither is recorded; LeftX at 60 is.
                Assert.Equal("Home:100 LeftX:60 Home:0 A:100", string.Join(" ", records.Select(r => r.Element + ":" + r.Value)));
                // Time stamps start at 0 with the first record and never decrease.
                Assert.Equal(0, records[0].TimeStamp);
                Assert.True(records.Zip(records.Skip(1), (r, next) => r.TimeStamp <= next.TimeStamp).All(ordered => ordered));
            }
            finally
            {
                recorder.Uninitialize();
            }
        }

        [Fact]
        public void InitializeWithoutTheAdapterLibraryFaults()
        {
            // A copy of the service without libgcdapi.so beside it.
            string folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string here = Path.GetDirectoryName(typeof(LansaRiaService).Assembly.Location);
            foreach (string name in new[] { "BririviaGame.exe", "BririviaGame.exe.config", "libkernel32.so" })
            {
                File.Copy(Path.Combine(here, name), Path.Combine(folder, name));
            }
            // The service type comes from the copied assembly, which has no adapter library beside
            // it.
            Type service = Assembly.LoadFile(Path.Combine(folder, "BririviaGame.exe")).GetType(typeof(LansaRiaService).FullName);

            // Activator is allowed the non-public constructor, and Invoke wraps whatever
            // Initialize throws in a TargetInvocationException.
            var error = Assert.Throws<TargetInvocationException>(() => service.GetMethod("Initialize").Invoke(Activator.CreateInstance(service, true), null));
            Assert.IsType<FaultException>(error.InnerException);
            Directory.Delete(folder, true);
        }
    }
}
