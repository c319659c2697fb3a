/*
 * Names which of the two analog sticks a setting refers to.
 */
namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// アナログスティックの種類。
    /// </summary>
    public enum AnalogStickTypes
    {
        LeftStick,
        RightStick
    }
}
