using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public class XBox360ElementToggleKey : GameElementToggleKey
    {
        public XBox360ElementToggleKey()
        {
        }

        public XBox360ElementToggleKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_operateElementValues = (GameControllerElementValue<XBox360Elements>[])info.GetValue("OperateElementValues", typeof(GameControllerElementValue<XBox360Elements>[]));
            this.m_additionalOperateElementValues = (GameControllerElementValue<XBox360Elements>[])info.GetValue("AdditionalOperateElementValues", typeof(GameControllerElementValue<XBox360Elements>[]));
        }

        protected XBox360ElementToggleKey(XBox360ElementToggleKey source)
            : base(source)
        {
            this.OperateElementValues = source.OperateElementValues;
            this.AdditionalOperateElementValues = source.AdditionalOperateElementValues;
        }

        public override KeyButton Clone()
        {
            return new XBox360ElementToggleKey(this);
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

        [Category("Action")]
        public GameControllerElementValue<XBox360Elements>[] AdditionalOperateElementValues
        {
            get { return this.m_additionalOperateElementValues; }
            set
            {
                if (this.m_additionalOperateElementValues != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("AdditionalOperateElementValues", this.m_additionalOperateElementValues, value));

                    this.m_additionalOperateElementValues = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("AdditionalOperateElementValues"));
                }
            }
        }

        private GameControllerElementValue<XBox360Elements>[] m_operateElementValues;
        private GameControllerElementValue<XBox360Elements>[] m_additionalOperateElementValues;


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("OperateElementValues", m_operateElementValues);
            info.AddValue("AdditionalOperateElementValues", m_additionalOperateElementValues);
            base.GetObjectData(info, context);
        }
    }
}
