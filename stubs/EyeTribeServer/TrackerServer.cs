/*
 * Stand-in for the EyeTribe Tracker Server (the eye tracker's own server program, which is not in
 * the repository and cannot be had here). It listens on the loopback address and speaks the
 * tracker's JSON protocol, one message a line: heartbeat, tracker set/get (push mode, heartbeat
 * interval, tracker state, frame), calibration start/pointstart/pointend/abort, and error replies
 * with a status message. There is no camera: the gaze is a point set through SetGaze (the console
 * program reads it from its input). Frames are pushed at FrameRate to clients in push mode, and a
 * calibration measures the samples of that gaze taken while each point is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace EyeTribeServerStandIn
{
    public class TrackerServer : IDisposable
    {
        /// <summary>A point whose mean error is at most this many pixels is valid.</summary>
        const double ValidErrorPixels = 50;
        /// <summary>Pixels per degree of visual angle at the usual viewing distance.</summary>
        const double PixelsPerDegree = 40;

        readonly TcpListener m_listener;
        readonly List<Session> m_sessions = new List<Session>();
        readonly object m_lock = new object();
        readonly DateTime m_startTime = DateTime.Now;
        readonly Queue<double[]> m_recentGaze = new Queue<double[]>();
        Timer m_frameTimer;
        double[] m_gaze;

        // calibration
        bool m_calibrating;
        bool m_calibrated;
        int m_pointCount;
        double[] m_activePoint;
        List<double[]> m_samples;
        readonly List<PointResult> m_results = new List<PointResult>();
        readonly Queue<int> m_resampleIndexes = new Queue<int>();

        public TrackerServer(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            this.FrameRate = 30;
            this.HeartbeatInterval = 3000;
            this.ScreenWidth = 1920;
            this.ScreenHeight = 1080;
        }

        public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }
        public int FrameRate { get; set; }
        public int HeartbeatInterval { get; set; }
        public int ScreenWidth { get; set; }
        public int ScreenHeight { get; set; }
        public int HeartbeatCount { get; private set; }

        /// <summary>Where the user looks (screen pixels); null when no eyes are seen.</summary>
        public void SetGaze(double? x, double? y)
        {
            lock (m_lock)
            {
                m_gaze = x.HasValue && y.HasValue ? new[] { x.Value, y.Value } : null;
            }
        }

        public void Start()
        {
            m_listener.Start();
            m_listener.BeginAcceptTcpClient(OnAccept, null);
            m_frameTimer = new Timer(state => PushFrame(), null, 0, 1000 / this.FrameRate);
        }

        public void Dispose()
        {
            m_frameTimer?.Dispose();
            m_listener.Stop();
            lock (m_lock)
            {
                foreach (var session in m_sessions.ToArray())
                {
                    session.Client.Close();
                }
            }
        }

        void OnAccept(IAsyncResult result)
        {
            TcpClient client;
            try
            {
                client = m_listener.EndAcceptTcpClient(result);
                m_listener.BeginAcceptTcpClient(OnAccept, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            var session = new Session(client);
            lock (m_lock)
            {
                m_sessions.Add(session);
            }
            new Thread(() => Serve(session)) { IsBackground = true }.Start();
        }

        void Serve(Session session)
        {
            try
            {
                // A client that sends nothing for two heartbeat intervals is dropped.
                session.Client.ReceiveTimeout = this.HeartbeatInterval * 2;
                var reader = new StreamReader(session.Client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        session.Send(Answer(session, line));
                    }
                }
            }
            catch (IOException)
            {
            }
            lock (m_lock)
            {
                m_sessions.Remove(session);
            }
            session.Client.Close();
        }

        string Answer(Session session, string line)
        {
            XElement request;
            try
            {
                using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(line), XmlDictionaryReaderQuotas.Max))
                {
                    request = XElement.Load(reader);
                }
            }
            catch (XmlException)
            {
                return Error(null, null, 400, "Malformed JSON");
            }
            string category = (string)request.Element("category");
            string name = (string)request.Element("request");
            XElement values = request.Element("values");
            lock (m_lock)
            {
                switch (category + "/" + name)
                {
                    case "heartbeat/":
                        this.HeartbeatCount++;
                        return "{\"category\":\"heartbeat\",\"statuscode\":200}";
                    // Only push is read here. Any other value in the request, such as a screen
                    // resolution, is ignored and still answered with status 200, whereas the
                    // EyeTribe server applies such settings.
                    case "tracker/set":
                        var push = values?.Element("push");
                        if (push != null)
                        {
                            session.Push = (bool)push;
                        }
                        return Reply(category, name, null);
                    case "tracker/get":
                        var items = values?.Elements("item").Select(e => (string)e).ToArray() ?? new string[0];
                        return Reply(category, name, string.Join(",", items.Select(key => TrackerValue(session, key)).Where(v => v != null)));
                    case "calibration/start":
                        if (m_calibrating)
                        {
                            return Error(category, name, 403, "Calibration already in progress");
                        }
                        m_pointCount = (int?)values?.Element("pointcount") ?? 0;
                        if (m_pointCount <= 0)
                        {
                            return Error(category, name, 403, "Invalid point count");
                        }
                        m_calibrating = true;
                        m_results.Clear();
                        m_resampleIndexes.Clear();
                        return Reply(category, name, null);
                    case "calibration/pointstart":
                        if (!m_calibrating || m_activePoint != null)
                        {
                            return Error(category, name, 403, "Calibration point not expected");
                        }
                        m_activePoint = new[] { (double?)values?.Element("x") ?? 0, (double?)values?.Element("y") ?? 0 };
                        m_samples = new List<double[]>();
                        return Reply(category, name, null);
                    case "calibration/pointend":
                        if (m_activePoint == null)
                        {
                            return Error(category, name, 403, "No calibration point started");
                        }
                        return Reply(category, name, EndPoint());
                    case "calibration/abort":
                        m_calibrating = false;
                        m_activePoint = null;
                        return Reply(category, name, null);
                }
            }
            return Error(category, name, 400, "Unknown request");
        }

        string TrackerValue(Session session, string key)
        {
            switch (key)
            {
                case "push": return Json("push", session.Push);
                case "heartbeatinterval": return Json("heartbeatinterval", this.HeartbeatInterval);
                case "version": return Json("version", 1);
                // The tracker state is always 0 here, whereas the EyeTribe server reports other
                // states, for example when no device is connected.
                case "trackerstate": return Json("trackerstate", 0);
                case "framerate": return Json("framerate", this.FrameRate);
                case "iscalibrated": return Json("iscalibrated", m_calibrated);
                case "iscalibrating": return Json("iscalibrating", m_calibrating);
                case "screenresw": return Json("screenresw", this.ScreenWidth);
                case "screenresh": return Json("screenresh", this.ScreenHeight);
                case "frame": return "\"frame\":" + Frame();
                default: return null;
            }
        }

        /// <summary>
        /// Ends the shown point. When every point (or every point to resample) is done, the reply
        /// carries the result; a failed result leaves the calibration open for its invalid points.
        /// </summary>
        string EndPoint()
        {
            SampleGaze();
            var result = new PointResult(m_activePoint, m_samples);
            m_activePoint = null;
            if (m_resampleIndexes.Count > 0)
            {
                m_results[m_resampleIndexes.Dequeue()] = result;
                if (m_resampleIndexes.Count > 0)
                {
                    return null;
                }
            }
            else
            {
                m_results.Add(result);
                if (m_results.Count < m_pointCount)
                {
                    return null;
                }
            }
            bool succeeded = m_results.All(r => r.State == 2);
            if (succeeded)
            {
                m_calibrating = false;
                m_calibrated = true;
            }
            else
            {
                for (int i = 0; i < m_results.Count; i++)
                {
                    if (m_results[i].State != 2)
                    {
                        m_resampleIndexes.Enqueue(i);
                    }
                }
            }
            // degl and degr repeat the averaged error of both eyes, whereas the EyeTribe server
            // measures the left and right eye apart; PointResult.ToJson likewise copies one value
            // into its left and right fields.
            return "\"calibresult\":{" + Json("result", succeeded) + ","
                + Json("deg", m_results.Average(r => r.ErrorDegrees)) + ","
                + Json("degl", m_results.Average(r => r.ErrorDegrees)) + ","
                + Json("degr", m_results.Average(r => r.ErrorDegrees)) + ","
                + "\"calibpoints\":[" + string.Join(",", m_results.Select(r => r.ToJson())) + "]}";
        }

        void SampleGaze()
        {
            if (m_activePoint != null && m_gaze != null)
            {
                m_samples.Add(m_gaze);
            }
        }

        void PushFrame()
        {
            string message;
            lock (m_lock)
            {
                SampleGaze();
                message = "{\"category\":\"tracker\",\"request\":\"get\",\"statuscode\":200,\"values\":{\"frame\":" + Frame() + "}}";
            }
            Broadcast(message, s => s.Push);
        }

        /// <summary>One frame of the current gaze; the average is over the last few frames.</summary>
        string Frame()
        {
            var time = (int)(DateTime.Now - m_startTime).TotalMilliseconds;
            int state = 0;
            double[] raw = { 0, 0 }, avg = { 0, 0 };
            bool fix = false;
            if (m_gaze != null)
            {
                // These flags, and the pupil size and centre given for each eye, are fixed
                // whenever a gaze is set. Both eyes also carry the same raw and avg point. The
                // EyeTribe server instead derives all of these from the camera image in each
                // frame.
                state = 1 | 2 | 4;
                raw = m_gaze;
                m_recentGaze.Enqueue(m_gaze);
                while (m_recentGaze.Count > 5)
                {
                    m_recentGaze.Dequeue();
                }
                avg = new[] { m_recentGaze.Average(p => p[0]), m_recentGaze.Average(p => p[1]) };
                fix = m_recentGaze.All(p => Distance(p, avg) < ValidErrorPixels);
            }
            else
            {
                m_recentGaze.Clear();
            }
            // The pupils are seen left and right of the camera's centre while there are eyes.
            Func<double, string> eye = centerX => "{" + PointJson("raw", raw) + "," + PointJson("avg", avg) + "," + Json("psize", m_gaze == null ? 0 : 20.5)
                + ",\"pcenter\":{" + Json("x", m_gaze == null ? 0 : centerX) + "," + Json("y", m_gaze == null ? 0 : 0.5) + "}}";
            return "{" + string.Format(CultureInfo.InvariantCulture, "\"timestamp\":\"{0:yyyy-MM-dd HH:mm:ss.fff}\",", DateTime.Now)
                + Json("time", time) + "," + Json("fix", fix) + "," + Json("state", state) + ","
                + PointJson("raw", raw) + "," + PointJson("avg", avg) + ","
                + "\"lefteye\":" + eye(0.4) + ",\"righteye\":" + eye(0.6) + "}";
        }

        void Broadcast(string message, Func<Session, bool> filter)
        {
            Session[] sessions;
            lock (m_lock)
            {
                sessions = m_sessions.Where(filter).ToArray();
            }
            foreach (var session in sessions)
            {
                session.Send(message);
            }
        }

        static string Reply(string category, string request, string values)
        {
            return "{" + Json("category", category) + "," + Json("request", request) + ",\"statuscode\":200"
                + (values == null ? "" : ",\"values\":{" + values + "}") + "}";
        }

        static string Error(string category, string request, int statusCode, string message)
        {
            return "{" + Json("category", category) + "," + Json("request", request) + "," + Json("statuscode", statusCode)
                + ",\"values\":{" + Json("statusmessage", message) + "}}";
        }

        static string Json(string name, object value)
        {
            string text = value == null ? "null"
                : value is string ? "\"" + value + "\""
                : value is bool ? ((bool)value ? "true" : "false")
                : Convert.ToString(value, CultureInfo.InvariantCulture);
            return "\"" + name + "\":" + text;
        }

        static string PointJson(string name, double[] point)
        {
            return "\"" + name + "\":{" + Json("x", point[0]) + "," + Json("y", point[1]) + "}";
        }

        static double Distance(double[] a, double[] b)
        {
            return Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]));
        }

        /// <summary>The measurement of one calibration point.</summary>
        class PointResult
        {
            readonly double[] m_target;
            readonly double[] m_mean;
            readonly double m_meanError;
            readonly double m_deviation;

            public PointResult(double[] target, List<double[]> samples)
            {
                m_target = target;
                if (samples.Count == 0)
                {
                    m_mean = new double[] { 0, 0 };
                    this.State = 0;
                    return;
                }
                m_mean = new[] { samples.Average(p => p[0]), samples.Average(p => p[1]) };
                m_meanError = samples.Average(p => Distance(p, target));
                m_deviation = Math.Sqrt(samples.Average(p => Math.Pow(Distance(p, m_mean), 2)));
                this.State = m_meanError <= ValidErrorPixels ? 2 : 1;
            }

            public int State { get; private set; }
            public double ErrorDegrees { get { return m_meanError / PixelsPerDegree; } }

            public string ToJson()
            {
                return "{" + Json("state", this.State) + "," + PointJson("cp", m_target) + "," + PointJson("mecp", m_mean) + ","
                    + "\"acd\":{" + Json("ad", ErrorDegrees) + "," + Json("adl", ErrorDegrees) + "," + Json("adr", ErrorDegrees) + "},"
                    + "\"mepix\":{" + Json("mep", m_meanError) + "," + Json("mepl", m_meanError) + "," + Json("mepr", m_meanError) + "},"
                    + "\"asdp\":{" + Json("asd", m_deviation) + "," + Json("asdl", m_deviation) + "," + Json("asdr", m_deviation) + "}}";
            }
        }

        class Session
        {
            readonly object m_sendLock = new object();

            public Session(TcpClient client)
            {
                this.Client = client;
            }

            public TcpClient Client { get; private set; }
            public bool Push { get; set; }

            public void Send(string message)
            {
                try
                {
                    var bytes = Encoding.UTF8.GetBytes(message + "\n");
                    lock (m_sendLock)
                    {
                        this.Client.GetStream().Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
            }
        }
    }
}
