using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace Bririvia.Keyboard.Common
{
    public static partial class MiscHelper
    {
        /// <summary>
        /// 画像を size パーセントの大きさ、quality (0～100) の画質の JPEG で保存します。
        /// </summary>
        public static void SaveImage(string path, Bitmap image, int size, int quality)
        {
            var encoder = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
            using (var parameters = new EncoderParameters(1))
            using (var scaled = new Bitmap(image, image.Width * size / 100, image.Height * size / 100))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                scaled.Save(path, encoder, parameters);
            }
        }
    }
}
