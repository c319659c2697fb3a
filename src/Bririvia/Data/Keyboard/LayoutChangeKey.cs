/*
 * Defines a key that carries display settings (mode, media file, image, text) and an action made
 * of a target key layout plus a key with Shift, Ctrl, Alt and Win flags. When a setter changes a
 * value, it raises OnPropertyChange with the old and new values before storing it and
 * OnPropertyChanged after. Image is the exception and raises only the latter. The layout object is
 * never serialized or written to XML. Only KeyLayoutName is, and it is kept in step by subscribing
 * to that layout's PropertyChanged event. After deserialization only the name comes back, so
 * KeyLayout stays null until something assigns it, and Dispose drops the subscription.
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
    public class LayoutChangeKey : KeyButton, IImageTextKey
    {
        private ImageTextKeyDisplayModes m_displayMode;
        private string m_displayFile;
        private BitmapSource m_image;
        private string m_text;
        /// <summary>
        /// While this is non-null, this key is subscribed to the layout's PropertyChanged event, so
        /// the reference is released through the KeyLayout setter or Dispose.
        /// </summary>
        private KeyLayout m_keyLayout;
        private Key m_key;
        private bool m_shift;
        private bool m_ctrl;
        private bool m_alt;
        private bool m_win;

        /// <summary>
        /// Strings and the layout stay null, Key keeps its default value and all four modifier
        /// flags stay false.
        /// </summary>
        public LayoutChangeKey()
        {
            m_displayMode = ImageTextKeyDisplayModes.Text;
        }

        /// <summary>
        /// Reads back the names written by GetObjectData; a missing entry makes the
        /// SerializationInfo getters throw.
        /// </summary>
        public LayoutChangeKey(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            m_displayMode = (ImageTextKeyDisplayModes)
                info.GetValue("DisplayMode", typeof(ImageTextKeyDisplayModes));
            m_displayFile = info.GetString("DisplayFile");
            m_text = info.GetString("Text");
            // Sets the auto-property directly, so no layout is looked up, no handler is attached
            // and KeyLayout remains null.
            KeyLayoutName = info.GetString("KeyLayoutName");
            m_key = (Key)(info.GetValue("Key", typeof(Key)));
            m_shift = info.GetBoolean("Shift");
            m_ctrl = info.GetBoolean("Ctrl");
            m_alt = info.GetBoolean("Alt");
            m_win = info.GetBoolean("Win");
        }

        /// <summary>
        /// Copies through the public setters, so each value that differs from the default raises
        /// change events on the new object. Assigning KeyLayout subscribes the copy to the same
        /// layout, and Image shares the same BitmapSource instance.
        /// </summary>
        protected LayoutChangeKey(LayoutChangeKey source)
            : base(source)
        {
            this.DisplayMode = source.DisplayMode;
            this.DisplayFile = source.DisplayFile;
            this.Image = source.Image;
            this.Text = source.Text;
            this.KeyLayout = source.KeyLayout;
            this.Key = source.Key;
            this.Shift = source.Shift;
            this.Ctrl = source.Ctrl;
            this.Alt = source.Alt;
            this.Win = source.Win;
        }

        /// <summary>
        /// Builds the copy through the protected copy constructor, so every value listed there is
        /// carried over.
        /// </summary>
        public override KeyButton Clone()
        {
            return new LayoutChangeKey(this);
        }

        /// <summary>
        /// Removes the handler so the layout's event no longer holds a reference to this key.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_keyLayout != null)
            {
                m_keyLayout.PropertyChanged -=
                    new PropertyChangedEventHandler(KeyLayout_PropertyChanged);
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

        [XmlAttribute]
        [BrowseFile(FileTypes = BrowsFileTypes.ImageFiles | BrowsFileTypes.MovieFiles)]
        [KeyboardPropertyCategoryAttribute("Display")]
        public string DisplayFile
        {
            get { return m_displayFile; }
            set
            {
                // String.Compare treats two nulls as equal but null and an empty string as
                // different, so switching between null and "" still raises both events.
                if (String.Compare(m_displayFile, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("DisplayFile", m_displayFile, value));
                    m_displayFile = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayFile"));
                    // DisplayFileType is computed from DisplayFile, so its listeners are notified
                    // as well.
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayFileType"));
                }
            }
        }

        /// <summary>
        /// Returns Other for a null, empty or whitespace path. Otherwise it returns Image when
        /// FileTypeChecker reports an image and Movie for any other result, including Other, so a
        /// non-blank path never yields Other.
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
                // Reference comparison; no OnPropertyChange is raised here, and the image is
                // neither written to XML nor to the serialization stream.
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

        /// <summary>
        /// The name of the assigned layout, persisted in place of the layout object; setting it
        /// directly raises no event and does not change KeyLayout.
        /// </summary>
        [XmlAttribute()]
        [Browsable(false)]
        public string KeyLayoutName
        {
            get;
            set;
        }

        [XmlIgnore()]
        [Category("Action")]
        public KeyLayout KeyLayout
        {
            get { return m_keyLayout; }
            set
            {
                if (m_keyLayout != value)
                {
                    // The before-change event goes out while the old layout is still attached and
                    // stored.
                    OnPropertyChange(new PropertyChangeEventArgs("KeyLayout", m_keyLayout, value));

                    // Detaching first stops later renames of the old layout from rewriting
                    // KeyLayoutName, and clearing the name means assigning null leaves no old name
                    // behind.
                    if (m_keyLayout != null)
                    {
                        KeyLayoutName = null;
                        m_keyLayout.PropertyChanged -=
                            new PropertyChangedEventHandler(KeyLayout_PropertyChanged);
                    }

                    m_keyLayout = value;

                    if (m_keyLayout != null)
                    {
                        // Copies the new layout's current name at once, because the handler only
                        // reacts to later renames.
                        KeyLayoutName = m_keyLayout.Name;
                        m_keyLayout.PropertyChanged +=
                            new PropertyChangedEventHandler(KeyLayout_PropertyChanged);
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs("KeyLayout"));
                }
            }
        }

        /// <summary>
        /// Only a Name change refreshes KeyLayoutName. A null or empty PropertyName never compares
        /// equal to "Name", so such notifications leave the name unchanged.
        /// </summary>
        private void KeyLayout_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, "Name", StringComparison.InvariantCulture) == 0)
            {
                KeyLayoutName = m_keyLayout.Name;
            }
        }

        /// <summary>
        /// Stored together with the four modifier flags as the action; hidden from the property
        /// browser but written as an XML attribute.
        /// </summary>
        [XmlAttribute()]
        [Category("Action")]
        [Browsable(false)]
        public Key Key
        {
            get { return m_key; }
            set
            {
                if (m_key != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Key", m_key, value));
                    m_key = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Key"));
                }
            }
        }

        [XmlAttribute()]
        [Category("Action")]
        [Browsable(false)]
        public bool Shift
        {
            get { return m_shift; }
            set
            {
                if (m_shift != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Shift", m_shift, value));
                    m_shift = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Shift"));
                }
            }
        }

        [XmlAttribute()]
        [Category("Action")]
        [Browsable(false)]
        public bool Ctrl
        {
            get { return m_ctrl; }
            set
            {
                if (m_ctrl != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Ctrl", m_ctrl, value));
                    m_ctrl = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Ctrl"));
                }
            }
        }

        [XmlAttribute()]
        [Category("Action")]
        [Browsable(false)]
        public bool Alt
        {
            get { return m_alt; }
            set
            {
                if (m_alt != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Alt", m_alt, value));
                    m_alt = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Alt"));
                }
            }
        }

        [XmlAttribute()]
        [Category("Action")]
        [Browsable(false)]
        public bool Win
        {
            get { return m_win; }
            set
            {
                if (m_win != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Win", m_win, value));
                    m_win = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Win"));
                }
            }
        }

        /// <summary>
        /// Writes under the same names the serialization constructor reads, so renaming a key on
        /// one side breaks loading; the layout goes out only as its name.
        /// </summary>
        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DisplayMode", m_displayMode);
            info.AddValue("DisplayFile", m_displayFile);
            info.AddValue("Text", m_text);
            info.AddValue("KeyLayoutName", KeyLayoutName);
            info.AddValue("Key", m_key);
            info.AddValue("Shift", m_shift);
            info.AddValue("Ctrl", m_ctrl);
            info.AddValue("Alt", m_alt);
            info.AddValue("Win", m_win);

            base.GetObjectData(info, context);
        }
    }
}
