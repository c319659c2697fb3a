using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public class PlayStation3ElementToggleKey : GameElementToggleKey
    {
        public PlayStation3ElementToggleKey()
        {
        }

        public PlayStation3ElementToggleKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_operateElementValues = (GameControllerElementValue<PlayStation3Elements>[])info.GetValue("OperateElementValues", typeof(GameControllerElementValue<PlayStation3Elements>[]));
            this.m_additionalOperateElementValues = (GameControllerElementValue<PlayStation3Elements>[])info.GetValue("AdditionalOperateElementValues", typeof(GameControllerElementValue<PlayStation3Elements>[]));
        }

        protected PlayStation3ElementToggleKey(PlayStation3ElementToggleKey source)
            : base(source)
        {
            this.OperateElementValues = source.OperateElementValues;
            this.AdditionalOperateElementValues = source.AdditionalOperateElementValues;
        }

        public override KeyButton Clone()
        {
            return new PlayStation3ElementToggleKey(this);
        }


        [Category("Action")]
        public GameControllerElementValue<PlayStation3Elements>[] OperateElementValues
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
        public GameControllerElementValue<PlayStation3Elements>[] AdditionalOperateElementValues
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

        private GameControllerElementValue<PlayStation3Elements>[] m_operateElementValues;
        private GameControllerElementValue<PlayStation3Elements>[] m_additionalOperateElementValues;


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("OperateElementValues", m_operateElementValues);
            info.AddValue("AdditionalOperateElementValues", m_additionalOperateElementValues);
            base.GetObjectData(info, context);
        }
    }
}
