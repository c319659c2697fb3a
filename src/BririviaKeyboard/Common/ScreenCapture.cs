using System.Drawing;

namespace Bririvia.Keyboard.Common
{
    /// <summary>
    /// 画面のキャプチャ
    /// </summary>
    public static class ScreenCapture
    {
        /// <summary>
        /// 画面の position から size の範囲 (ピクセル) を画像にします。
        /// </summary>
        public static Bitmap CaptureScreen(System.Windows.Point position, System.Windows.Size size)
        {
            var image = new Bitmap((int)size.Width, (int)size.Height);
            using (var graphics = Graphics.FromImage(image))
            {
                graphics.CopyFromScreen((int)position.X, (int)position.Y, 0, 0, image.Size);
            }
            return image;
        }
    }
}
