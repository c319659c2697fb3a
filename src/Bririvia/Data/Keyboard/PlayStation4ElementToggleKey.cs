using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public class PlayStation4ElementToggleKey : GameElementToggleKey
    {
        public PlayStation4ElementToggleKey()
        {
        }

        public PlayStation4ElementToggleKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_operateElementValues = (GameControllerElementValue<PlayStation4Elements>[])info.GetValue("OperateElementValues", typeof(GameControllerElementValue<PlayStation4Elements>[]));
            this.m_additionalOperateElementValues = (GameControllerElementValue<PlayStation4Elements>[])info.GetValue("AdditionalOperateElementValues", typeof(GameControllerElementValue<PlayStation4Elements>[]));
        }

        protected PlayStation4ElementToggleKey(PlayStation4ElementToggleKey source)
            : base(source)
        {
            this.OperateElementValues = source.OperateElementValues;
            this.AdditionalOperateElementValues = source.AdditionalOperateElementValues;
        }

        public override KeyButton Clone()
        {
            return new PlayStation4ElementToggleKey(this);
        }


        [Category("Action")]
        public GameControllerElementValue<PlayStation4Elements>[] OperateElementValues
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
        public GameControllerElementValue<PlayStation4Elements>[] AdditionalOperateElementValues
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

        private GameControllerElementValue<PlayStation4Elements>[] m_operateElementValues;
        private GameControllerElementValue<PlayStation4Elements>[] m_additionalOperateElementValues;


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("OperateElementValues", m_operateElementValues);
            info.AddValue("AdditionalOperateElementValues", m_additionalOperateElementValues);
            base.GetObjectData(info, context);
        }
    }
}
