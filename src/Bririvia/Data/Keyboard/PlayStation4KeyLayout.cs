using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    public class PlayStation4KeyLayout : GameKeyLayout
    {
        public PlayStation4KeyLayout()
        {
        }

        protected override KeyLayout CreateCloneInstance()
        {
            return new PlayStation4KeyLayout();
        }

        public override Type GetGameControllerElementEnumType()
        {
            return typeof(PlayStation4Elements);
        }

        [XmlAttribute]
        [Category("Action")]
        [GameComboStringPropertyAttribute(ControllerElementType = typeof(PlayStation4Elements))]
        public override string Combo1
        {
            get { return this.m_combo1; }
            set
            {
                if (String.Compare(this.m_combo1, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo1", this.m_combo1, value));

                    this.m_combo1 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo1"));
                }
            }
        }

        [XmlAttribute]
        [Category("Action")]
        [GameComboStringPropertyAttribute(ControllerElementType = typeof(PlayStation4Elements))]
        public override string Combo2
        {
            get { return this.m_combo2; }
            set
            {
                if (String.Compare(this.m_combo2, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo2", this.m_combo2, value));

                    this.m_combo2 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo2"));
                }
            }
        }

        [XmlAttribute]
        [Category("Action")]
        [GameComboStringPropertyAttribute(ControllerElementType = typeof(PlayStation4Elements))]
        public override string Combo3
        {
            get { return this.m_combo3; }
            set
            {
                if (String.Compare(this.m_combo3, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo3", this.m_combo3, value));

                    this.m_combo3 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo3"));
                }
            }
        }

        [XmlAttribute]
        [Category("Action")]
        [GameComboStringPropertyAttribute(ControllerElementType = typeof(PlayStation4Elements))]
        public override string Combo4
        {
            get { return this.m_combo4; }
            set
            {
                if (String.Compare(this.m_combo4, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo4", this.m_combo4, value));

                    this.m_combo4 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo4"));
                }
            }
        }

        [XmlAttribute]
        [Category("Action")]
        [GameComboStringPropertyAttribute(ControllerElementType = typeof(PlayStation4Elements))]
        public override string Combo5
        {
            get { return this.m_combo5; }
            set
            {
                if (String.Compare(this.m_combo5, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Combo5", this.m_combo5, value));

                    this.m_combo5 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Combo5"));
                }
            }
        }


        private string m_combo1;
        private string m_combo2;
        private string m_combo3;
        private string m_combo4;
        private string m_combo5;
    }
}
