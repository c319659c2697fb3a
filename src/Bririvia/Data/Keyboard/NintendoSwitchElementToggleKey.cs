/*
 * Defines a toggle element key holding two arrays of NintendoSwitchElements values, a main set and
 * an additional set. Each setter compares array references and raises before-change and
 * after-change events only when a different array is assigned. Both arrays are read and written by
 * name in the serialization stream, ahead of the base data. A clone shares both arrays with its
 * source.
 */
using Bririvia.Common;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable()]
    public class NintendoSwitchElementToggleKey : GameElementToggleKey
    {
        private GameControllerElementValue<NintendoSwitchElements>[] m_operateElementValues;
        private GameControllerElementValue<NintendoSwitchElements>[] m_additionalOperateElementValues;

        public NintendoSwitchElementToggleKey()
        {
        }

        public NintendoSwitchElementToggleKey(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Both entries are required by name; a missing one makes GetValue throw, and the
            // fields are set without events.
            m_operateElementValues = (GameControllerElementValue<NintendoSwitchElements>[])
                info.GetValue("OperateElementValues", typeof(GameControllerElementValue<NintendoSwitchElements>[]));
            m_additionalOperateElementValues = (GameControllerElementValue<NintendoSwitchElements>[])
                info.GetValue("AdditionalOperateElementValues", typeof(GameControllerElementValue<NintendoSwitchElements>[]));
        }

        protected NintendoSwitchElementToggleKey(NintendoSwitchElementToggleKey source)
            : base(source)
        {
            // Both arrays are shared by reference with the source rather than copied element by
            // element.
            this.OperateElementValues = source.OperateElementValues;
            this.AdditionalOperateElementValues = source.AdditionalOperateElementValues;
        }

        public override KeyButton Clone()
        {
            return new NintendoSwitchElementToggleKey(this);
        }

        #region Properties

        [Category("Action")]
        public GameControllerElementValue<NintendoSwitchElements>[] OperateElementValues
        {
            get { return m_operateElementValues; }
            set
            {
                // Reference check, so in-place edits to the array's elements raise no event.
                if (m_operateElementValues != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("OperateElementValues", m_operateElementValues, value));
                    m_operateElementValues = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("OperateElementValues"));
                }
            }
        }

        /// <summary>
        /// Second set, stored and persisted independently of OperateElementValues; nothing in this
        /// class combines the two.
        /// </summary>
        [Category("Action")]
        public GameControllerElementValue<NintendoSwitchElements>[] AdditionalOperateElementValues
        {
            get { return m_additionalOperateElementValues; }
            set
            {
                // Same reference rule as OperateElementValues: only assigning a different array
                // counts as a change.
                if (m_additionalOperateElementValues != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("AdditionalOperateElementValues", m_additionalOperateElementValues, value));
                    m_additionalOperateElementValues = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("AdditionalOperateElementValues"));
                }
            }
        }

        #endregion

        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            // Names must match those read by the serialization constructor.
            info.AddValue("OperateElementValues", m_operateElementValues);
            info.AddValue("AdditionalOperateElementValues", m_additionalOperateElementValues);
            base.GetObjectData(info, context);
        }
    }
}
