using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public class PlayStation4ElementKey : GameElementKey
    {
        public PlayStation4ElementKey()
        {
        }

        public PlayStation4ElementKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_operateElementValues = (GameControllerElementValue<PlayStation4Elements>[])info.GetValue("OperateElementValues", typeof(GameControllerElementValue<PlayStation4Elements>[]));
        }

        protected PlayStation4ElementKey(PlayStation4ElementKey source)
            : base(source)
        {
            this.OperateElementValues = source.OperateElementValues;
        }

        public override KeyButton Clone()
        {
            return new PlayStation4ElementKey(this);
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

        private GameControllerElementValue<PlayStation4Elements>[] m_operateElementValues;


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("OperateElementValues", m_operateElementValues);
            base.GetObjectData(info, context);
        }
    }
}
