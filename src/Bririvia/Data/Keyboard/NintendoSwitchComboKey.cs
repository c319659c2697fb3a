/*
 * Defines a combo key whose InputData string is tied to NintendoSwitchElements, both by the
 * attribute on the property and by GetGameControllerElementEnumType. The string is persisted as an
 * XML attribute and under the name InputData in the serialization stream, with base data written
 * after it.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable()]
    public class NintendoSwitchComboKey : GameComboKey
    {
        private string m_inputData;

        public NintendoSwitchComboKey()
        {
        }

        public NintendoSwitchComboKey(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Assigns the field directly, so restoring raises no change events.
            m_inputData = info.GetString("InputData");
        }

        protected NintendoSwitchComboKey(NintendoSwitchComboKey source)
            : base(source)
        {
            // Goes through the setter, so copying a non-null value raises change events on the new
            // key.
            this.InputData = source.InputData;
        }

        public override KeyButton Clone()
        {
            return new NintendoSwitchComboKey(this);
        }

        [XmlAttribute()]
        [Category("Action")]
        [GameComboStringProperty(ControllerElementType = typeof(NintendoSwitchElements))]
        public override string InputData
        {
            get
            {
                return m_inputData;
            }
            set
            {
                // Culture-sensitive comparison: two nulls count as equal, but null and an empty
                // string do not.
                if (String.Compare(m_inputData, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("InputData", m_inputData, value));
                    m_inputData = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("InputData"));
                }
            }
        }

        /// <summary>
        /// Reports the same enum type as the attribute on InputData.
        /// </summary>
        public override Type GetGameControllerElementEnumType()
        {
            return typeof(NintendoSwitchElements);
        }

        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            info.AddValue("InputData", m_inputData);
            base.GetObjectData(info, context);
        }
    }
}
