/*
 * Carries eye-tracking results to event handlers: one class wraps a raw EyeData sample, the other
 * a ConnectionStates outcome, each assigned once in its constructor.
 */
using System;
namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>イベントハンドラEyeEvent.onData用のパラメータクラス。
    /// 生データを持つ。</summary>
    internal class ReportEyeDataEventArgs : EventArgs
    {
        public ReportEyeDataEventArgs(EyeData eyeData)
        {
            this.Data = eyeData;
        }

        /// <summary>
        /// The private setter stops handlers from replacing the sample they receive.
        /// </summary>
        public EyeData Data { get; private set; }
    }

    /// <summary>イベントハンドラEyeEvent.onConnectionResut用のパラメータクラス。</summary>
    internal class ReportConnectionResultEventArgs : EventArgs
    {
        public ReportConnectionResultEventArgs(ConnectionStates state)
        {
            ConnectionState = state;
        }

        /// <summary>
        /// Assigned only by the constructor.
        /// </summary>
        public ConnectionStates ConnectionState { get; private set; }
    }
}
