/*
 * Reads frames from the first device on a background thread and turns each into an EyeData sample
 * scaled to the calibrated screen size. Connect enumerates and starts the device and applies its
 * last calibration before the thread starts; Disconnect clears m_running, waits for the thread and
 * stops the devices. While CalculateFixedPoint or SetEyeDetailDataRequired is on, OnFrame also
 * groups gaze points into fixations and raises ReportEyeDetailData. The fixation fields are shared
 * with callers of CalculateFixedPoint and guarded by m_fixationLock.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using static Bririvia.Keyboard.Common.EyeGaze.TM5.TM5Imports;

namespace Bririvia.Keyboard.Common.EyeGaze.TM5
{
    /// <summary>
    /// EyeTech TM5 のクライアントです。QuickLink2 からフレームを取り出すスレッドで、
    /// 校正領域に対する割合の視線位置をスクリーンのピクセルに直して通知します。
    /// </summary>
    public class TM5Client : EyeGazeDeviceClient
    {
        /// <summary>
        /// The timeout in milliseconds for each QLDevice_GetFrame call bounds how long the loop
        /// waits before re-checking m_running, and so how long Disconnect's Join waits.
        /// </summary>
        const int FrameWaitTime = 100;
        /// <summary>注視とみなす視線のまとまりの半径（ピクセル）。</summary>
        const double FixationRadius = 50;
        /// <summary>注視とみなす最短の時間（ミリ秒）。</summary>
        const double FixationDuration = 100;

        readonly Size m_screenSize;
        readonly object m_fixationLock = new object();
        /// <summary>いまの視線のまとまりの始まりの時刻、位置の合計と数。</summary>
        double m_fixationStartTime;
        Vector m_fixationSum;
        int m_fixationCount;
        int m_deviceId;
        Thread m_frameThread;
        volatile bool m_running;
        volatile bool m_calculateFixedPoint;
        volatile bool m_eyeDetailDataRequired;

        /// <param name="screenSize">校正領域（画面）の大きさ（デバイスピクセル）。</param>
        public TM5Client(Size screenSize)
        {
            m_screenSize = screenSize;
        }

        /// <summary>記録用の視線の検出情報を通知します（SetEyeDetailDataRequired(true) の間）。</summary>
        internal event EventHandler<ReportEyeDetailDataEventArgs> ReportEyeDetailData;

        public void CalculateFixedPoint(bool calculate)
        {
            lock (m_fixationLock)
            {
                // Resetting the count makes the next valid point start a new group, so toggling
                // never continues an old fixation.
                m_fixationCount = 0;
            }
            m_calculateFixedPoint = calculate;
        }

        public void SetEyeDetailDataRequired(bool required)
        {
            m_eyeDetailDataRequired = required;
        }

        /// <summary>
        /// 最初のデバイスを開始し、最後のキャリブレーションを適用してフレームの取得を始めます。
        /// QuickLink2 が無いときやデバイスが無いときは false を返します。
        /// </summary>
        public override bool Connect()
        {
            try
            {
                // count goes in as the array capacity of 16 and must be positive afterwards; only
                // devices[0] is used.
                int count = 16;
                var devices = new int[count];
                if (QLDevice_Enumerate(ref count, devices) != QLError.QL_ERROR_OK || count <= 0)
                {
                    return false;
                }
                m_deviceId = devices[0];
                var error = QLDevice_Start(m_deviceId);
                if (error != QLError.QL_ERROR_OK)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, "QLDevice_Start: " + error);
                    return false;
                }
                // A failure here is traced only as information, and the connection still goes
                // ahead.
                error = QLDevice_ApplyLastCalibration(m_deviceId);
                if (error != QLError.QL_ERROR_OK)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Information, 0, "QLDevice_ApplyLastCalibration: " + error);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is BadImageFormatException)
            {
                // A missing native library, or one built for the wrong architecture, ends in a
                // plain false instead of an exception.
                return false;
            }

            m_running = true;
            m_frameThread = new Thread(FrameThreadProc) { IsBackground = true, Name = "TM5Client" };
            m_frameThread.Start();
            SetConnectionState(ConnectionStates.Connected);
            return true;
        }

        public override void Disconnect()
        {
            m_running = false;
            // Join is skipped on the frame thread itself, since a thread waiting for itself never
            // returns.
            if (m_frameThread != null && m_frameThread != Thread.CurrentThread)
            {
                m_frameThread.Join();
            }
            m_frameThread = null;
            try
            {
                QLDevice_Stop_All();
            }
            catch (Exception ex)
            {
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }
            SetConnectionState(ConnectionStates.Disconnected);
        }

        void FrameThreadProc()
        {
            while (m_running)
            {
                var frame = new QLFrameData();
                // A timeout just loops so m_running is checked again; any other error ends the
                // loop below.
                var error = QLDevice_GetFrame(m_deviceId, FrameWaitTime, ref frame);
                if (error == QLError.QL_ERROR_OK)
                {
                    OnFrame(frame);
                }
                else if (error != QLError.QL_ERROR_TIMEOUT_ELAPSED)
                {
                    // デバイスが外されたなど
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, "QLDevice_GetFrame: " + error);
                    m_running = false;
                    SetConnectionState(ConnectionStates.Disconnected);
                }
            }
        }

        internal void OnFrame(QLFrameData frame)
        {
            var gaze = frame.WeightedGazePoint;
            // WeightedGazePoint is a percentage of the calibration area: x 25 on a 1920-wide
            // screen gives 480.
            var point = new Point(gaze.x / 100 * m_screenSize.Width, gaze.y / 100 * m_screenSize.Height);
            double timeStamp = frame.ImageData.Timestamp;
            OnReportEyeData(new EyeData() { GazePoint = point, IsValid = gaze.Valid });

            // Without either flag, no fixation or detail work is done for the frame.
            if (!m_eyeDetailDataRequired && !m_calculateFixedPoint)
            {
                return;
            }
            // An invalid gaze is passed as null so it ends the current fixation.
            Point? fixationPoint = m_calculateFixedPoint ? CalculateFixation(timeStamp, gaze.Valid ? point : (Point?)null) : null;
            if (m_eyeDetailDataRequired)
            {
                // The frame timestamp is in milliseconds, matching FixationDuration, and is
                // divided by 1000 for the seconds EyeDetailData holds.
                var detail = new EyeDetailData()
                {
                    TimeStamp = timeStamp / 1000,
                    GazePosition = gaze.Valid ? point : (Point?)null,
                    FixationPoint = fixationPoint,
                    EyePosition = new EyePositionData()
                    {
                        LeftEye = GetEyePosition(frame.LeftEye, frame.ImageData),
                        RightEye = GetEyePosition(frame.RightEye, frame.ImageData),
                        Distance = frame.Distance
                    }
                };
                this.ReportEyeDetailData?.Invoke(this, new ReportEyeDetailDataEventArgs(detail));
            }
        }

        static Point? GetEyePosition(QLEyeData eye, QLImageData image)
        {
            // Returns null when the eye was not found or the image size is not positive, which
            // also avoids dividing by zero.
            if (!eye.Found || image.Width <= 0 || image.Height <= 0)
            {
                return null;
            }
            // Pupil pixels become a 0 to 1 fraction of the image: x 320 in a 640-wide image gives
            // 0.5.
            return new Point((double)eye.Pupil.x / image.Width, (double)eye.Pupil.y / image.Height);
        }

        /// <summary>
        /// 視線が半径 FixationRadius 以内に FixationDuration 以上とどまっている間、その重心を注視点とします。
        /// まとまりから外れた視線は新しいまとまりを始めます。
        /// </summary>
        Point? CalculateFixation(double timeStamp, Point? point)
        {
            lock (m_fixationLock)
            {
                if (point == null)
                {
                    m_fixationCount = 0;
                    return null;
                }
                // A point more than FixationRadius from the current centroid starts a new group
                // with itself as the first point.
                if (m_fixationCount > 0 && (Centroid() - point.Value).Length > FixationRadius)
                {
                    m_fixationCount = 0;
                }
                if (m_fixationCount == 0)
                {
                    m_fixationStartTime = timeStamp;
                    m_fixationSum = new Vector();
                }
                m_fixationSum += (Vector)point.Value;
                m_fixationCount++;
                // Example: (100,100) at 0 ms, (110,100) at 50 ms and (120,100) at 100 ms all stay
                // within 50 px of the centroid, so the third call returns (110,100); the first two
                // return null.
                if (timeStamp - m_fixationStartTime >= FixationDuration)
                {
                    return Centroid();
                }
                return null;
            }
        }

        Point Centroid()
        {
            return new Point(m_fixationSum.X / m_fixationCount, m_fixationSum.Y / m_fixationCount);
        }
    }
}
