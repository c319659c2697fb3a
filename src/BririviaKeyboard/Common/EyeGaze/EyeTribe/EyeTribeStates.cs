/*
 * GazeState bits are tested as flags, and EyeTribeClient treats a frame as valid only with Gaze
 * set. CalibrationPointState.Valid decides which points GazePointAdjuster corrects with.
 */
using System;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// フレームのトラッキング状態（state のビット）です。
    /// </summary>
    [Flags]
    public enum GazeState
    {
        Gaze = 0x1,
        Eyes = 0x2,
        Presence = 0x4,
        Fail = 0x8,
        Lost = 0x10
    }

    /// <summary>
    /// キャリブレーションポイントの状態です。
    /// </summary>
    public enum CalibrationPointState
    {
        NoData = 0,
        Resample = 1,
        Valid = 2
    }
}
