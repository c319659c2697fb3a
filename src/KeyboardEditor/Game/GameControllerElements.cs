using System;

namespace Bririvia.Game
{
    /// <summary>
    /// Gamepad elements
    /// </summary>
    [Flags]
    public enum GameControllerElements : long
    {
        None = 0L, // 0x0000000000000000

        Home = 1L, // 0x0000000000000001
        Select = 2L, // 0x0000000000000002
        Start = 4L, // 0x0000000000000004
        R = 8L, // 0x0000000000000008
        RightTrigger = 16L, // 0x0000000000000010
        RightStick = 32L, // 0x0000000000000020
        L = 64L, // 0x0000000000000040
        LeftTrigger = 128L, // 0x0000000000000080
        LeftStick = 256L, // 0x0000000000000100
        RightX = 512L, // 0x0000000000000200
        RightY = 1024L, // 0x0000000000000400
        LeftX = 2048L, // 0x0000000000000800
        LeftY = 4096L, // 0x0000000000001000
        Up = 8192L, // 0x0000000000002000
        Down = 16384L, // 0x0000000000004000
        Left = 32768L, // 0x0000000000008000
        Right = 65536L, // 0x0000000000010000
        X = 131072L, // 0x0000000000020000
        A = 262144L, // 0x0000000000040000
        B = 524288L, // 0x0000000000080000
        Y = 1048576L, // 0x0000000000100000
        AccX = 2097152L, // 0x0000000000200000
        AccY = 4194304L, // 0x0000000000400000
        AccZ = 8388608L, // 0x0000000000800000
        GyroX = 16777216L, // 0x0000000001000000
        GyroY = 33554432L, // 0x0000000002000000
        GyroZ = 67108864L, // 0x0000000004000000
        Touch = 268435456L, // 0x0000000010000000
        TouchX = 536870912L, // 0x0000000020000000
        TouchY = 1073741824L, // 0x0000000040000000

        RightTriggerA = 1L << 32, // アナログ値を持つ右トリガ 
        LeftTriggerA = 1L << 33, // アナログ値を持つ左トリガ 

        AnalogElements = RightX | RightY | LeftX | LeftY | RightTriggerA | LeftTriggerA, //アナログ値を持つ要素を集めた値
    }
}
