/*
 * Defines an element key that holds an array of NintendoSwitchElements values to operate. It
 * raises before-change and after-change events when a different array reference is assigned. The
 * array is persisted by name in the serialization stream.
 */
using Bririvia.Common;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable()]
    public class NintendoSwitchElementKey : GameElementKey
    {
        private GameControllerElementValue<NintendoSwitchElements>[] m_operateElementValues;

        public NintendoSwitchElementKey()
        {
        }

        public NintendoSwitchElementKey(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the array straight into the field without events; a missing entry makes
            // GetValue throw.
            m_operateElementValues = (GameControllerElementValue<NintendoSwitchElements>[])
               info.GetValue("OperateElementValues", typeof(GameControllerElementValue<NintendoSwitchElements>[]));
        }

        protected NintendoSwitchElementKey(NintendoSwitchElementKey source)
            : base(source)
        {
            // The clone receives the same array reference, so editing an element in place affects
            // both keys.
            this.OperateElementValues = source.OperateElementValues;
        }

        public override KeyButton Clone()
        {
            return new NintendoSwitchElementKey(this);
        }

        #region Properties

        [Category("Action")]
        public GameControllerElementValue<NintendoSwitchElements>[] OperateElementValues
        {
            get { return m_operateElementValues; }
            set
            {
                // Compares references only: assigning an equal but separate array raises events,
                // while editing the current array's elements raises none.
                if (m_operateElementValues != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("OperateElementValues", m_operateElementValues, value));
                    m_operateElementValues = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("OperateElementValues"));
                }
            }
        }

        #endregion

        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            info.AddValue("OperateElementValues", m_operateElementValues);
            base.GetObjectData(info, context);
        }
    }
}
