namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// 画像ファイルを表示するスライドです。
    /// </summary>
    public class ImageSlideData : SlideDataBase
    {
        /// <summary>画像ファイルのパス</summary>
        public string InternalPath { get; set; }
    }
}
