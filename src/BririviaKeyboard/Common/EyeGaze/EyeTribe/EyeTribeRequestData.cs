/*
 * Data-contract shapes for a request: category and request strings, plus a generic subclass adding
 * a typed payload.
 */
using System.Runtime.Serialization;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// 登録要求データを区切ったデータ。
    /// </summary>
    [DataContract]
    public class EyeTribeRequestData
    { 
        /// <summary>
        /// 登録要求データのカテゴリ。
        /// </summary>
        [DataMember]
        public string category { get; set; }
        
        /// <summary>
        /// 登録要求データの登録動作。
        /// </summary>
        [DataMember]
        public string request { get; set; }
    }


    /// <summary>
    /// Inherits category and request, so serialization emits all three members.
    /// </summary>
    [DataContract()]
    public class EyeTribeRequestData<T> : EyeTribeRequestData
    {
        /// <summary>
        /// With no Name set, the serialized key is the property name, values.
        /// </summary>
        [DataMember()]
        public T values { get; set; }
    }
}
