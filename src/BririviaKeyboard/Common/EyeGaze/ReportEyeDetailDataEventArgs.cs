/*
 * Carries one EyeDetailData value to event handlers; it is set once in the constructor and is
 * read-only afterwards because the setter is private.
 */
using System;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>視線の検出情報を通知するイベント用の引数</summary>
    class ReportEyeDetailDataEventArgs : EventArgs
    {
        /// <summary>視線の検出情報を取得する。</summary>
        public EyeDetailData Data { get; private set; }

        /// <summary>イベント引数を初期化する。</summary>
        /// <param name="eyeData">視線の検出情報</param>
        public ReportEyeDetailDataEventArgs(EyeDetailData eyeData)
        {
            this.Data = eyeData;
        }
    }
}
