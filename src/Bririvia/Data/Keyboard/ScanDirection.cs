/*
 * Axis along which scanning steps: horizontal or vertical.
 */
namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// スキャンの方向。
    /// </summary>
    public enum ScanDirection
    {
        Horizontal,
        Vertical
    }
}
