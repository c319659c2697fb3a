/*
 * Base for tracker clients: subclasses report samples through OnReportEyeData and state through
 * SetConnectionState, and each real change of state is announced once.
 */
using System;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>
    /// 視線入力デバイスのクライアントの基底クラスです。
    /// イベントはデバイスのスレッドから発生します。
    /// </summary>
    public abstract class EyeGazeDeviceClient
    {
        readonly object m_stateLock = new object();

        /// <summary>視線データ（生データ）を通知します。</summary>
        internal event EventHandler<ReportEyeDataEventArgs> ReportEyeData;

        /// <summary>接続状態の変化を通知します。</summary>
        internal event EventHandler<ReportConnectionResultEventArgs> ReportConnectionResult;

        /// <summary>現在の接続状態を取得します。</summary>
        public ConnectionStates ConnectionState { get; private set; }

        /// <summary>デバイスに接続します。デバイスが見つからないときは false を返します。</summary>
        public abstract bool Connect();

        /// <summary>デバイスから切断します。</summary>
        public abstract void Disconnect();

        protected void OnReportEyeData(EyeData data)
        {
            this.ReportEyeData?.Invoke(this, new ReportEyeDataEventArgs(data));
        }

        /// <summary>
        /// 接続状態を変え、変わったときだけ通知します。
        /// </summary>
        protected void SetConnectionState(ConnectionStates state)
        {
            // The lock makes the compare and set atomic, so one caller announces a change; the
            // event is raised outside the lock.
            lock (m_stateLock)
            {
                if (this.ConnectionState == state)
                {
                    return;
                }
                this.ConnectionState = state;
            }
            this.ReportConnectionResult?.Invoke(this, new ReportConnectionResultEventArgs(state));
        }
    }
}
