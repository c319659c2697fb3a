/*
 * Bit flags for the Switch controller's buttons, sticks, motion and touch inputs, so one value can
 * name several at once. The long base type is required because ZRAnalog and ZLAnalog sit at bits
 * 32 and 33, past the range of int. No member uses bit 27 or bit 31, and None, being zero, passes
 * HasFlag for every value.
 */
using System;

namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// Nintendo Switch のコントローラ要素。各値は Bririvia.Game.GameControllerElements の同じ位置の要素と同じビットです。
    /// フェイスボタンは位置で対応します（上・右・下・左 = X・A・B・Y のビット。コントローラアダプタの出力 17・18・19・20）。
    /// </summary>
    [Flags]
    public enum NintendoSwitchElements : long
    {
        None = 0x0,
        Home = 0x1,
        Minus = 0x2,
        Plus = 0x4,
        R = 0x8,
        ZR = 0x10,
        RStick = 0x20,
        L = 0x40,
        ZL = 0x80,
        LStick = 0x100,
        RightX = 0x200,
        RightY = 0x400,
        LeftX = 0x800,
        LeftY = 0x1000,
        Up = 0x2000,
        Down = 0x4000,
        Left = 0x8000,
        Right = 0x10000,
        X = 0x20000,
        A = 0x40000,
        B = 0x80000,
        Y = 0x100000,
        AccX = 0x200000,
        AccY = 0x400000,
        AccZ = 0x800000,
        GyroX = 0x1000000,
        GyroY = 0x2000000,
        GyroZ = 0x4000000,
        Touch = 0x10000000,
        TouchX = 0x20000000,
        TouchY = 0x40000000,
        ZRAnalog = 0x100000000,
        ZLAnalog = 0x200000000
    }
}
