/*
 * Bit flags for PlayStation 4 inputs; Share and Options occupy the bits that Select and Start hold
 * in the PlayStation 3 set, so a value casts between the two unchanged. R2Analog and L2Analog need
 * bits 32 and 33, hence the long base; bits 27 and 31 have no member.
 */
using System;

namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// PlayStation 4 のコントローラ要素。各値は Bririvia.Game.GameControllerElements の同じ位置の要素と同じビットです。
    /// フェイスボタンは位置で対応します（上・右・下・左 = X・A・B・Y のビット。コントローラアダプタの出力 17・18・19・20）。
    /// </summary>
    [Flags]
    public enum PlayStation4Elements : long
    {
        None = 0x0,
        PS = 0x1,
        Share = 0x2,
        Options = 0x4,
        R1 = 0x8,
        R2 = 0x10,
        R3 = 0x20,
        L1 = 0x40,
        L2 = 0x80,
        L3 = 0x100,
        RightX = 0x200,
        RightY = 0x400,
        LeftX = 0x800,
        LeftY = 0x1000,
        Up = 0x2000,
        Down = 0x4000,
        Left = 0x8000,
        Right = 0x10000,
        Triangle = 0x20000,
        Circle = 0x40000,
        Cross = 0x80000,
        Square = 0x100000,
        AccX = 0x200000,
        AccY = 0x400000,
        AccZ = 0x800000,
        GyroX = 0x1000000,
        GyroY = 0x2000000,
        GyroZ = 0x4000000,
        Touch = 0x10000000,
        TouchX = 0x20000000,
        TouchY = 0x40000000,
        R2Analog = 0x100000000,
        L2Analog = 0x200000000
    }
}
