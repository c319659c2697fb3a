/*
 * Talks to the tracker server over one TCP connection, writing each request as a single JSON line
 * and reading replies line by line on a background thread. Connect opens the socket, starts the
 * reader and a heartbeat timer, then asks for push mode, the heartbeat interval and the tracker
 * state; the replies drive the connection state. Every received line goes through OnMessage, which
 * routes tracker replies to state changes or OnTrackerValues and calibration replies to the
 * matching event. Frames become EyeData, corrected by GazePointAdjuster when valid, and every
 * event is raised on the receive thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// EyeTribe Tracker Server のクライアントです。TCP で1行1メッセージの JSON を交わします。
    /// 受信したメッセージのイベントは受信スレッドから発生します。
    /// </summary>
    public class EyeTribeClient : EyeGazeDeviceClient
    {
        readonly string m_host;
        readonly int m_port;
        /// <summary>
        /// Serialises writes from callers, the heartbeat timer thread and the receive thread (which
        /// re-requests trackerstate), so two JSON lines never interleave on the stream.
        /// </summary>
        readonly object m_sendLock = new object();

        TcpClient m_tcpClient;
        StreamWriter m_writer;
        Thread m_receiveThread;
        Timer m_heartbeatTimer;
        /// <summary>
        /// Set before the socket is closed so the exception that the close causes in the blocked
        /// ReadLine is not traced as a warning; it is read on the receive thread, hence volatile.
        /// </summary>
        volatile bool m_disconnecting;

        public EyeTribeClient(string host, int port)
        {
            m_host = host;
            m_port = port;
        }

        public event EventHandler<EyeTribeFrameDataReceivedEventArgs> EyeTribeFrameDataReceived;
        public event EventHandler<CalibrationEventArgs> CalibrationStarted;
        public event EventHandler<CalibrationEventArgs> CalibrationPointStarted;
        public event EventHandler<CalibrationEventArgs> CalibrationPointPointed;
        public event EventHandler<CalibrationEventArgs> CalibrationAborted;
        public event EventHandler<CalibrationCompletedEventArgs> CalibrationCompleted;

        /// <summary>
        /// サーバーに接続し、プッシュ モードを要求してハートビートを始めます。
        /// 接続状態は要求への応答で Connected になります。
        /// </summary>
        public override bool Connect()
        {
            var tcpClient = new TcpClient();
            try
            {
                tcpClient.Connect(m_host, m_port);
            }
            catch (Exception ex)
            {
                ApplicationTraceSource.TraceEvent(TraceEventType.Information, 0, ex.ToString());
                // On a failed connect the unused client is closed and nothing else is set up,
                // leaving the earlier fields and state untouched.
                tcpClient.Close();
                return false;
            }

            m_disconnecting = false;
            m_tcpClient = tcpClient;
            var stream = tcpClient.GetStream();
            // new UTF8Encoding(false) writes no byte order mark, which would otherwise precede the
            // first JSON line; AutoFlush puts each line on the wire at once.
            m_writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
            var reader = new StreamReader(stream, Encoding.UTF8);
            m_receiveThread = new Thread(() => ReceiveThreadProc(reader)) { IsBackground = true, Name = "EyeTribeClient" };
            m_receiveThread.Start();

            SetConnectionState(ConnectionStates.Connecting);
            // Heartbeats start every 3000 ms and are retimed in OnTrackerValues once the server
            // reports its heartbeatinterval.
            m_heartbeatTimer = new Timer(state => Send(new EyeTribeRequestData() { category = "heartbeat" }), null, 3000, 3000);
            // The reply to this set request is what turns the state to Connected, or to
            // Disconnected on a non-200 status.
            Send("tracker", "set", new PushRequestData() { push = true, version = 1 });
            Send("tracker", "get", new[] { "heartbeatinterval", "trackerstate" });
            return true;
        }

        public override void Disconnect()
        {
            // Order matters: the flag first, then the timer, then the socket, whose close makes
            // ReadLine throw or return null and ends the receive thread.
            m_disconnecting = true;
            m_heartbeatTimer?.Dispose();
            m_heartbeatTimer = null;
            m_tcpClient?.Close();
            m_tcpClient = null;
            SetConnectionState(ConnectionStates.Disconnected);
        }

        public void StartCalibration(int pointCount)
        {
            Send("calibration", "start", new CalibrationStartRequestData() { pointcount = pointCount });
        }

        public void StartPointCalibration(int x, int y)
        {
            Send("calibration", "pointstart", new CalibrationStartPointRequestData() { x = x, y = y });
        }

        public void PointCalibrationPointed()
        {
            Send(new EyeTribeRequestData() { category = "calibration", request = "pointend" });
        }

        public void AbortCalibration()
        {
            Send(new EyeTribeRequestData() { category = "calibration", request = "abort" });
        }

        void Send<T>(string category, string request, T values)
        {
            Send(new EyeTribeRequestData<T>() { category = category, request = request, values = values });
        }

        /// <summary>
        /// 要求を実際の型で JSON にして1行で送ります（基底型で直列化すると __type が付くため）。
        /// </summary>
        void Send(EyeTribeRequestData request)
        {
            // Any exception, including a write after the socket has closed, is only traced, so
            // callers on the timer or receive thread never see it.
            try
            {
                var serializer = new DataContractJsonSerializer(request.GetType());
                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, request);
                    lock (m_sendLock)
                    {
                        m_writer?.WriteLine(Encoding.UTF8.GetString(stream.ToArray()));
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }
        }

        void ReceiveThreadProc(StreamReader reader)
        {
            try
            {
                string line;
                // ReadLine returns null when the server closes the connection, which ends the loop
                // normally; empty lines are skipped.
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        OnMessage(line);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!m_disconnecting)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
            }
            // Reached after both a clean end and an error, so the heartbeat stops and the state
            // becomes Disconnected however the connection ended.
            m_heartbeatTimer?.Dispose();
            SetConnectionState(ConnectionStates.Disconnected);
        }

        /// <summary>
        /// 1つの応答・通知を処理します。JSON は XML（配列は item 要素）として読みます。
        /// </summary>
        internal void OnMessage(string line)
        {
            XElement root;
            using (var jsonReader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(line), XmlDictionaryReaderQuotas.Max))
            {
                root = XElement.Load(jsonReader);
            }
            string category = (string)root.Element("category");
            string request = (string)root.Element("request");
            // A reply without statuscode counts as 200; the explicit (int?) and (string)
            // conversions yield null for missing elements instead of throwing.
            int statusCode = (int?)root.Element("statuscode") ?? 200;
            XElement values = root.Element("values");
            bool succeeded = statusCode == 200;
            // JSON object keys arrive as XML child elements, so values/statusmessage is read with
            // Element.
            string message = values == null ? null : (string)values.Element("statusmessage");
            if (!succeeded)
            {
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("EyeTribe {0}/{1}: {2} {3}", category, request, statusCode, message));
            }

            switch (category)
            {
                case "tracker":
                    if (statusCode == 802)
                    {
                        // トラッカーの状態が変わった
                        Send("tracker", "get", new[] { "trackerstate" });
                    }
                    else if (request == "set")
                    {
                        // Connect sends request set with category tracker only for push mode, so
                        // that reply's status alone decides Connected or Disconnected.
                        SetConnectionState(succeeded ? ConnectionStates.Connected : ConnectionStates.Disconnected);
                    }
                    else if (succeeded && values != null)
                    {
                        // Any other successful tracker reply with values, such as the get replies
                        // requested in Connect, is parsed here.
                        OnTrackerValues(values);
                    }
                    break;

                case "calibration":
                    if (statusCode >= 800)
                    {
                        // 800: キャリブレーションが変わった通知。要求への応答ではない
                        break;
                    }
                    var args = new CalibrationEventArgs(succeeded, message);
                    switch (request)
                    {
                        case "start":
                            this.CalibrationStarted?.Invoke(this, args);
                            break;
                        case "pointstart":
                            this.CalibrationPointStarted?.Invoke(this, args);
                            break;
                        case "pointend":
                            // 最後のポイントの応答は結果を持ち、完了だけを通知する
                            XElement result = succeeded ? values?.Element("calibresult") : null;
                            // A failed pointend has no result and raises CalibrationPointPointed
                            // with succeeded false; a successful one without calibresult raises it
                            // with true.
                            if (result != null)
                            {
                                this.CalibrationCompleted?.Invoke(this, new CalibrationCompletedEventArgs(CalibrationResultData.Create(result)));
                            }
                            else
                            {
                                this.CalibrationPointPointed?.Invoke(this, args);
                            }
                            break;
                        case "abort":
                            this.CalibrationAborted?.Invoke(this, args);
                            break;
                    }
                    break;
            }
        }

        void OnTrackerValues(XElement values)
        {
            var interval = (int?)values.Element("heartbeatinterval");
            // This is a lifted comparison: a missing heartbeatinterval gives null, and null > 0 is
            // false, so the timer keeps its period. A value of 250 sets both due time and period
            // to 250 ms.
            if (interval > 0)
            {
                m_heartbeatTimer?.Change(interval.Value, interval.Value);
            }

            var trackerState = (int?)values.Element("trackerstate");
            if (trackerState.HasValue)
            {
                // 0: 接続中。それ以外はデバイスが使えない
                SetConnectionState(trackerState.Value == 0 ? ConnectionStates.Connected : ConnectionStates.Connecting);
            }

            var frame = values.Element("frame");
            if (frame != null)
            {
                var data = EyeGazeData.Create(frame);
                this.EyeTribeFrameDataReceived?.Invoke(this, new EyeTribeFrameDataReceivedEventArgs(data));

                // Valid only when the Gaze bit is set; an invalid sample keeps the raw average
                // position and is not run through GazePointAdjuster.
                bool isValid = (data.State & GazeState.Gaze) == GazeState.Gaze;
                var point = new Point(data.AveragePosition.X, data.AveragePosition.Y);
                OnReportEyeData(new EyeData()
                {
                    GazePoint = isValid ? GazePointAdjuster.Instance.AdjustGazePoint(point) : point,
                    IsValid = isValid
                });
            }
        }
    }
}
