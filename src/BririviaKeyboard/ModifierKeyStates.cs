/*
 * Bit flags for the held modifier keys; Shift plus Ctrl is 0x3, and None means no bits are set.
 */
namespace Bririvia.Keyboard
{
    /// <summary>
    /// 押されている修飾キー
    /// </summary>
    [System.Flags]
    public enum ModifierKeyStates
    {
        None = 0,
        ShiftMask = 0x1,
        CtrlMask = 0x2,
        AltMask = 0x4,
        WinMask = 0x8
    }
}
