/*
 * Defines the abstract base for a key on an on-screen keyboard grid: where it sits, its text to
 * speak, its colours, its font and how it spaces its content inside its cell. Every user-editable
 * setter does the same three things when the value really changes: it raises PropertyChange with
 * the old and new values, stores the new value, then raises PropertyChanged. Margin and padding
 * ratio are nullable so a key can either use its own value or inherit the one its container
 * supplies through the ContainerSpecified properties. UpdatePadding turns whichever padding ratio
 * applies into six star GridLengths for binding. The state is saved either through XmlSerializer,
 * using the string and name attributes, or through ISerializable, using GetObjectData and the
 * matching protected constructor.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows;

namespace Bririvia.Data.Keyboard
{
    // The XmlInclude list lets XmlSerializer write and read each listed derived key through a
    // KeyButton-typed reference, so a new key type stored through this base has to be added here
    // as well.
    [Serializable]
    [XmlInclude(typeof(ToggleButton))]
    [XmlInclude(typeof(LayoutChangeKey))]
    [XmlInclude(typeof(LayoutChangeToggleKey))]
    [XmlInclude(typeof(CalibrateEyeTrackerKey))]
    [XmlInclude(typeof(MinimizeKey))]
    [XmlInclude(typeof(EyeConFunctionToggleKey))]
    [XmlInclude(typeof(GameElementKey))]
    [XmlInclude(typeof(GameElementToggleKey))]
    [XmlInclude(typeof(GameComboKey))]
    [XmlInclude(typeof(GameComboRepeatKey))]
    [XmlInclude(typeof(AnalogStickKey))]
    [XmlInclude(typeof(NintendoSwitchElementKey))]
    [XmlInclude(typeof(NintendoSwitchElementToggleKey))]
    [XmlInclude(typeof(NintendoSwitchComboKey))]
    [XmlInclude(typeof(NintendoSwitchComboRepeatKey))]
    [XmlInclude(typeof(PlayStation3ElementKey))]
    [XmlInclude(typeof(PlayStation3ElementToggleKey))]
    [XmlInclude(typeof(PlayStation3ComboKey))]
    [XmlInclude(typeof(PlayStation3ComboRepeatKey))]
    [XmlInclude(typeof(PlayStation4ElementKey))]
    [XmlInclude(typeof(PlayStation4ElementToggleKey))]
    [XmlInclude(typeof(PlayStation4ComboKey))]
    [XmlInclude(typeof(PlayStation4ComboRepeatKey))]
    [XmlInclude(typeof(XBox360ElementKey))]
    [XmlInclude(typeof(XBox360ElementToggleKey))]
    [XmlInclude(typeof(XBox360ComboKey))]
    [XmlInclude(typeof(XBox360ComboRepeatKey))]
    [XmlInclude(typeof(XBoxOneElementKey))]
    [XmlInclude(typeof(XBoxOneElementToggleKey))]
    [XmlInclude(typeof(XBoxOneComboKey))]
    [XmlInclude(typeof(XBoxOneComboRepeatKey))]
    [XmlInclude(typeof(SettingKey))]
    public abstract class KeyButton : INotifyPropertyChanged, ICloneable, IDisposable, INotifyPropertyChange, ISerializable
    {
        #region Constructor
        /// <summary>
        /// These defaults give a one-by-one cell, zero padding on every side and content filling
        /// the whole star share, which is the same result UpdatePadding gives for an all-zero
        /// ratio; the flag is set through its field, so no change event is raised for it.
        /// </summary>
        public KeyButton()
        {
            this.ColumnSpan = 1;
            this.RowSpan = 1;
            this.CanAutoRestartScan = true;
            this.m_canBeFirstScanGroupBaseKey = true;
            this.m_topPadding = new GridLength(0.0, GridUnitType.Star);
            this.m_bottomPadding = new GridLength(0.0, GridUnitType.Star);
            this.m_leftPadding = new GridLength(0.0, GridUnitType.Star);
            this.m_rightPadding = new GridLength(0.0, GridUnitType.Star);
            this.m_contentWidth = new GridLength(1.0, GridUnitType.Star);
            this.m_contentHeight = new GridLength(1.0, GridUnitType.Star);
        }

        /// <summary>
        /// Deserialization constructor; every key it reads has to match a name written by
        /// GetObjectData, including "AvailableInputMode", which differs from the field's name.
        /// </summary>
        protected KeyButton(SerializationInfo info, StreamingContext context)
        {
            this.m_column = info.GetInt32("Column");
            this.m_row = info.GetInt32("Row");
            this.m_columnSpan = info.GetInt32("ColumnSpan");
            this.m_rowSpan = info.GetInt32("RowSpan");
            this.m_speechText = info.GetString("SpeechText");
            this.m_canAutoRestartScan = info.GetBoolean("CanAutoRestartScan");
            this.m_scanRepeatInputMode = (ScanRepeatInputModes)info.GetValue("ScanRepeatInputMode", typeof(ScanRepeatInputModes));
            this.m_availableInputModes = (AvailableInputModes)info.GetValue("AvailableInputMode", typeof(AvailableInputModes));
            this.m_canBeFirstScanGroupBaseKey = info.GetBoolean("CanBeFirstScanGroupBaseKey");
            this.m_fontName = info.GetString("FontName");
            this.m_colorSet = (KeyButtonColorSet)info.GetValue("ColorSet", typeof(KeyButtonColorSet));

            // Margin travels as converter text; when none was stored, both m_margin and
            // MarginValue stay null, so KeyMargin falls back to the container margin.
            string value = info.GetString("MarginValue");
            if (value != null)
            {
                 this.m_margin = (Thickness)ThicknessConverter.ConvertFromString(value);
                 this.MarginValue = value;
            }

            // The padding ratio is rebuilt the same way, and a null keeps the key inheriting the
            // container ratio.
            value = info.GetString("PaddingRatioValue");
            if (value != null)
            {
                this.m_paddingRatio = (Thickness)ThicknessConverter.ConvertFromString(value);
                this.PaddingRatioValue = value;
            }
            // This has to run after m_paddingRatio is read, or the six GridLength fields would
            // keep their default values instead of star lengths; with no stored ratio, the
            // container ratio here is still all zero.
            this.UpdatePadding();

            // ColorSetName is never stored, so it is rebuilt from the deserialized colour set to
            // keep the XML attribute matching the object.
            this.ColorSetName = (this.m_colorSet != null) ? this.m_colorSet.Name : null;
        }

        /// <summary>
        /// Copy constructor; it assigns through the setters so that MarginValue, PaddingRatioValue
        /// and ColorSetName are filled in along with the values they mirror.
        /// </summary>
        protected KeyButton(KeyButton source)
        {
            this.Column = source.Column;
            this.Row = source.Row;
            this.ColumnSpan = source.ColumnSpan;
            this.RowSpan = source.RowSpan;
            this.SpeechText = source.SpeechText;
            this.CanAutoRestartScan = source.CanAutoRestartScan;
            this.ScanRepeatInputMode = source.ScanRepeatInputMode;
            this.AvailableInputMode = source.AvailableInputMode;
            this.CanBeFirstScanGroupBaseKey = source.CanBeFirstScanGroupBaseKey;
            this.FontName = source.FontName;
            this.Margin = source.Margin;
            this.ContainerSpecifiedMargin = source.ContainerSpecifiedMargin;
            this.PaddingRatio = source.PaddingRatio;
            this.ContainerSpecifiedPaddingRatio = source.ContainerSpecifiedPaddingRatio;
            // The constructor does not chain to the default one, so when neither padding setter
            // above changed anything, this call is what turns the padding and content fields into
            // star lengths.
            this.UpdatePadding();
            this.ColorSet = source.ColorSet;
        }
        #endregion

        #region Finalizer, Disposer
        /// <summary>
        /// Finalizer path; it passes false so an override of Dispose(bool) can skip work that
        /// touches other managed objects.
        /// </summary>
        ~KeyButton()
        {
            Dispose(false);
        }

        /// <summary>
        /// Finalization is suppressed before Dispose(true) runs, so the finalizer cannot call
        /// Dispose(false) afterwards; the base Dispose(bool) does nothing.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        #region Fields
        /// <summary>
        /// One converter shared by every key, used to turn Margin and PaddingRatio into the
        /// attribute strings and back.
        /// </summary>
        internal static ThicknessConverter ThicknessConverter = new ThicknessConverter();

        private int m_column;
        private int m_row;
        private int m_columnSpan;
        private int m_rowSpan;
        /// <summary>
        /// Null means the key has no margin of its own and KeyMargin uses
        /// m_containerSpecifiedMargin.
        /// </summary>
        private Thickness? m_margin;
        private Thickness m_containerSpecifiedMargin;
        private string m_speechText;
        private KeyButtonColorSet m_colorSet;
        private bool m_canAutoRestartScan;
        private ScanRepeatInputModes m_scanRepeatInputMode;
        private AvailableInputModes m_availableInputModes;
        private bool m_canBeFirstScanGroupBaseKey;
        private string m_fontName;
        /// <summary>
        /// Per-side fractions of the key's size; null means the container ratio applies instead.
        /// </summary>
        private Thickness? m_paddingRatio;
        private Thickness m_containerSpecifiedPaddingRatio;
        /// <summary>
        /// The six GridLengths below come only from UpdatePadding and are never serialized.
        /// </summary>
        private GridLength m_topPadding;
        private GridLength m_bottomPadding;
        private GridLength m_contentHeight;
        private GridLength m_leftPadding;
        private GridLength m_rightPadding;
        private GridLength m_contentWidth;
        #endregion

        #region Properties
        /// <summary>
        /// Column, Row and the spans are grid cell coordinates; each setter returns without any
        /// event when the value is unchanged.
        /// </summary>
        [XmlAttribute]
        [System.ComponentModel.Category("Layout")]
        public int Column
        {
            get
            {
                return m_column;
            }
            set
            {
                if (this.m_column != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("Column", this.m_column, value));
                    this.m_column = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Column"));
                }
            }
        }

        [XmlAttribute]
        [System.ComponentModel.Category("Layout")]
        public int Row
        {
            get
            {
                return m_row;
            }
            set
            {
                if (this.m_row != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("Row", this.m_row, value));
                    this.m_row = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Row"));
                }
            }
        }

        [XmlAttribute]
        [System.ComponentModel.Category("Layout")]
        public int ColumnSpan
        {
            get
            {
                return m_columnSpan;
            }
            set
            {
                if (this.m_columnSpan != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("ColumnSpan", this.m_columnSpan, value));
                    this.m_columnSpan = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("ColumnSpan"));
                }
            }
        }

        [XmlAttribute]
        [System.ComponentModel.Category("Layout")]
        public int RowSpan
        {
            get
            {
                return m_rowSpan;
            }
            set
            {
                if (this.m_rowSpan != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("RowSpan", this.m_rowSpan, value));
                    this.m_rowSpan = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("RowSpan"));
                }
            }
        }

        /// <summary>
        /// The key's own margin; XmlSerializer ignores it and writes MarginValue instead, so this
        /// setter keeps that string in step and also announces KeyMargin, whose result depends on
        /// it.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Category("Layout")]
        public Thickness? Margin
        {
            get
            {
                return m_margin;
            }
            set
            {
                if (this.m_margin != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("Margin", this.m_margin, value));
                    this.m_margin = value;
                    if (this.m_margin.HasValue)
                    {
                        this.MarginValue = ThicknessConverter.ConvertToString(this.m_margin);
                    }
                    else
                    {
                        this.MarginValue = null;
                    }
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Margin"));
                    this.OnPropertyChanged(new PropertyChangedEventArgs("KeyMargin"));
                }
            }
        }

        /// <summary>
        /// XML form of Margin, written as converter text or null; assigning it directly does not
        /// change Margin or m_margin.
        /// </summary>
        [XmlAttribute]
        [System.ComponentModel.Browsable(false)]
        public string MarginValue { get; set; }

        /// <summary>
        /// Supplied by the containing layout; it raises no PropertyChange and only notifies
        /// KeyMargin, because that is the only value that reads it.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public Thickness ContainerSpecifiedMargin
        {
            get
            {
                return m_containerSpecifiedMargin;
            }
            set
            {
                if (this.m_containerSpecifiedMargin != value)
                {
                    this.m_containerSpecifiedMargin = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("KeyMargin"));
                }
            }
        }

        /// <summary>
        /// Effective margin: for example, with Margin null and a container margin of 2,2,2,2 this
        /// returns 2,2,2,2, while any Margin the key sets, even 0,0,0,0, takes precedence.
        /// </summary>
        [XmlIgnore]
        public Thickness KeyMargin
        {
            get
            {
                if (this.m_margin.HasValue)
                {
                    return this.m_margin.Value;
                }
                else
                {
                    return this.m_containerSpecifiedMargin;
                }
            }
        }

        [XmlAttribute]
        [KeyboardPropertyCategory("Speech")]
        [System.ComponentModel.Browsable(false)]
        public string SpeechText
        {
            get
            {
                return m_speechText;
            }
            set
            {
                // The culture-sensitive compare treats two nulls as equal and null as different
                // from an empty string, and only a difference raises the events.
                if (String.Compare(this.m_speechText, value, StringComparison.CurrentCulture) != 0)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("SpeechText", this.m_speechText, value));
                    this.m_speechText = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("SpeechText"));
                }
            }
        }

        /// <summary>
        /// XML form of the colour set, holding only its Name; the setter of ColorSet keeps it in
        /// step, and assigning it directly does not change ColorSet.
        /// </summary>
        [XmlAttribute]
        [System.ComponentModel.Browsable(false)]
        public string ColorSetName { get; set; }

        [XmlIgnore]
        [KeyboardPropertyCategory("Display")]
        public KeyButtonColorSet ColorSet
        {
            get
            {
                return m_colorSet;
            }
            set
            {
                // Whenever the set changes, ColorSetName is refreshed from it, or nulled along
                // with it, before PropertyChanged is raised.
                if (this.m_colorSet != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("ColorSet", this.m_colorSet, value));
                    this.m_colorSet = value;
                    this.ColorSetName = (this.m_colorSet != null) ? this.m_colorSet.Name : null;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("ColorSet"));
                }
            }
        }

        [XmlAttribute]
        [KeyboardPropertyCategory("Other")]
        [System.ComponentModel.Browsable(false)]
        public bool CanAutoRestartScan
        {
            get
            {
                return m_canAutoRestartScan;
            }
            set
            {
                // The scan-related flags and modes below follow the same compare, notify, store
                // and notify sequence as the layout properties.
                if (this.m_canAutoRestartScan != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("CanAutoRestartScan", this.m_canAutoRestartScan, value));
                    this.m_canAutoRestartScan = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("CanAutoRestartScan"));
                }
            }
        }

        [XmlAttribute]
        [KeyboardPropertyCategory("Other")]
        [System.ComponentModel.Browsable(false)]
        public ScanRepeatInputModes ScanRepeatInputMode
        {
            get
            {
                return m_scanRepeatInputMode;
            }
            set
            {
                if (this.m_scanRepeatInputMode != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("ScanRepeatInputMode", this.m_scanRepeatInputMode, value));
                    this.m_scanRepeatInputMode = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("ScanRepeatInputMode"));
                }
            }
        }

        [XmlAttribute]
        [KeyboardPropertyCategory("Other")]
        [System.ComponentModel.Browsable(false)]
        public AvailableInputModes AvailableInputMode
        {
            get
            {
                return m_availableInputModes;
            }
            set
            {
                if (this.m_availableInputModes != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("AvailableInputMode", this.m_availableInputModes, value));
                    this.m_availableInputModes = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("AvailableInputMode"));
                }
            }
        }

        [XmlAttribute]
        [KeyboardPropertyCategory("Other")]
        [System.ComponentModel.Browsable(false)]
        public bool CanBeFirstScanGroupBaseKey
        {
            get
            {
                return m_canBeFirstScanGroupBaseKey;
            }
            set
            {
                if (this.m_canBeFirstScanGroupBaseKey != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("CanBeFirstScanGroupBaseKey", this.m_canBeFirstScanGroupBaseKey, value));
                    this.m_canBeFirstScanGroupBaseKey = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("CanBeFirstScanGroupBaseKey"));
                }
            }
        }

        [XmlAttribute]
        [KeyboardPropertyCategory("Display")]
        [FontName]
        public string FontName
        {
            get
            {
                return m_fontName;
            }
            set
            {
                // Same culture-sensitive compare as SpeechText, so null and empty count as
                // different names.
                if (String.Compare(this.m_fontName, value, StringComparison.CurrentCulture) != 0)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("FontName", this.m_fontName, value));
                    this.m_fontName = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("FontName"));
                }
            }
        }

        /// <summary>
        /// The key's own padding ratio; any change updates PaddingRatioValue for XML and then
        /// recomputes the star lengths, so bindings on the padding rows see fresh values.
        /// </summary>
        [XmlIgnore]
        [KeyboardPropertyCategory("Display")]
        public Thickness? PaddingRatio
        {
            get
            {
                return m_paddingRatio;
            }
            set
            {
                if (this.m_paddingRatio != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("PaddingRatio", this.m_paddingRatio, value));
                    this.m_paddingRatio = value;
                    if (this.m_paddingRatio.HasValue)
                    {
                        this.PaddingRatioValue = ThicknessConverter.ConvertToString(this.m_paddingRatio);
                    }
                    else
                    {
                        this.PaddingRatioValue = null;
                    }
                    this.OnPropertyChanged(new PropertyChangedEventArgs("PaddingRatio"));
                    this.UpdatePadding();
                }
            }
        }

        /// <summary>
        /// XML form of PaddingRatio; like MarginValue, assigning it directly does not change the
        /// ratio or the computed padding.
        /// </summary>
        [XmlAttribute]
        [System.ComponentModel.Browsable(false)]
        public string PaddingRatioValue { get; set; }

        /// <summary>
        /// Padding ratio set by the container; the lengths are recomputed only while the key has no
        /// own ratio, because an own ratio would override it anyway.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public Thickness ContainerSpecifiedPaddingRatio
        {
            get
            {
                return m_containerSpecifiedPaddingRatio;
            }
            set
            {
                if (this.m_containerSpecifiedPaddingRatio != value)
                {
                    this.m_containerSpecifiedPaddingRatio = value;
                    if (!this.m_paddingRatio.HasValue)
                    {
                        this.UpdatePadding();
                    }
                }
            }
        }

        /// <summary>
        /// Splits the key into three star rows and three star columns: the padding shares are
        /// clamped to the range 0 to 1 after taking their absolute value, and the content takes
        /// what is left. For example, Top 0.2 and Bottom 0.3 give 0.2*, 0.5* and 0.3*, while Top
        /// 0.8 and Bottom 0.6 give 0.8*, 0* and 0.6*.
        /// </summary>
        private void UpdatePadding()
        {
            // Thickness is a struct, so clamping this local copy leaves the stored ratios
            // untouched.
            Thickness padding = this.m_containerSpecifiedPaddingRatio;
            if (this.m_paddingRatio.HasValue)
            {
                padding = this.m_paddingRatio.Value;
            }

            padding.Top = Math.Min(Math.Abs(padding.Top), 1.0);
            padding.Bottom = Math.Min(Math.Abs(padding.Bottom), 1.0);
            padding.Left = Math.Min(Math.Abs(padding.Left), 1.0);
            padding.Right = Math.Min(Math.Abs(padding.Right), 1.0);
            this.TopPadding = new GridLength(padding.Top, GridUnitType.Star);
            this.BottomPadding = new GridLength(padding.Bottom, GridUnitType.Star);
            // Max keeps the content share from going negative when the two paddings add up to more
            // than 1.
            this.ContentHeight = new GridLength(Math.Max(0.0, 1.0 - (padding.Top + padding.Bottom)), GridUnitType.Star);
            this.LeftPadding = new GridLength(padding.Left, GridUnitType.Star);
            this.RightPadding = new GridLength(padding.Right, GridUnitType.Star);
            this.ContentWidth = new GridLength(Math.Max(0.0, 1.0 - (padding.Left + padding.Right)), GridUnitType.Star);
        }

        /// <summary>
        /// Set only by UpdatePadding; like the other five lengths, it raises only PropertyChanged
        /// and only when the length actually changes.
        /// </summary>
        [XmlIgnore]
        public GridLength TopPadding
        {
            get
            {
                return this.m_topPadding;
            }
            private set
            {
                if (this.m_topPadding != value)
                {
                    this.m_topPadding = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("TopPadding"));
                }
            }
        }

        [XmlIgnore]
        public GridLength BottomPadding
        {
            get
            {
                return this.m_bottomPadding;
            }
            private set
            {
                if (this.m_bottomPadding != value)
                {
                    this.m_bottomPadding = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("BottomPadding"));
                }
            }
        }

        [XmlIgnore]
        public GridLength ContentHeight
        {
            get
            {
                return this.m_contentHeight;
            }
            private set
            {
                if (this.m_contentHeight != value)
                {
                    this.m_contentHeight = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("ContentHeight"));
                }
            }
        }

        [XmlIgnore]
        public GridLength LeftPadding
        {
            get
            {
                return this.m_leftPadding;
            }
            private set
            {
                if (this.m_leftPadding != value)
                {
                    this.m_leftPadding = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("LeftPadding"));
                }
            }
        }

        [XmlIgnore]
        public GridLength RightPadding
        {
            get
            {
                return this.m_rightPadding;
            }
            private set
            {
                if (this.m_rightPadding != value)
                {
                    this.m_rightPadding = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("RightPadding"));
                }
            }
        }

        [XmlIgnore]
        public GridLength ContentWidth
        {
            get
            {
                return this.m_contentWidth;
            }
            private set
            {
                if (this.m_contentWidth != value)
                {
                    this.m_contentWidth = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("ContentWidth"));
                }
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised before the new value is stored, carrying both the old and the new value, so a
        /// handler can still read the old state from the key.
        /// </summary>
        public event EventHandler<PropertyChangeEventArgs> PropertyChange;
        protected void OnPropertyChange(PropertyChangeEventArgs arg)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler<PropertyChangeEventArgs> handler = this.PropertyChange;
            if (handler != null)
            {
                handler(this, arg);
            }
        }

        /// <summary>
        /// Raised after the new value is stored, so bound views read the updated value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Routes the non-generic ICloneable call to the typed virtual Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// The base returns null, so both this method and ICloneable.Clone give null for any type
        /// that does not override it.
        /// </summary>
        public virtual KeyButton Clone()
        {
            return null;
        }

        /// <summary>
        /// Writes the keys the serialization constructor reads back; margin and padding ratio go as
        /// their converter strings, while the container values, the computed lengths and
        /// ColorSetName are not written and are rebuilt on load or by the container.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Column", this.m_column);
            info.AddValue("Row", this.m_row);
            info.AddValue("ColumnSpan", this.m_columnSpan);
            info.AddValue("RowSpan", this.m_rowSpan);
            info.AddValue("SpeechText", this.m_speechText);
            info.AddValue("CanAutoRestartScan", this.m_canAutoRestartScan);
            info.AddValue("ScanRepeatInputMode", this.m_scanRepeatInputMode);
            info.AddValue("AvailableInputMode", this.m_availableInputModes);
            info.AddValue("CanBeFirstScanGroupBaseKey", this.m_canBeFirstScanGroupBaseKey);
            info.AddValue("FontName", this.m_fontName);
            info.AddValue("ColorSet", this.m_colorSet);
            info.AddValue("MarginValue", this.MarginValue);
            info.AddValue("PaddingRatioValue", this.PaddingRatioValue);
        }
        #endregion
    }
}
