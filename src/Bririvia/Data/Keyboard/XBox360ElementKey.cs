using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public class XBox360ElementKey : GameElementKey
    {
        public XBox360ElementKey()
        {
        }

        public XBox360ElementKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_operateElementValues = (GameControllerElementValue<XBox360Elements>[])info.GetValue("OperateElementValues", typeof(GameControllerElementValue<XBox360Elements>[]));
        }

        protected XBox360ElementKey(XBox360ElementKey source)
            : base(source)
        {
            this.OperateElementValues = source.OperateElementValues;
        }

        public override KeyButton Clone()
        {
            return new XBox360ElementKey(this);
        }


        [Category("Action")]
        public GameControllerElementValue<XBox360Elements>[] OperateElementValues
        {
            get { return this.m_operateElementValues; }
            set
            {
                if (this.m_operateElementValues != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("OperateElementValues", this.m_operateElementValues, value));

                    this.m_operateElementValues = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("OperateElementValues"));
                }
            }
        }

        private GameControllerElementValue<XBox360Elements>[] m_operateElementValues;


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("OperateElementValues", m_operateElementValues);
            base.GetObjectData(info, context);
        }
    }
}
