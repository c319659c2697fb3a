using System.Xml.Serialization;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// スライド 1 枚のデータです。
    /// </summary>
    [XmlInclude(typeof(ImageSlideData))]
    public abstract class SlideDataBase
    {
        /// <summary>表示時間 (秒)</summary>
        public double DisplayTime { get; set; }
    }
}
