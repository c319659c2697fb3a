/*
 * Holds the settings of an analog-stick key on a keyboard layout, adding a stick type, a
 * neutral-area ratio, a pointer size and a switch flag to the KeyButton base. Each setter returns
 * early on an equal value, raises OnPropertyChange with the old and new value before storing, then
 * raises OnPropertyChanged. The same four values travel by three routes that must be kept in step:
 * XmlAttribute properties, GetObjectData paired with the serialization constructor under matching
 * string keys, and the copy constructor that Clone uses.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    // アナログスティックのキーを表現するキークラス
    [Serializable]
    public class AnalogStickKey : KeyButton
    {
        //----
        // 役割
        [XmlAttribute]
        [Category("Action")]
        public AnalogStickTypes AnalogStickType
        {
            get { return m_analogStickType; }
            set
            {
                if (m_analogStickType != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(AnalogStickType), m_analogStickType, value));
                    m_analogStickType = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(AnalogStickType)));
                }
            }
        }

        // アナログスティックの中立領域
        [XmlAttribute]
        [Category("Action")]
        public double NeutralAreaRatio
        {
            get { return m_neutralAreaRatio; }
            set
            {
                // The setter takes any double with no range check; only the parameterless
                // constructor supplies the 0.15 starting value.
                if (m_neutralAreaRatio != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(NeutralAreaRatio), m_neutralAreaRatio, value));
                    m_neutralAreaRatio = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(NeutralAreaRatio)));
                }
            }
        }

        // インジケータのサイズ
        [XmlAttribute]
        [KeyboardPropertyCategory("Display")]
        public double PointerSize
        {
            get { return m_pointerSize; }
            set
            {
                if (m_pointerSize != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(PointerSize), m_pointerSize, value));
                    m_pointerSize = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(PointerSize)));
                    // PointerOffset is computed from PointerSize, so its change notice is raised
                    // here too; without it, anything bound to the offset would keep showing the
                    // old value.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(PointerOffset)));
                }
            }
        }

        // アナログスティックをスイッチとして扱うか
        [XmlAttribute]
        [Category("Action")]
        public bool UseSwitch
        {
            get { return m_useSwitch; }
            set
            {
                if (m_useSwitch != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(UseSwitch), m_useSwitch, value));
                    m_useSwitch = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(UseSwitch)));
                }
            }
        }

        //----
        // 状態
        public double PointerOffset
        {
            // Negated half of the pointer size, so moving the indicator by this amount centres it
            // on its point; with the default size of 15 the offset is -7.5.
            get { return -PointerSize / 2; }
        }

        //-------
        // 保存できないプロパティを再定義
        [Browsable(false)]
        [XmlAttribute]
        public new string FontName
        {
            // Hides the base FontName with new so it can carry Browsable(false) and its own
            // XmlAttribute; reads and writes pass straight through to the base property.
            get { return base.FontName; }
            set { base.FontName = value; }
        }

        //-------
        // シリアライズ用
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key strings must match the ones read in the serialization constructor; a value
            // added to one side only will not round-trip.
            info.AddValue("AnalogStickType", m_analogStickType);
            info.AddValue("NeutralAreaRatio", m_neutralAreaRatio);
            info.AddValue("PointerSize", m_pointerSize);
            info.AddValue("UseSwitch", m_useSwitch);

            // The base class adds its own values to the same info after this class's four entries.
            base.GetObjectData(info, context);
        }

        //----
        // 内部で使用するメソッド
        public AnalogStickKey()
        {
            // These defaults apply to newly created keys only; neither the serialization
            // constructor nor the copy constructor runs this constructor.
            m_neutralAreaRatio = 0.15;
            m_pointerSize = 15;
        }
        // シリアライズのために必要なコンストラクタ
        public AnalogStickKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Every key is read unconditionally, so serialized data lacking one of these four
            // entries makes the matching Get call throw.
            m_analogStickType = (AnalogStickTypes)info.GetValue("AnalogStickType", typeof(AnalogStickTypes));
            m_neutralAreaRatio = info.GetDouble("NeutralAreaRatio");
            m_pointerSize = info.GetDouble("PointerSize");
            m_useSwitch = info.GetBoolean("UseSwitch");
        }

        // コピーコンストラクタ
        protected AnalogStickKey(AnalogStickKey source)
            : base(source)
        {
            // Values are copied through the setters, and the fields start at their type defaults
            // here, so each copied value that differs raises both change notifications during
            // construction.
            AnalogStickType = source.AnalogStickType;
            NeutralAreaRatio = source.NeutralAreaRatio;
            PointerSize = source.PointerSize;
            UseSwitch = source.UseSwitch;
        }

        // コピーを作る仮想メソッドの実態
        public override KeyButton Clone()
        {
            // Returned as KeyButton, so callers can copy any key through the base type without
            // knowing its concrete class.
            return new AnalogStickKey(this);
        }

        //----
        // 内部で使用する変数
        private AnalogStickTypes m_analogStickType;
        private double m_neutralAreaRatio;
        private double m_pointerSize;
        private bool m_useSwitch;
    }
}
