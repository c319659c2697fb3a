using System.Runtime.Serialization;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// ポーリング有無の要求値。
    /// </summary>
    [DataContract]
    public class PushRequestData
    {
        /// <summary>
        /// true:ポーリングあり(原則こちらで固定。理由としてはGetで全量の情報が取れるので、複雑な処理は必要ない）、false:なし。
        /// </summary>
        [DataMember]
        public bool push { get; set; }

        /// <summary>
        /// バージョン。常に1を設定
        /// </summary>
        [DataMember]
        public int version { get; set; }
    }

    /// <summary>
    /// キャリブレーション開始点数の通知値。
    /// </summary>
    [DataContract]
    public class CalibrationStartRequestData
    {
        /// <summary>
        /// 使用する点数。
        /// </summary>
        [DataMember]
        public int pointcount { get; set; }
    }

    /// <summary>
    /// キャリブレーションポイントデータの要求値。
    /// </summary>
    [DataContract]
    public class CalibrationStartPointRequestData
    {
        /// <summary>
        /// 生成するポイントのX座標。
        /// </summary>
        [DataMember]
        public int x { get; set; }

        /// <summary>
        /// 生成するポイントのY座標。
        /// </summary>
        [DataMember]
        public int y { get; set; }
    }
}
