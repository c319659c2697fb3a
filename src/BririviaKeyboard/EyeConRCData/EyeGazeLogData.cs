/*
 * Holds one recording's gaze, fixation and eye-position samples in three get-only lists that
 * callers fill. Save hands the whole object to RecordDataFile, which writes it as XML with each
 * list in its current order.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// 1 回の記録の視線ログ (.ecrc) です。各ログの時間は最初の検出からの秒数です。
    /// </summary>
    public class EyeGazeLogData
    {
        /// <summary>記録を開始した日時</summary>
        public DateTime LogDateTime { get; set; }

        /// <summary>画面の解像度 (ピクセル)</summary>
        public Size DisplayResolution { get; set; }

        public List<GazePointLog> GazePointLogs { get; } = new List<GazePointLog>();

        public List<FixedPointLog> FixedPointLogs { get; } = new List<FixedPointLog>();

        public List<EyePositionLog> EyePositionLogs { get; } = new List<EyePositionLog>();

        public static void Save(string path, EyeGazeLogData logData)
        {
            RecordDataFile.Save(path, logData);
        }
    }
}
