/*
 * Holds the settings of a keyboard key for eye-tracker calibration: what it shows (display mode, a
 * display file, text, a runtime image) plus CanAutoReturnKeyLayout and UseTobiiSetting. The
 * persisted settings share one setter pattern: return early on an equal value, raise
 * OnPropertyChange with old and new value, store, then raise OnPropertyChanged. Image lives only
 * at run time: it is excluded from XML and from GetObjectData, and only the copy constructor
 * carries it over. DisplayFileType is recomputed from DisplayFile on each read, so DisplayFile's
 * setter announces both.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    // アイトラッカーのキャリブレーションを行うキーを表現するキークラス
    [Serializable]
    public class CalibrateEyeTrackerKey : KeyButton, IImageTextKey
    {
        //----
        // 役割
        [XmlAttribute]
        [KeyboardPropertyCategory("Display")]
        public ImageTextKeyDisplayModes DisplayMode
        {
            get { return m_displayMode; }
            set
            {
                if (m_displayMode != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(DisplayMode), m_displayMode, value));
                    m_displayMode = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayMode)));
                }
            }
        }

        /// <summary>
        /// BrowseFile only narrows what a file browser offers to image and movie files; this setter
        /// does not check the value against those types.
        /// </summary>
        [XmlAttribute]
        [BrowseFile( FileTypes = BrowsFileTypes.ImageFiles | BrowsFileTypes.MovieFiles )]
        [KeyboardPropertyCategory("Display")]
        public string DisplayFile
        {
            get { return m_displayFile; }
            set
            {
                // string.Compare under the current culture treats two nulls as equal and null as
                // different from any string, so clearing a set path still raises the events.
                if (string.Compare(m_displayFile, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(DisplayFile), m_displayFile, value));
                    m_displayFile = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayFile)));
                    // DisplayFileType is derived from DisplayFile, so its notice must follow here
                    // or views bound to it would keep the old type.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayFileType)));
                }
            }
        }

        public Bririvia.Common.FileTypes DisplayFileType
        {
            get
            {
                // A null, empty or whitespace-only path leaves the result as Other, and the
                // checker is not called.
                Bririvia.Common.FileTypes fileType = Bririvia.Common.FileTypes.Other;
                if (!string.IsNullOrWhiteSpace(DisplayFile))
                {
                    fileType = Bririvia.Common.FileTypeChecker.GetFileType(m_displayFile);
                    // Every result other than Image, Other included, is reported as Movie; for
                    // example, a path the checker classes as Image stays Image, and one it classes
                    // as Other becomes Movie.
                    if (fileType != Bririvia.Common.FileTypes.Image)
                    {
                        fileType = Bririvia.Common.FileTypes.Movie;
                    }
                }
                return fileType;
            }
        }

        // キーに表示される画像
        [XmlIgnore]
        [Browsable(false)]
        public BitmapSource Image
        {
            get { return m_image; }
            set
            {
                // 値が違っていたら保持して、イベントを発火する
                if (m_image != value)
                {
                    // Only the after-change notice is raised here, with no preceding
                    // OnPropertyChange carrying old and new values.
                    m_image = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Image)));
                }
            }
        }

        // キーに表示される文字列
        [XmlAttribute]
        [MultiLineString]
        [KeyboardPropertyCategory("Display")]
        public string Text
        {
            get { return m_text; }
            set
            {
                // Same comparison rule as DisplayFile, so null and an empty string count as
                // different values.
                if (string.Compare(m_text, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(Text), m_text, value));
                    m_text = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Text)));
                }
            }
        }

        [XmlAttribute]
        [Category("Other")]
        [Browsable(false)]
        public bool CanAutoReturnKeyLayout
        {
            get { return m_canAutoReturnKeyLayout; }
            set
            {
                if (m_canAutoReturnKeyLayout != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(CanAutoReturnKeyLayout), m_canAutoReturnKeyLayout, value));
                    m_canAutoReturnKeyLayout = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanAutoReturnKeyLayout)));
                }
            }
        }

        /// <summary>
        /// This property has no attributes, so XmlSerializer writes it as a child element rather
        /// than an attribute; GetObjectData and the copy constructor still include it.
        /// </summary>
        public bool UseTobiiSetting
        {
            get { return m_useTobiiSetting; }
            set
            {
                if (m_useTobiiSetting != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs(nameof(UseTobiiSetting), m_useTobiiSetting, value));
                    m_useTobiiSetting = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(UseTobiiSetting)));
                }
            }
        }

        //-------
        // シリアライズ用
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DisplayMode", m_displayMode);
            info.AddValue("DisplayFile", m_displayFile);
            info.AddValue("Text", m_text);
            info.AddValue("CanAutoReturnKeyLayout", m_canAutoReturnKeyLayout);
            // These keys must match the ones read by the serialization constructor; since Image is
            // not written, a deserialized key has no image until one is assigned.
            info.AddValue("UseTobiiSetting", m_useTobiiSetting);

            base.GetObjectData(info, context);
        }

        //----
        // 内部で使用するメソッド
        public CalibrateEyeTrackerKey()
        {
            // New keys start in text mode with auto return enabled, while DisplayFile and Text
            // start null.
            m_displayMode = ImageTextKeyDisplayModes.Text;
            m_canAutoReturnKeyLayout = true;
        }
        // シリアライズのために必要なコンストラクタ
        public CalibrateEyeTrackerKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            m_displayMode = (ImageTextKeyDisplayModes)info.GetValue("DisplayMode", typeof(ImageTextKeyDisplayModes));
            m_displayFile = info.GetString("DisplayFile");
            m_text = info.GetString("Text");
            m_canAutoReturnKeyLayout = info.GetBoolean("CanAutoReturnKeyLayout");
            m_useTobiiSetting = info.GetBoolean("UseTobiiSetting");
        }

        // コピーコンストラクタ
        protected CalibrateEyeTrackerKey(CalibrateEyeTrackerKey source)
            : base(source)
        {
            // Each copied value that differs from the fresh field defaults raises change
            // notifications; Image is copied as a reference to the same BitmapSource object.
            DisplayMode = source.DisplayMode;
            DisplayFile = source.DisplayFile;
            Image = source.Image;
            Text = source.Text;
            CanAutoReturnKeyLayout = source.CanAutoReturnKeyLayout;
            UseTobiiSetting = source.UseTobiiSetting;
        }

        // コピーを作る仮想メソッドの実態
        public override KeyButton Clone()
        {
            // Returned as KeyButton, so the base type can copy this key without knowing its class.
            return new CalibrateEyeTrackerKey(this);
        }

        //----
        // 内部で使用する変数
        private ImageTextKeyDisplayModes m_displayMode;
        private string m_displayFile;
        private BitmapSource m_image;
        private string m_text;
        private bool m_canAutoReturnKeyLayout;
        private bool m_useTobiiSetting;
    }
}
