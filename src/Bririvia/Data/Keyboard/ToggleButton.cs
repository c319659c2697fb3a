using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public abstract class ToggleButton : KeyButton
    {
        protected ToggleButton()
        {
        }

        public ToggleButton(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.m_autoReset = info.GetBoolean("AutoReset");
            this.m_isThreeState = info.GetBoolean("IsThreeState");
        }

        protected ToggleButton(ToggleButton source)
            : base(source)
        {
            this.AutoReset = source.AutoReset;
            this.IsThreeState = source.IsThreeState;
        }


        [XmlAttribute]
        [KeyboardPropertyCategory("Other")]
        public bool AutoReset
        {
            get { return this.m_autoReset; }
            set
            {
                if (this.m_autoReset != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("AutoReset", this.m_autoReset, value));

                    this.m_autoReset = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("AutoReset"));
                }
            }
        }

        [XmlAttribute]
        [KeyboardPropertyCategory("Other")]
        public bool IsThreeState
        {
            get { return this.m_isThreeState; }
            set
            {
                if (this.m_isThreeState != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("IsThreeState", this.m_isThreeState, value));

                    this.m_isThreeState = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsThreeState"));
                }
            }
        }

        private bool m_autoReset;

        private bool m_isThreeState;


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AutoReset", m_autoReset);
            info.AddValue("IsThreeState", m_isThreeState);
            base.GetObjectData(info, context);
        }
    }
}
