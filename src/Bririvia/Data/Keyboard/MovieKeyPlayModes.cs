/*
 * Six ways a movie key can start playback, from immediate play to click-driven modes.
 */
namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// 動画キーの再生モード。
    /// </summary>
    public enum MovieKeyPlayModes
    {
        Immediately,
        ShowPreview,
        PlayByMouseOver,
        Click,
        ClickInCurrentKeyLayout,
        ClickInKeyboard
    }
}
