/*
 * Selects whether a key renders its text or its image.
 */
namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// キーの表示モード。
    /// </summary>
    public enum ImageTextKeyDisplayModes
    {
        Text,
        Image
    }
}
