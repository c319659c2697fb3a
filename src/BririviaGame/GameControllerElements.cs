/*
 * Defines a 64-bit flag set that names each button, stick axis, trigger, motion sensor and touch
 * input of a game controller. Several elements can be ORed into one value and passed to the
 * service methods that take GameControllerElements.
 */
using System;

namespace Bririvia.Game
{
    /// <summary>
    /// ゲームコントローラで使用する要素を表す列挙体です。
    /// 各値はフラグです。
    /// </summary>
    [Flags]
    public enum GameControllerElements : Int64
    {
        None            = 0x00000000_00000000,
        Home            = 0x00000000_00000001,
        Select          = 0x00000000_00000002,
        Start           = 0x00000000_00000004,
        R               = 0x00000000_00000008,
        RightTrigger    = 0x00000000_00000010,
        RightStick      = 0x00000000_00000020,
        L               = 0x00000000_00000040,
        LeftTrigger     = 0x00000000_00000080,
        LeftStick       = 0x00000000_00000100,
        RightX          = 0x00000000_00000200,
        RightY          = 0x00000000_00000400,
        LeftX           = 0x00000000_00000800,
        LeftY           = 0x00000000_00001000,
        Up              = 0x00000000_00002000,
        Down            = 0x00000000_00004000,
        Left            = 0x00000000_00008000,
        Right           = 0x00000000_00010000,
        X               = 0x00000000_00020000,
        A               = 0x00000000_00040000,
        B               = 0x00000000_00080000,
        Y               = 0x00000000_00100000,
        AccX            = 0x00000000_00200000,
        AccY            = 0x00000000_00400000,
        AccZ            = 0x00000000_00800000,
        GyroX           = 0x00000000_01000000,
        GyroY           = 0x00000000_02000000,
        GyroZ           = 0x00000000_04000000,
        /// <summary>
        /// Bit 0x08000000 is not assigned to any element, so Touch starts one bit past GyroZ's next
        /// neighbour.
        /// </summary>
        Touch           = 0x00000000_10000000,  // これで、最左フィンガーのタッチ有無を表す
        TouchX          = 0x00000000_20000000,  // これで、最左フィンガーの X 座標を表す
        TouchY          = 0x00000000_40000000,  // これで、最左フィンガーの Y 座標を表す
        /// <summary>
        /// From here on the bits lie above the low 32 bits, so the enum must be backed by Int64
        /// rather than the default int.
        /// </summary>
        RightTriggerA   = 0x00000001_00000000,
        LeftTriggerA    = 0x00000002_00000000,
        /// <summary>
        /// This is a combined mask, not a single element: it equals 0x3_00001E00, made of the four
        /// stick axes plus the two analog trigger bits. RightTrigger and LeftTrigger themselves are
        /// not included.
        /// </summary>
        AnalogElements  = RightX | RightY | LeftX | LeftY | RightTriggerA | LeftTriggerA
    }
}
