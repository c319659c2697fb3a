/*
 * Contract for a key that shows either text or a file's image, chosen by DisplayMode;
 * DisplayFileType is get-only here, so callers cannot assign it through this interface.
 */
using System.Windows.Media.Imaging;

namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// 文字または画像・動画を表示するキー。
    /// </summary>
    public interface IImageTextKey
    {
        string DisplayFile { get; set; }

        ImageTextKeyDisplayModes DisplayMode { get; set; }

        Bririvia.Common.FileTypes DisplayFileType { get; }

        BitmapSource Image { get; set; }

        string Text { get; set; }
    }
}
