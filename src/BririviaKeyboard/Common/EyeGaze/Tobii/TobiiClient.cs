using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using global::Tobii.StreamEngine;

namespace Bririvia.Keyboard.Common.EyeGaze.Tobii
{
    /// <summary>
    /// Tobii のアイトラッカーのクライアントです。Stream Engine の視線位置ストリームを購読し、
    /// コールバックを回すスレッドでスクリーンのピクセルに直して通知します。
    /// キャリブレーションは Tobii の設定アプリケーションに任せます。
    /// </summary>
    public class TobiiClient : EyeGazeDeviceClient
    {
        readonly Size m_screenSize;
        readonly tobii_gaze_point_callback_t m_gazePointCallback;
        IntPtr m_api;
        IntPtr m_device;
        Thread m_callbackThread;
        volatile bool m_running;

        /// <param name="screenSize">表示領域（画面）の大きさ（デバイスピクセル）。</param>
        public TobiiClient(Size screenSize)
        {
            m_screenSize = screenSize;
            // ネイティブに渡すデリゲートは解放されないようにフィールドで持つ
            m_gazePointCallback = OnGazePoint;
        }

        /// <summary>Tobii の設定アプリケーションのパス。</summary>
        static string SettingsApplicationPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Tobii\Tobii Configuration\Tobii.Configuration.exe"); }
        }

        public bool CanLaunchEyeTrackingSettings
        {
            get { return File.Exists(SettingsApplicationPath); }
        }

        /// <summary>
        /// 設定アプリケーションを起動し、終わるまで待ちます。
        /// </summary>
        public Task LaunchEyeTrackingSettings()
        {
            return Task.Run(() =>
            {
                using (var process = Process.Start(SettingsApplicationPath))
                {
                    process.WaitForExit();
                }
            });
        }

        public override bool Connect()
        {
            try
            {
                if (Interop.tobii_api_create(out m_api, IntPtr.Zero, IntPtr.Zero) != tobii_error_t.TOBII_ERROR_NO_ERROR)
                {
                    return false;
                }
                string url = null;
                Interop.tobii_enumerate_local_device_urls(m_api, (deviceUrl, userData) => { url = url ?? deviceUrl; }, IntPtr.Zero);
                if (url == null
                    || Interop.tobii_device_create(m_api, url, tobii_field_of_use_t.TOBII_FIELD_OF_USE_INTERACTIVE, out m_device) != tobii_error_t.TOBII_ERROR_NO_ERROR
                    || Interop.tobii_gaze_point_subscribe(m_device, m_gazePointCallback, IntPtr.Zero) != tobii_error_t.TOBII_ERROR_NO_ERROR)
                {
                    Release();
                    return false;
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is BadImageFormatException)
            {
                return false;
            }

            m_running = true;
            m_callbackThread = new Thread(CallbackThreadProc) { IsBackground = true, Name = "TobiiClient" };
            m_callbackThread.Start();
            SetConnectionState(ConnectionStates.Connected);
            return true;
        }

        public override void Disconnect()
        {
            m_running = false;
            if (m_callbackThread != null && m_callbackThread != Thread.CurrentThread)
            {
                m_callbackThread.Join();
            }
            m_callbackThread = null;
            Release();
            SetConnectionState(ConnectionStates.Disconnected);
        }

        void Release()
        {
            if (m_device != IntPtr.Zero)
            {
                Interop.tobii_gaze_point_unsubscribe(m_device);
                Interop.tobii_device_destroy(m_device);
                m_device = IntPtr.Zero;
            }
            if (m_api != IntPtr.Zero)
            {
                Interop.tobii_api_destroy(m_api);
                m_api = IntPtr.Zero;
            }
        }

        void CallbackThreadProc()
        {
            var devices = new[] { m_device };
            while (m_running)
            {
                var error = Interop.tobii_wait_for_callbacks(1, devices);
                if (error == tobii_error_t.TOBII_ERROR_NO_ERROR || error == tobii_error_t.TOBII_ERROR_TIMED_OUT)
                {
                    error = Interop.tobii_device_process_callbacks(m_device);
                }
                if (error != tobii_error_t.TOBII_ERROR_NO_ERROR && error != tobii_error_t.TOBII_ERROR_TIMED_OUT)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, "Tobii: " + error);
                    m_running = false;
                    SetConnectionState(ConnectionStates.Disconnected);
                }
            }
        }

        void OnGazePoint(ref tobii_gaze_point_t gazePoint, IntPtr userData)
        {
            OnReportEyeData(new EyeData()
            {
                GazePoint = new Point(gazePoint.position_xy.x * m_screenSize.Width, gazePoint.position_xy.y * m_screenSize.Height),
                IsValid = gazePoint.validity == tobii_validity_t.TOBII_VALIDITY_VALID
            });
        }
    }
}
