using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public class PlayStation4ComboKey : GameComboKey
    {
        public PlayStation4ComboKey()
        {
        }

        public PlayStation4ComboKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_inputData = info.GetString("InputData");
        }

        protected PlayStation4ComboKey(PlayStation4ComboKey source)
            : base(source)
        {
            this.InputData = source.InputData;
        }

        public override KeyButton Clone()
        {
            return new PlayStation4ComboKey(this);
        }


        [XmlAttribute]
        [Category("Action"),
        GameComboStringProperty(ControllerElementType = typeof(PlayStation4Elements))]
        public override string InputData
        {
            get { return this.m_inputData; }
            set
            {
                if (String.Compare(this.m_inputData, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("InputData", this.m_inputData, value));

                    this.m_inputData = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("InputData"));
                }
            }
        }

        private string m_inputData;


        public override Type GetGameControllerElementEnumType()
        {
            return typeof(PlayStation4Elements);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("InputData", m_inputData);
            base.GetObjectData(info, context);
        }
    }
}
