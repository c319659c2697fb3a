using System;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// 1 回の記録の概要です。記録のファイル名とスライドフォルダ名は RecordTime から作られます。
    /// </summary>
    public class RecordSummary
    {
        /// <summary>記録を開始した日時</summary>
        public DateTime RecordTime { get; set; }

        /// <summary>カメラの映像を記録できたかどうか</summary>
        public bool VideoRecorded { get; set; }
    }
}
