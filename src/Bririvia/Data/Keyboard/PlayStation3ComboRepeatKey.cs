using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public class PlayStation3ComboRepeatKey : GameComboRepeatKey
    {
        public PlayStation3ComboRepeatKey()
        {
        }

        public PlayStation3ComboRepeatKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_inputData = info.GetString("InputData");
        }

        protected PlayStation3ComboRepeatKey(PlayStation3ComboRepeatKey source)
            : base(source)
        {
            this.InputData = source.InputData;
        }

        public override KeyButton Clone()
        {
            return new PlayStation3ComboRepeatKey(this);
        }


        [XmlAttribute]
        [Category("Action"),
        GameComboStringProperty(ControllerElementType = typeof(PlayStation3Elements))]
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
            return typeof(PlayStation3Elements);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("InputData", m_inputData);
            base.GetObjectData(info, context);
        }
    }
}
