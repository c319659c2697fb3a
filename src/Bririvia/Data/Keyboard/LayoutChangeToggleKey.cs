/*
 * Defines a toggle key with display mode, media file, image and text, plus a key name, a group
 * name and two target layouts, one for the checked state and one for the unchecked state. Neither
 * layout reference is written to XML or to the serialization stream; only their names are. Each
 * name is kept current by its own PropertyChanged handler. The handler is attached when its layout
 * is assigned and detached when that layout is replaced or when Dispose runs. IsThreeState and
 * AutoReset are redeclared only to hide them from the property browser and write them as XML
 * attributes.
 */
using Bririvia.Common;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    [Serializable()]
    public class LayoutChangeToggleKey : ToggleButton, IImageTextKey
    {
        private ImageTextKeyDisplayModes m_displayMode;
        private string m_displayFile;
        private BitmapSource m_image;
        private string m_text;
        private string m_keyName;
        private string m_layoutChangeGroupName;
        private KeyLayout m_checkedKeyLayout;
        private KeyLayout m_uncheckedKeyLayout;

        /// <summary>
        /// Both layout fields are already null, so these assignments see no change and neither
        /// raise events nor attach handlers.
        /// </summary>
        public LayoutChangeToggleKey()
        {
            m_displayMode = ImageTextKeyDisplayModes.Text;
            CheckedKeyLayout = null;
            UncheckedKeyLayout = null;
        }

        /// <summary>
        /// Restores KeyName and LayoutChangeGroupName on their fields without events. Only the
        /// names of the two layouts are restored, so CheckedKeyLayout and UncheckedKeyLayout stay
        /// null until assigned.
        /// </summary>
        public LayoutChangeToggleKey(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            m_displayMode = (ImageTextKeyDisplayModes)
                info.GetValue("DisplayMode", typeof(ImageTextKeyDisplayModes));
            m_displayFile = info.GetString("DisplayFile");
            m_text = info.GetString("Text");
            m_keyName = info.GetString("KeyName");
            m_layoutChangeGroupName = info.GetString("LayoutChangeGroupName");
            CheckedKeyLayoutName = info.GetString("CheckedKeyLayoutName");
            UncheckedKeyLayoutName = info.GetString("UncheckedKeyLayoutName");
        }

        /// <summary>
        /// Copying through the setters subscribes the clone to the same two layouts, so the clone
        /// needs Dispose as well; the image instance is shared with the source.
        /// </summary>
        protected LayoutChangeToggleKey(LayoutChangeToggleKey source)
            : base(source)
        {
            this.DisplayMode = source.DisplayMode;
            this.DisplayFile = source.DisplayFile;
            this.Image = source.Image;
            this.Text = source.Text;
            this.KeyName = source.KeyName;
            this.LayoutChangeGroupName = source.LayoutChangeGroupName;
            this.CheckedKeyLayout = source.CheckedKeyLayout;
            this.UncheckedKeyLayout = source.UncheckedKeyLayout;
        }

        public override KeyButton Clone()
        {
            return new LayoutChangeToggleKey(this);
        }

        /// <summary>
        /// Each slot has its own handler method, so a layout assigned to both slots carries two
        /// subscriptions, and each is removed here separately.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_checkedKeyLayout != null)
            {
                m_checkedKeyLayout.PropertyChanged -=
                    new PropertyChangedEventHandler(CheckedKeyLayout_PropertyChanged);
            }
            if (m_uncheckedKeyLayout != null)
            {
                m_uncheckedKeyLayout.PropertyChanged -=
                    new PropertyChangedEventHandler(UncheckedKeyLayout_PropertyChanged);
            }
        }

        #region IImageTextKey

        [XmlAttribute()]
        [KeyboardPropertyCategoryAttribute("Display")]
        public ImageTextKeyDisplayModes DisplayMode
        {
            get { return m_displayMode; }
            set
            {
                if (m_displayMode != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("DisplayMode", m_displayMode, value));
                    m_displayMode = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayMode"));
                }
            }
        }

        [XmlAttribute()]
        [BrowseFile(FileTypes = BrowsFileTypes.ImageFiles | BrowsFileTypes.MovieFiles)]
        [KeyboardPropertyCategoryAttribute("Display")]
        public string DisplayFile
        {
            get { return m_displayFile; }
            set
            {
                // Null and an empty string compare as different, so switching between them counts
                // as a change and raises events.
                if (String.Compare(m_displayFile, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("DisplayFile", m_displayFile, value));
                    m_displayFile = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayFile"));
                    // Listeners of DisplayFileType are notified too, since that value is computed
                    // from the file path.
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayFileType"));
                }
            }
        }

        /// <summary>
        /// A blank path gives Other. A non-blank path gives Image if FileTypeChecker reports an
        /// image and Movie for every other result.
        /// </summary>
        public FileTypes DisplayFileType
        {
            get
            {
                FileTypes fileType = FileTypes.Other;
                if (!string.IsNullOrWhiteSpace(DisplayFile))
                {
                    fileType = FileTypeChecker.GetFileType(m_displayFile);
                    if (fileType != FileTypes.Image)
                    {
                        fileType = FileTypes.Movie;
                    }
                }
                return fileType;
            }
        }

        [XmlIgnore()]
        [Browsable(false)]
        public BitmapSource Image
        {
            get { return m_image; }
            set
            {
                // Only OnPropertyChanged is raised here, and the image is kept out of XML and out
                // of the serialization stream.
                if (m_image != value)
                {
                    m_image = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Image"));
                }
            }
        }

        [XmlAttribute()]
        [MultiLineString()]
        [KeyboardPropertyCategoryAttribute("Display")]
        public string Text
        {
            get { return m_text; }
            set
            {
                if (String.Compare(m_text, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Text", m_text, value));
                    m_text = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                }
            }
        }

        #endregion

        [XmlAttribute()]
        [KeyboardPropertyCategoryAttribute("Other")]
        public string KeyName
        {
            get { return m_keyName; }
            set
            {
                if (String.Compare(m_keyName, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("KeyName", m_keyName, value));
                    m_keyName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("KeyName"));
                }
            }
        }

        /// <summary>
        /// Stored, copied and persisted like KeyName; nothing in this class reads it beyond that.
        /// </summary>
        [XmlAttribute()]
        [KeyboardPropertyCategoryAttribute("Other")]
        public string LayoutChangeGroupName
        {
            get { return m_layoutChangeGroupName; }
            set
            {
                if (String.Compare(m_layoutChangeGroupName, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("LayoutChangeGroupName", m_layoutChangeGroupName, value));
                    m_layoutChangeGroupName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("LayoutChangeGroupName"));
                }
            }
        }

        /// <summary>
        /// Name of the checked-state layout, persisted in place of the layout object; setting it
        /// directly raises no event and leaves CheckedKeyLayout untouched.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute()]
        public string CheckedKeyLayoutName
        {
            get;
            set;
        }

        [XmlIgnore()]
        [Category("Action")]
        public KeyLayout CheckedKeyLayout
        {
            get { return m_checkedKeyLayout; }
            set
            {
                if (m_checkedKeyLayout != value)
                {
                    // Raised while the old layout is still stored and attached.
                    OnPropertyChange(new PropertyChangeEventArgs("CheckedKeyLayout", m_checkedKeyLayout, value));

                    // Detach from the old layout and clear its name, so a null assignment leaves
                    // no old name behind.
                    if (m_checkedKeyLayout != null)
                    {
                        CheckedKeyLayoutName = null;
                        m_checkedKeyLayout.PropertyChanged -=
                            new PropertyChangedEventHandler(CheckedKeyLayout_PropertyChanged);
                    }

                    m_checkedKeyLayout = value;

                    if (m_checkedKeyLayout != null)
                    {
                        // Take the new layout's name immediately; the handler only covers renames
                        // that happen afterwards.
                        CheckedKeyLayoutName = m_checkedKeyLayout.Name;
                        m_checkedKeyLayout.PropertyChanged +=
                            new PropertyChangedEventHandler(CheckedKeyLayout_PropertyChanged);
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs("CheckedKeyLayout"));
                }
            }
        }

        /// <summary>
        /// Refreshes the checked-state name when that layout's Name changes; other properties and a
        /// null or empty PropertyName are ignored.
        /// </summary>
        private void CheckedKeyLayout_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, "Name", StringComparison.InvariantCulture) == 0)
            {
                CheckedKeyLayoutName = m_checkedKeyLayout.Name;
            }
        }

        /// <summary>
        /// Name of the unchecked-state layout, handled the same way as CheckedKeyLayoutName.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute()]
        public string UncheckedKeyLayoutName
        {
            get;
            set;
        }

        [XmlIgnore()]
        [Category("Action")]
        public KeyLayout UncheckedKeyLayout
        {
            get { return m_uncheckedKeyLayout; }
            set
            {
                // Same steps as CheckedKeyLayout: notify, detach and clear the name, store, then
                // attach and copy the new name.
                if (m_uncheckedKeyLayout != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("UncheckedKeyLayout", m_uncheckedKeyLayout, value));

                    if (m_uncheckedKeyLayout != null)
                    {
                        UncheckedKeyLayoutName = null;
                        m_uncheckedKeyLayout.PropertyChanged -=
                            new PropertyChangedEventHandler(UncheckedKeyLayout_PropertyChanged);
                    }

                    m_uncheckedKeyLayout = value;

                    if (m_uncheckedKeyLayout != null)
                    {
                        UncheckedKeyLayoutName = m_uncheckedKeyLayout.Name;
                        m_uncheckedKeyLayout.PropertyChanged +=
                            new PropertyChangedEventHandler(UncheckedKeyLayout_PropertyChanged);
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs("UncheckedKeyLayout"));
                }
            }
        }

        /// <summary>
        /// Same rule as CheckedKeyLayout_PropertyChanged, applied to the unchecked slot.
        /// </summary>
        private void UncheckedKeyLayout_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, "Name", StringComparison.InvariantCulture) == 0)
            {
                UncheckedKeyLayoutName = m_uncheckedKeyLayout.Name;
            }
        }

        /// <summary>
        /// Hides the inherited member only to add these attributes; reads and writes go straight to
        /// the base member, so both names see one value.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute()]
        public new bool IsThreeState
        {
            get { return base.IsThreeState; }
            set { base.IsThreeState = value; }
        }

        /// <summary>
        /// Same pass-through to the base as IsThreeState.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute()]
        public new bool AutoReset
        {
            get { return base.AutoReset; }
            set { base.AutoReset = value; }
        }

        /// <summary>
        /// Key names must match those read by the serialization constructor; layouts are written
        /// only by name, and base data follows.
        /// </summary>
        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DisplayMode", m_displayMode);
            info.AddValue("DisplayFile", m_displayFile);
            info.AddValue("Text", m_text);
            info.AddValue("KeyName", m_keyName);
            info.AddValue("LayoutChangeGroupName", m_layoutChangeGroupName);
            info.AddValue("CheckedKeyLayoutName", CheckedKeyLayoutName);
            info.AddValue("UncheckedKeyLayoutName", UncheckedKeyLayoutName);

            base.GetObjectData(info, context);
        }
    }
}
