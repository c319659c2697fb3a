/*
 * Carries one EyeGazeData frame as the payload of an EventArgs-derived event argument, set once by
 * the constructor and read-only afterwards through Data.
 */
using System;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// 視線フレームデータ受信イベント引数。
    /// </summary>
    public class EyeTribeFrameDataReceivedEventArgs : EventArgs
    {
        #region コンストラクタ

        /// <summary>
        /// 指定したEyeGazeDataで初期化するコンストラクタ。
        /// </summary>
        /// <param name="eyeData">EyeGazeData。</param>
        public EyeTribeFrameDataReceivedEventArgs(EyeGazeData eyeData)
        {
            // The value is stored without a null check, so a null eyeData yields an argument whose
            // Data is null.
            this.Data = eyeData;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// データを取得する。
        /// </summary>
        public EyeGazeData Data { get; private set; }

        #endregion
    }
}
