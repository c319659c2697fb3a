/*
 * Holds one named palette for key buttons: fourteen colors, each stored as text so XmlSerializer
 * writes it as an XML attribute. Every Color property is an XmlIgnore view over its Text twin,
 * parsing the text on each read and, on set, storing the color's string form and raising
 * PropertyChanged with the Color property's name only when that text changes. The Text properties
 * raise nothing themselves, so UpdateFrom and Clone copy the texts and then announce every Color
 * property in one pass. Null or empty text reads as Transparent.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// キーの配色のセット。キーは Name で配色を参照します。
    /// 各色は #AARRGGBB のテキストで保持し、シリアル化にはテキストのプロパティを使用します。
    /// </summary>
    [Serializable]
    public class KeyButtonColorSet : INotifyPropertyChanged
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; all texts start null, so
        /// every color reads as Transparent until one is assigned.
        /// </summary>
        public KeyButtonColorSet()
        {
        }

        /// <summary>
        /// Notifies only when the new name differs by ordinal comparison, so assigning the same
        /// name again raises nothing.
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get { return m_name; }
            set
            {
                if (m_name != value)
                {
                    m_name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Each Color property follows this pattern: the getter parses its Text twin through
        /// ToColor on every read, and the setter hands value.ToString() to SetColor with a lambda
        /// that writes the twin. Setting Colors.Red stores "#FFFF0000" and raises
        /// "BackgroundColor".
        /// </summary>
        [XmlIgnore]
        public Color BackgroundColor
        {
            get { return ToColor(BackgroundColorText); }
            set { SetColor(BackgroundColorText, value, text => BackgroundColorText = text, "BackgroundColor"); }
        }

        /// <summary>
        /// Each Text property is a plain auto-property with no change notice, used by serialization
        /// and by UpdateFrom. A string ColorConverter cannot parse is accepted here and only throws
        /// later, from the Color getter.
        /// </summary>
        [XmlAttribute]
        public string BackgroundColorText { get; set; }

        [XmlIgnore]
        public Color ForegroundColor
        {
            get { return ToColor(ForegroundColorText); }
            set { SetColor(ForegroundColorText, value, text => ForegroundColorText = text, "ForegroundColor"); }
        }

        [XmlAttribute]
        public string ForegroundColorText { get; set; }

        [XmlIgnore]
        public Color BorderColor
        {
            get { return ToColor(BorderColorText); }
            set { SetColor(BorderColorText, value, text => BorderColorText = text, "BorderColor"); }
        }

        [XmlAttribute]
        public string BorderColorText { get; set; }

        [XmlIgnore]
        public Color GazeFocusColor
        {
            get { return ToColor(GazeFocusColorText); }
            set { SetColor(GazeFocusColorText, value, text => GazeFocusColorText = text, "GazeFocusColor"); }
        }

        [XmlAttribute]
        public string GazeFocusColorText { get; set; }

        [XmlIgnore]
        public Color GazeFocusFillColor
        {
            get { return ToColor(GazeFocusFillColorText); }
            set { SetColor(GazeFocusFillColorText, value, text => GazeFocusFillColorText = text, "GazeFocusFillColor"); }
        }

        [XmlAttribute]
        public string GazeFocusFillColorText { get; set; }

        [XmlIgnore]
        public Color GazeFocusForegroundColor
        {
            get { return ToColor(GazeFocusForegroundColorText); }
            set { SetColor(GazeFocusForegroundColorText, value, text => GazeFocusForegroundColorText = text, "GazeFocusForegroundColor"); }
        }

        [XmlAttribute]
        public string GazeFocusForegroundColorText { get; set; }

        [XmlIgnore]
        public Color MouseOverFrameColor
        {
            get { return ToColor(MouseOverFrameColorText); }
            set { SetColor(MouseOverFrameColorText, value, text => MouseOverFrameColorText = text, "MouseOverFrameColor"); }
        }

        [XmlAttribute]
        public string MouseOverFrameColorText { get; set; }

        [XmlIgnore]
        public Color PointGradientColor1
        {
            get { return ToColor(PointGradientColor1Text); }
            set { SetColor(PointGradientColor1Text, value, text => PointGradientColor1Text = text, "PointGradientColor1"); }
        }

        [XmlAttribute]
        public string PointGradientColor1Text { get; set; }

        [XmlIgnore]
        public Color PointGradientColor2
        {
            get { return ToColor(PointGradientColor2Text); }
            set { SetColor(PointGradientColor2Text, value, text => PointGradientColor2Text = text, "PointGradientColor2"); }
        }

        [XmlAttribute]
        public string PointGradientColor2Text { get; set; }

        [XmlIgnore]
        public Color CheckedBackgroundColor
        {
            get { return ToColor(CheckedBackgroundColorText); }
            set { SetColor(CheckedBackgroundColorText, value, text => CheckedBackgroundColorText = text, "CheckedBackgroundColor"); }
        }

        [XmlAttribute]
        public string CheckedBackgroundColorText { get; set; }

        [XmlIgnore]
        public Color UncheckedMarkBorderColor
        {
            get { return ToColor(UncheckedMarkBorderColorText); }
            set { SetColor(UncheckedMarkBorderColorText, value, text => UncheckedMarkBorderColorText = text, "UncheckedMarkBorderColor"); }
        }

        [XmlAttribute]
        public string UncheckedMarkBorderColorText { get; set; }

        [XmlIgnore]
        public Color UncheckedMarkColor
        {
            get { return ToColor(UncheckedMarkColorText); }
            set { SetColor(UncheckedMarkColorText, value, text => UncheckedMarkColorText = text, "UncheckedMarkColor"); }
        }

        [XmlAttribute]
        public string UncheckedMarkColorText { get; set; }

        [XmlIgnore]
        public Color CheckedMarkBorderColor
        {
            get { return ToColor(CheckedMarkBorderColorText); }
            set { SetColor(CheckedMarkBorderColorText, value, text => CheckedMarkBorderColorText = text, "CheckedMarkBorderColor"); }
        }

        [XmlAttribute]
        public string CheckedMarkBorderColorText { get; set; }

        [XmlIgnore]
        public Color CheckedMarkColor
        {
            get { return ToColor(CheckedMarkColorText); }
            set { SetColor(CheckedMarkColorText, value, text => CheckedMarkColorText = text, "CheckedMarkColor"); }
        }

        [XmlAttribute]
        public string CheckedMarkColorText { get; set; }

        /// <summary>
        /// 現在のインスタンスと同じ値を持つ新しいインスタンスを作成します。
        /// </summary>
        public KeyButtonColorSet Clone()
        {
            // The copy starts with no PropertyChanged subscribers, so the notices UpdateFrom
            // raises on it reach nobody, and handlers on this instance are not carried over.
            KeyButtonColorSet clone = new KeyButtonColorSet();
            clone.UpdateFrom(this);
            return clone;
        }

        /// <summary>
        /// 名前を含む全ての値を指定した配色からコピーします。
        /// </summary>
        public void UpdateFrom(KeyButtonColorSet source)
        {
            // Name goes through its setter and notifies only if it differs; a null source throws
            // here, before anything is copied.
            Name = source.Name;
            // The texts are assigned raw, so these lines announce neither the Text names nor the
            // Color names.
            BackgroundColorText = source.BackgroundColorText;
            ForegroundColorText = source.ForegroundColorText;
            BorderColorText = source.BorderColorText;
            GazeFocusColorText = source.GazeFocusColorText;
            GazeFocusFillColorText = source.GazeFocusFillColorText;
            GazeFocusForegroundColorText = source.GazeFocusForegroundColorText;
            MouseOverFrameColorText = source.MouseOverFrameColorText;
            PointGradientColor1Text = source.PointGradientColor1Text;
            PointGradientColor2Text = source.PointGradientColor2Text;
            CheckedBackgroundColorText = source.CheckedBackgroundColorText;
            UncheckedMarkBorderColorText = source.UncheckedMarkBorderColorText;
            UncheckedMarkColorText = source.UncheckedMarkColorText;
            CheckedMarkBorderColorText = source.CheckedMarkBorderColorText;
            CheckedMarkColorText = source.CheckedMarkColorText;
            // All fourteen Color names are raised whether or not their text changed, so a handler
            // sees fourteen notices even when the palette is identical.
            OnPropertyChanged("BackgroundColor");
            OnPropertyChanged("ForegroundColor");
            OnPropertyChanged("BorderColor");
            OnPropertyChanged("GazeFocusColor");
            OnPropertyChanged("GazeFocusFillColor");
            OnPropertyChanged("GazeFocusForegroundColor");
            OnPropertyChanged("MouseOverFrameColor");
            OnPropertyChanged("PointGradientColor1");
            OnPropertyChanged("PointGradientColor2");
            OnPropertyChanged("CheckedBackgroundColor");
            OnPropertyChanged("UncheckedMarkBorderColor");
            OnPropertyChanged("UncheckedMarkColor");
            OnPropertyChanged("CheckedMarkBorderColor");
            OnPropertyChanged("CheckedMarkColor");
        }

        /// <summary>
        /// Null or empty text yields Transparent instead of failing; any other text goes through
        /// ColorConverter, which accepts forms such as "#FF0000FF" or a named color like "Red", and
        /// throws on text it cannot parse.
        /// </summary>
        private static Color ToColor(string text)
        {
            return string.IsNullOrEmpty(text) ? Colors.Transparent : (Color)ColorConverter.ConvertFromString(text);
        }

        /// <summary>
        /// Compares stored text with the new color's string form, not Color with Color, so a
        /// hand-written "Red" differs from "#FFFF0000" and is rewritten with a notice even though
        /// the color is the same. The old text is passed by value and the write goes through the
        /// store delegate because a property cannot be passed by ref.
        /// </summary>
        private void SetColor(string oldText, Color value, Action<string> store, string name)
        {
            string text = value.ToString();
            if (oldText != text)
            {
                store(text);
                OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// The field: target puts NonSerialized on the event's delegate field, so binary
        /// serialization under [Serializable] skips the subscribers instead of trying to serialize
        /// them.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local before the null check means a handler removed on another
        /// thread between the check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private string m_name;
    }
}
