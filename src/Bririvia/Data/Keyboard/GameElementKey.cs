/*
 * Holds the settings of one game key: how it is shown (text, image or movie file), its operation
 * mode, and flags for gaze, mouse, switch use and an auto-mode press time. Each property setter
 * acts only when the new value differs from the old one. On a change it calls OnPropertyChange
 * with the old and new values before storing, then OnPropertyChanged after. Every value except
 * Image is carried by runtime serialization (GetObjectData paired with the SerializationInfo
 * constructor, using matching keys). Clone copies everything through the protected copy
 * constructor.
 */
using System;
using System.Text;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Bririvia.Data.Keyboard
{
    /// <summary>ゲーム用の要素キーを表します。</summary>
    [Serializable]
    public class GameElementKey : KeyButton, IImageTextKey
    {
        /// <summary>
        /// Constructors write these backing fields directly, which raises no notifications; only
        /// the property setters notify.
        /// </summary>
        private ImageTextKeyDisplayModes m_displayMode;
        private String m_displayFile;
        /// <summary>
        /// Held only in memory. GetObjectData does not write it, the SerializationInfo constructor
        /// does not read it, and XML ignores it, so a restored key has a null image until one is
        /// assigned.
        /// </summary>
        private BitmapSource m_image;
        private String m_text;
        private GameKeyOperationModes m_operateMode;
        private Boolean m_enableGazeOperation;
        private Boolean m_enableMouseOperation;
        private Boolean m_useSwitch;
        private Int32 m_autoModePressTime;

        /// <summary>GameElementKey クラスの新しいインスタンスを初期化します。</summary>
        public GameElementKey()
        {
            // These defaults apply only to keys made with this constructor. The other two
            // constructors do not chain here, so their fields start from default values (gaze
            // false, press time 0) before being filled.
            this.m_displayMode = ImageTextKeyDisplayModes.Text;

            this.m_enableGazeOperation = true;
            this.m_enableMouseOperation = false;
            // No range check exists here or in the setter, so zero or negative values are stored
            // as given.
            this.m_autoModePressTime = 100;
        }

        /// <summary>逆シリアル化用のコンストラクタです。</summary>
        /// <param name="info">逆シリアル化されたデータのストレージです。</param>
        /// <param name="context">データ入出力先のコンテキストが記述された構造体です。</param>
        public GameElementKey(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Each name read here must match one written by GetObjectData. SerializationInfo
            // throws SerializationException for a missing name, so data without, say, "UseSwitch"
            // cannot be loaded.
            this.m_displayMode = (ImageTextKeyDisplayModes)info.GetValue("DisplayMode", typeof(ImageTextKeyDisplayModes));
            this.m_displayFile = info.GetString("DisplayFile");
            this.m_text = info.GetString("Text");
            this.m_operateMode = (GameKeyOperationModes)info.GetValue("OperateMode", typeof(GameKeyOperationModes));
            this.m_enableGazeOperation = info.GetBoolean("EnableGazeOperation");
            this.m_enableMouseOperation = info.GetBoolean("EnableMouseOperation");
            this.m_autoModePressTime = info.GetInt32("AutoModePressTime");
            this.m_useSwitch = info.GetBoolean("UseSwitch");
        }

        /// <summary>ソース要素を指定し、指定した要素のコピーとして GameElementKey クラスの新しいインスタンスを初期化します。</summary>
        /// <param name="source">コピー元の要素。</param>
        protected GameElementKey(GameElementKey source) : base(source)
        {
            // Copying goes through the setters, and the fields start from default values, so a
            // notification fires only where the source differs from that default. For example,
            // source EnableGazeOperation true against field false raises events, while source
            // false raises none but already matches.
            this.DisplayMode = source.DisplayMode;
            this.DisplayFile = source.DisplayFile;
            // Only the reference is copied, so the clone and the source share one BitmapSource
            // object.
            this.Image = source.Image;
            this.Text = source.Text;
            this.OperateMode = source.OperateMode;
            this.EnableGazeOperation = source.EnableGazeOperation;
            this.EnableMouseOperation = source.EnableMouseOperation;
            this.AutoModePressTime = source.AutoModePressTime;
            this.UseSwitch = source.UseSwitch;
        }

        /// <summary>現在のインスタンスと同じ値を持つ新しいインスタンスを作成します。</summary>
        /// <returns>このインスタンスのコピーである新しいオブジェクト。</returns>
        public override KeyButton Clone()
        {
            // A subclass that does not override Clone gets a GameElementKey back, not an instance
            // of its own type.
            return new GameElementKey(this);
        }

        /// <summary>表示モードを取得、設定をします。</summary>
        [XmlAttribute]
        [KeyboardPropertyCategory("Display")]
        public ImageTextKeyDisplayModes DisplayMode
        {
            get { return this.m_displayMode; }
            set
            {
                if (this.m_displayMode != value)
                {
                    // Raised before the assignment, so m_displayMode still holds the old value
                    // passed alongside the new one.
                    this.OnPropertyChange(new PropertyChangeEventArgs("DisplayMode", this.m_displayMode, value));
                    this.m_displayMode = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("DisplayMode"));
                }
            }
        }

        /// <summary>表示画像ファイル、動画ファイルを取得、設定をします。</summary>
        [XmlAttribute]
        [BrowseFile(FileTypes = BrowsFileTypes.ImageFiles | BrowsFileTypes.MovieFiles)]
        [KeyboardPropertyCategory("Display")]
        public String DisplayFile
        {
            get { return this.m_displayFile; }
            set
            {
                // String.Compare orders null below every string, including the empty one. Setting
                // null over null does nothing, but setting "" over null counts as a change and
                // notifies.
                if (String.Compare(this.m_displayFile, value, StringComparison.CurrentCulture) != 0)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("DisplayFile", this.m_displayFile, value));
                    this.m_displayFile = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("DisplayFile"));
                    // DisplayFileType is computed from DisplayFile and has no setter, so its
                    // change is announced here for anything bound to it.
                    this.OnPropertyChanged(new PropertyChangedEventArgs("DisplayFileType"));
                }
            }
        }

        /// <summary>表示ファイルの種別を取得します。</summary> 
        public Common.FileTypes DisplayFileType
        {
            get
            {
                // Null, empty or whitespace-only names give Other without calling FileTypeChecker.
                Common.FileTypes fileType = Common.FileTypes.Other;
                if (!String.IsNullOrWhiteSpace(this.DisplayFile))
                {
                    fileType = Common.FileTypeChecker.GetFileType(this.m_displayFile);
                    // Any non-Image result, Other included, becomes Movie. For example, a name the
                    // checker rates as Other is reported as Movie, so only Other or Image or Movie
                    // ever come back.
                    if (fileType != Common.FileTypes.Image) fileType = Common.FileTypes.Movie;
                }

                return fileType;
            }
        }

        /// <summary>表示画像を取得、設定をします。</summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public BitmapSource Image
        {
            get { return this.m_image; }
            set
            {
                // Uses reference identity, so a different BitmapSource with equal pixels still
                // counts as a change. Unlike the other setters, Image calls no OnPropertyChange,
                // so no old/new pair is reported.
                if (!Object.ReferenceEquals(this.m_image, value))
                {
                    this.m_image = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Image"));
                }
            }
        }

        /// <summary>テキストを取得、設定をします。</summary>
        [XmlAttribute]
        [MultiLineString]
        [KeyboardPropertyCategory("Display")]
        public String Text
        {
            get { return this.m_text; }
            set
            {
                // Compares with the current culture in the same way as DisplayFile, so the null
                // versus "" rule applies here too.
                if (String.Compare(this.m_text, value, StringComparison.CurrentCulture) != 0)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("Text", this.m_text, value));
                    this.m_text = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                }
            }
        }

        /// <summary>動作の種別を取得、設定をします。</summary>
        [XmlAttribute]
        [Category("Action")]
        public GameKeyOperationModes OperateMode
        {
            get { return this.m_operateMode; }
            set
            {
                if (this.m_operateMode != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("OperateMode", this.m_operateMode, value));
                    this.m_operateMode = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("OperateMode"));
                }
            }
        }

        /// <summary>視線操作を有効にするかを取得、設定をします。</summary>
        [XmlAttribute]
        [Category("Action")]
        [System.ComponentModel.Browsable(false)]
        [XmlIgnore]
        public Boolean EnableGazeOperation
        {
            get { return this.m_enableGazeOperation; }
            set
            {
                if (this.m_enableGazeOperation != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("EnableGazeOperation", this.m_enableGazeOperation, value));
                    this.m_enableGazeOperation = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("EnableGazeOperation"));
                }
            }
        }

        /// <summary>マウス操作を有効にするかを取得、設定をします。</summary>
        [XmlAttribute]
        [Category("Action")]
        [System.ComponentModel.Browsable(false)]
        [XmlIgnore]
        public Boolean EnableMouseOperation
        {
            get { return this.m_enableMouseOperation; }
            set
            {
                if (this.m_enableMouseOperation != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("EnableMouseOperation", this.m_enableMouseOperation, value));
                    this.m_enableMouseOperation = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("EnableMouseOperation"));
                }
            }
        }

        /// <summary>スイッチを使用するかを取得、設定をします。</summary>
        [XmlAttribute]
        [Category("Action")]
        public Boolean UseSwitch
        {
            get { return this.m_useSwitch; }
            set
            {
                if (this.m_useSwitch != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("UseSwitch", this.m_useSwitch, value));
                    this.m_useSwitch = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("UseSwitch"));
                }
            }
        }

        /// <summary>動作の種別が自動キー入力モードのときの、押下している時間を取得、設定をします。</summary>
        [XmlAttribute]
        [Category("Action")]
        public Int32 AutoModePressTime
        {
            get { return this.m_autoModePressTime; }
            set
            {
                // Equal values are filtered out, so assigning the current time again raises
                // nothing.
                if (this.m_autoModePressTime != value)
                {
                    this.OnPropertyChange(new PropertyChangeEventArgs("AutoModePressTime", this.m_autoModePressTime, value));
                    this.m_autoModePressTime = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("AutoModePressTime"));
                }
            }
        }

        /// <summary>逆シリアル化用のターゲット オブジェクトに、シリアル化用のデータで埋めます。</summary>
        /// <param name="info">シリアル化されたデータのストレージです。</param>
        /// <param name="context">データ入出力先のコンテキストが記述された構造体です。</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each name here must be the one read back by the SerializationInfo constructor;
            // renaming either side breaks loading of existing data.
            info.AddValue("DisplayMode", this.m_displayMode);
            info.AddValue("DisplayFile", this.m_displayFile);
            info.AddValue("Text", this.m_text);
            info.AddValue("OperateMode", this.m_operateMode);
            info.AddValue("EnableGazeOperation", this.m_enableGazeOperation);
            info.AddValue("EnableMouseOperation", this.m_enableMouseOperation);
            info.AddValue("AutoModePressTime", this.m_autoModePressTime);
            info.AddValue("UseSwitch", this.m_useSwitch);

            // The base class writes into the same SerializationInfo after these keys. AddValue
            // rejects a name that is already present, so base keys must not reuse any name above.
            base.GetObjectData(info, context);
        }
    }
}
