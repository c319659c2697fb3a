/*
 * Pairs one controller element, an enum member of T, with a signed byte value and raises
 * PropertyChanged when either changes. Both properties are XML attributes, and binary
 * serialization goes through ISerializable.
 */
using Bririvia.Common;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    /// 
    /// ゲームパッドのボタン及びトリガーの入力値を示すクラスです。
    /// 
    /// ゲームパッドを構成するボタンやトリガーの列挙を表すEnum型。
    [Serializable]
    public class GameControllerElementValue<T> : INotifyPropertyChanged, ISerializable
    {

        /// 
        /// GameControllerElementValueクラスの新しいインスタンスを初期化します。
        /// 
        public GameControllerElementValue()
        {
        }

        /// 
        /// SerializationInfoで指定されたデータから、GameControllerElementValueクラスの
        /// 新しいインスタンスを初期化します。
        /// 
        /// 
        /// オブジェクト データのシリアル化または逆シリアル化に必要な情報を保有しているInfoオブジェクト。
        /// 
        /// 
        /// ストリームの送信元または送信先に関する文脈情報。
        /// 
        public GameControllerElementValue(SerializationInfo info, StreamingContext context)
        {
            // Reads the two entries GetObjectData writes. Value is read as an sbyte, so its range
            // is -128 to 127.
            m_element = (T)info.GetValue("Element", typeof(T));
            m_value = info.GetSByte("Value");
        }

        /// 
        /// ゲームコンのボタンを表す要素を取得または設定します。
        /// 
        [XmlAttribute]
        public T Element
        {
            get { return m_element; }
            set
            {
                // Object.Equals is used because == is not available on an unconstrained T; enum
                // values compare by type and value.
                if (!Object.Equals(m_element, value))
                {
                    m_element = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Element"));
                }
            }
        }

        /// 
        /// ボタンの値を取得または設定します。
        /// 
        [XmlAttribute]
        public sbyte Value
        {
            get { return m_value; }
            set
            {
                if (m_value != value)
                {
                    m_value = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Value"));
                }
            }
        }

        #region method ISerializable

        /// 
        /// シリアル化情報を設定してオブジェクトを返します。
        /// 
        /// 返すSerializationInfo。
        /// 返すコンテキスト。
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the same two names the serialization constructor reads. There is no base data
            // to add.
            info.AddValue("Element", m_element);
            info.AddValue("Value", m_value);
        }

        #endregion

        #region Event Handler


        /// 
        /// プロパティ値が変更された時に発生します。
        /// 
        public event PropertyChangedEventHandler PropertyChanged;

        /// 
        /// PropertyChangedイベントを発生させる。
        /// 
        /// PropertyChangedEventArgs。
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
        #region member
        private T m_element;
        private sbyte m_value;
        #endregion
    }
}
