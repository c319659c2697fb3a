using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public class PlayStation3ElementKey : GameElementKey
    {
        public PlayStation3ElementKey()
        {
        }

        public PlayStation3ElementKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_operateElementValues = (GameControllerElementValue<PlayStation3Elements>[])info.GetValue("OperateElementValues", typeof(GameControllerElementValue<PlayStation3Elements>[]));
        }

        protected PlayStation3ElementKey(PlayStation3ElementKey source)
            : base(source)
        {
            this.OperateElementValues = source.OperateElementValues;
        }

        public override KeyButton Clone()
        {
            return new PlayStation3ElementKey(this);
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

        private GameControllerElementValue<PlayStation3Elements>[] m_operateElementValues;


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("OperateElementValues", m_operateElementValues);
            base.GetObjectData(info, context);
        }
    }
}
