/*
 * Lists the eight functions a toggle key can switch on or off, such as clicks, drag and scroll.
 */
namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// 機能トグルキーの種類。
    /// </summary>
    public enum EyeConFunctionToggleKeyTypes
    {
        LeftClick,
        RightClick,
        DoubleClick,
        Drag,
        Scroll,
        EyeInputSwitch,
        MagnifyingGlass,
        ExtendedFunction
    }
}
