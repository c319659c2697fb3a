/*
 * Defines a game key layout tied to NintendoSwitchElements with five combo strings, Combo1 to
 * Combo5, each written as an XML attribute and tagged with the element enum. Every combo setter
 * compares with a culture-sensitive check. On a change it raises OnPropertyChange with the old and
 * new values, stores the value, then raises OnPropertyChanged. CreateCloneInstance supplies a
 * blank instance of this type for cloning, and GetGameControllerElementEnumType reports the
 * element enum.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Bririvia.Data.Keyboard
{
    public class NintendoSwitchKeyLayout : GameKeyLayout
    {
        private string m_combo1;
        private string m_combo2;
        private string m_combo3;
        private string m_combo4;
        private string m_combo5;

        public NintendoSwitchKeyLayout()
        {
        }

        /// <summary>
        /// Returns an empty layout of this exact type; this method itself copies no combo values.
        /// </summary>
        protected override KeyLayout CreateCloneInstance()
        {
            return new NintendoSwitchKeyLayout();
        }

        /// <summary>
        /// Matches the ControllerElementType named on each combo property, so both report
        /// NintendoSwitchElements.
        /// </summary>
        public override Type GetGameControllerElementEnumType()
        {
            return typeof(NintendoSwitchElements);
        }

        [XmlAttribute()]
        [Category("Action")]
        [GameComboStringProperty(ControllerElementType = typeof(NintendoSwitchElements))]
        public override string Combo1
        {
            get
            {
                return m_combo1;
            }
            set
            {
                // Null and an empty string compare as different, so replacing one with the other
                // counts as a change and raises both events.
                if (String.Compare(m_combo1, value, StringComparison.CurrentCulture) != 0)
                {
                    // The before-change event fires while the old value is still stored, so
                    // handlers see both old and new.
                    OnPropertyChange(new PropertyChangeEventArgs("Combo1", m_combo1, value));
                    m_combo1 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo1"));
                }
            }
        }

        [XmlAttribute()]
        [Category("Action")]
        [GameComboStringProperty(ControllerElementType = typeof(NintendoSwitchElements))]
        public override string Combo2
        {
            get
            {
                return m_combo2;
            }
            set
            {
                // Same change rule as Combo1: two nulls are equal, null versus empty is a change.
                if (String.Compare(m_combo2, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo2", m_combo2, value));
                    m_combo2 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo2"));
                }
            }
        }

        [XmlAttribute()]
        [Category("Action")]
        [GameComboStringProperty(ControllerElementType = typeof(NintendoSwitchElements))]
        public override string Combo3
        {
            get
            {
                return m_combo3;
            }
            set
            {
                // Same change rule as Combo1.
                if (String.Compare(m_combo3, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo3", m_combo3, value));
                    m_combo3 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo3"));
                }
            }
        }

        [XmlAttribute()]
        [Category("Action")]
        [GameComboStringProperty(ControllerElementType = typeof(NintendoSwitchElements))]
        public override string Combo4
        {
            get
            {
                return m_combo4;
            }
            set
            {
                // Same change rule as Combo1.
                if (String.Compare(m_combo4, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo4", m_combo4, value));
                    m_combo4 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo4"));
                }
            }
        }

        [XmlAttribute()]
        [Category("Action")]
        [GameComboStringProperty(ControllerElementType = typeof(NintendoSwitchElements))]
        public override string Combo5
        {
            get
            {
                return m_combo5;
            }
            set
            {
                // Same change rule as Combo1; the before-change event precedes the store and the
                // after-change event follows it.
                if (String.Compare(m_combo5, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo5", m_combo5, value));
                    m_combo5 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo5"));
                }
            }
        }
    }
}
