using System;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// イベント引数。
    /// </summary>
    public class CalibrationEventArgs : EventArgs
    {
        #region コンストラクタ

        /// <summary>
        /// 指定した結果で初期化するコンストラクタ。
        /// </summary>
        /// <param name="isSucceeded">成功したら true。</param>
        public CalibrationEventArgs(bool isSucceeded)
        {
            // 成功フラグを設定する。
            this.IsSucceeded = isSucceeded;
        }

        /// <summary>
        /// 指定した結果、失敗時のメッセージで初期化するコンストラクタ。
        /// </summary>
        /// <param name="isSucceeded">成功したら true。</param>
        /// <param name="message">失敗時のメッセージ。</param>
        public CalibrationEventArgs(bool isSucceeded, string message)
        {
            // 初期化。
            this.IsSucceeded = isSucceeded;
            // Message stays null when the one-argument constructor is used, so readers must check
            // IsSucceeded before relying on it. Both setters are private, so the result cannot
            // change after the event is raised.
            this.Message = message;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 正常終了時はTrue、なんらかの失敗をしたらfalse。
        /// </summary>
        public bool IsSucceeded { get; private set; }

        /// <summary>
        /// 失敗時のメッセージを取得。
        /// </summary>
        public string Message { get; private set; }

        #endregion
    }

    /// <summary>
    /// Raised with the tracker's result data once calibration finishes; unlike CalibrationEventArgs
    /// it carries no success flag or message of its own.
    /// </summary>
    public class CalibrationCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public CalibrationCompletedEventArgs(CalibrationResultData data)
        {
            // The data is stored as given, with no null check, so a null result reaches handlers
            // unchanged.
            this.Data = data;
        }

        /// <summary>
        /// Calibration data.
        /// </summary>
        public CalibrationResultData Data { get; private set; }
    }
}
