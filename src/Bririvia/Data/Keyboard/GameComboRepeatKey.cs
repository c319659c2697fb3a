/*
 * Repeat-input game key with the same display, operation and input-data members as GameComboKey.
 * It derives from ToggleButton instead, so it also carries a checked state. AutoReset and
 * IsThreeState are redeclared with new as get-only properties that return false. Each editable
 * property raises a before-change event with old and new values and then PropertyChanged, and
 * skips both when nothing changed. Clone uses the protected copy constructor, and binary
 * serialization pairs GetObjectData with the SerializationInfo constructor.
 */
using System;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Bririvia.Common;

namespace Bririvia.Data.Keyboard
{
    /// 
    /// ゲームコンで使用する連続入力キーを表わすクラスです。
    /// 
    [Serializable]
    public class GameComboRepeatKey : ToggleButton, IImageTextKey
    {
        #region constructor

        /// 
        /// GameComboRepeatKeyクラスの新しいインスタンスを初期化します。
        /// 
        public GameComboRepeatKey()
            : base()
        {
            // New keys start in text display, accept gaze input and refuse mouse input, and
            // UseSwitch stays false. Deserialized keys take their stored values instead.
            m_displayMode = ImageTextKeyDisplayModes.Text;
            m_enableGazeOperation = true;
            m_enableMouseOperation = false;
        }

        /// 
        /// SerializationInfoで指定されたデータから、GameComboRepeatKeyクラスの
        /// 新しいインスタンスを初期化します。
        /// 
        /// オブジェクト データのシリアル化または逆シリアル化に必要な情報を保有しているInfoオブジェクト。
        /// ストリームの送信元または送信先に関する文脈情報。
        public GameComboRepeatKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Entry names must match those written by GetObjectData exactly, or reading throws
            // SerializationException. The runtime Image is not stored.
            m_displayMode = (ImageTextKeyDisplayModes)info.GetValue("DisplayMode", typeof(ImageTextKeyDisplayModes));
            m_displayFile = info.GetString("DisplayFile");
            m_text = info.GetString("Text");
            m_enableGazeOperation = info.GetBoolean("EnableGazeOperation");
            m_enableMouseOperation = info.GetBoolean("EnableMouseOperation");
            m_useSwitch = info.GetBoolean("UseSwitch");
        }

        /// 
        /// 指定したGameComboRepeatKeyオブジェクトのコピーのインスタンスを初期化します。
        /// 
        /// 基になるGameComboRepeatKeyオブジェクト。
        protected GameComboRepeatKey(GameComboRepeatKey source)
            : base(source)
        {
            // Values are copied through the setters after the base copy, so the new key raises its
            // own notifications. Image stays the same BitmapSource object as the source's.
            this.DisplayMode = source.DisplayMode;
            this.DisplayFile = source.DisplayFile;
            this.Image = source.Image;
            this.Text = source.Text;
            this.EnableGazeOperation = source.EnableGazeOperation;
            this.EnableMouseOperation = source.EnableMouseOperation;
            this.UseSwitch = source.UseSwitch;
        }

        #endregion

        /// 
        /// 現在のインスタンスのコピーのインスタンスを作成します。
        /// 
        /// コピー先の新しいインスタンス。
        public override KeyButton Clone()
        {
            // Returns a new instance built by the copy constructor, typed as KeyButton to match
            // the base signature.
            return new GameComboRepeatKey(this);
        }

        #region properties

        /// 
        /// このオブジェクトの表示モードを取得または設定します。
        /// 
        [XmlAttribute]
        [KeyboardPropertyCategory("Display")]
        public ImageTextKeyDisplayModes DisplayMode
        {
            get { return m_displayMode; }
            set
            {
                // Equal values are ignored. A change first raises OnPropertyChange with old and
                // new values, then stores the value, then raises PropertyChanged.
                if (m_displayMode != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("DisplayMode", m_displayMode, value));
                    m_displayMode = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayMode"));
                }
            }
        }
        /// 
        /// ユーザーが設定する画像を取得または設定します。
        /// DisplayModeと合わせて利用することが想定されています。
        /// 
        [XmlAttribute]
        [BrowseFile(FileTypes = BrowsFileTypes.ImageFiles | BrowsFileTypes.MovieFiles)]
        [KeyboardPropertyCategory("Display")]
        public string DisplayFile
        {
            get { return m_displayFile; }
            set
            {
                // Compared with culture-aware rules, so null and empty are a change.
                // DisplayFileType is announced too because its result follows DisplayFile.
                if (string.Compare(m_displayFile, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("DisplayFile", m_displayFile, value));
                    m_displayFile = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayFile"));
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayFileType"));
                }
            }
        }
        /// 
        /// DisplayFileに指定されているファイルがどのタイプのファイルか表すFileTypesを返却します。
        /// 
        public FileTypes DisplayFileType
        {
            get
            {
                FileTypes type = FileTypes.Other;
                // A blank path gives Other. A non-blank path gives Image only when FileTypeChecker
                // reports Image, and Movie otherwise, even when the checker reports Other.
                if (!string.IsNullOrWhiteSpace(DisplayFile))
                {
                    type = FileTypeChecker.GetFileType(m_displayFile);
                    if (type != FileTypes.Image)
                    {
                        type = FileTypes.Movie;
                    }
                }
                return type;
            }
        }
        /// 
        /// ユーザーが設定する画像を取得または設定します。
        /// 
        [XmlIgnore]
        [Browsable(false)]
        public BitmapSource Image
        {
            get { return this.m_image; }
            set
            {
                // Reassigning the same object is a no-op. The image is excluded from XML and from
                // GetObjectData, so it is runtime-only.
                if (!Object.ReferenceEquals(this.m_image, value))
                {
                    this.m_image = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Image"));
                }
            }
        }
        /// 
        /// ユーザーが設定するテキストを取得または設定します。
        /// DisplayModeと合わせて利用することが想定されています。
        /// 
        [XmlAttribute]
        [MultiLineString]
        [KeyboardPropertyCategory("Display")]
        public string Text
        {
            get { return m_text; }
            set
            {
                // Same before-change, write, after-change sequence as the other display
                // properties.
                if (string.Compare(m_text, value, StringComparison.CurrentCulture) != 0)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("Text", m_text, value));
                    m_text = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                }
            }
        }
        /// 
        /// 視線入力によるこのキーの操作受付をするかを取得または設定します。
        /// 
        [XmlAttribute]
        [System.ComponentModel.Category("Action")]
        [Browsable(false)]
        [XmlIgnore]
        public bool EnableGazeOperation
        {
            get { return m_enableGazeOperation; }
            set
            {
                // Carries both XmlAttribute and XmlIgnore and is hidden in the property grid. The
                // copy constructor and GetObjectData still carry its value.
                if (m_enableGazeOperation != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("EnableGazeOperation", m_enableGazeOperation, value));
                    m_enableGazeOperation = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("EnableGazeOperation"));
                }
            }
        }
        /// 
        /// マウス操作によるこのキーの操作受付をするかを取得または設定します。
        /// 
        [XmlAttribute]
        [System.ComponentModel.Category("Action")]
        [Browsable(false)]
        [XmlIgnore]
        public bool EnableMouseOperation
        {
            get { return m_enableMouseOperation; }
            set
            {
                // Same pattern as EnableGazeOperation; the default is off.
                if (m_enableMouseOperation != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("EnableMouseOperation", m_enableMouseOperation, value));
                    m_enableMouseOperation = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("EnableMouseOperation"));
                }
            }
        }

        /// 
        /// 特定の操作系が操作に対する機器のスイッチ操作を使用するかを取得または設定します。
        /// 
        [XmlAttribute]
        [System.ComponentModel.Category("Action")]
        public bool UseSwitch
        {
            get { return m_useSwitch; }
            set
            {
                // Remains visible in the property grid under Action, unlike the two operation
                // flags.
                if (m_useSwitch != value)
                {
                    OnPropertyChange(new PropertyChangeEventArgs("UseSwitch", m_useSwitch, value));
                    m_useSwitch = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("UseSwitch"));
                }
            }
        }

        /// 
        /// 設定する入力情報を取得または設定します。
        /// 
        [XmlAttribute]
        public virtual string InputData
        {
            // Virtual auto-property without change notification, so derived keys can override it.
            get;
            set;
        }

        #endregion

        #region event handler

        /// 
        /// InputDataにゲームで使用するゲームパッドを構成するボタンの
        /// 列のEnumのtypeを取得します。
        /// 
        /// 使用するゲームパッドを構成するボタンのEnumのtype。
        public virtual Type GetGameControllerElementEnumType()
        {
            // Returns null in this class; derived keys override it to name the enum of their
            // controller elements.
            return null;
        }

        /// 
        /// このオブジェクトをキーボードに追加した際に自動リセットを行うかを取得します。
        /// このプロパティは意味を持たない為常に偽を返却します。
        /// 
        [XmlIgnore]
        public new bool AutoReset
        {
            // Get-only and always false, but it hides the base AutoReset only when the key is
            // accessed as GameComboRepeatKey. Through a ToggleButton reference the base property
            // is still read and written.
            get { return false; }
        }
        /// 
        /// このオブジェクトに関連付けられている要素がチェック状態、非チェック状態、
        /// 不確定という3つの状態をサポートしているかどうかを取得します。
        /// このプロパティは意味を持たない為常に偽を返却します。
        /// 
        [XmlIgnore]
        public new bool IsThreeState
        {
            // Same hiding as AutoReset: false through this type, the base value through a
            // ToggleButton reference.
            get { return false; }
        }

        #endregion

        #region method ISerializable

        /// 
        /// SerializationInfoを設定してObjectを返す。
        /// 
        /// 返すSerializationInfo。
        /// 返すコンテキスト。
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the six fields under the names the serialization constructor reads, then adds
            // the base data.
            info.AddValue("DisplayMode", m_displayMode);
            info.AddValue("DisplayFile", m_displayFile);
            info.AddValue("Text", m_text);
            info.AddValue("EnableGazeOperation", m_enableGazeOperation);
            info.AddValue("EnableMouseOperation", m_enableMouseOperation);
            info.AddValue("UseSwitch", m_useSwitch);
            base.GetObjectData(info, context);
        }
        #endregion

        #region member

        /// <summary>
        /// Backing fields. m_image is runtime-only and never serialized.
        /// </summary>
        private ImageTextKeyDisplayModes m_displayMode;
        private string m_displayFile;
        private BitmapSource m_image;
        private string m_text;
        private bool m_enableGazeOperation;
        private bool m_enableMouseOperation;
        private bool m_useSwitch;

        #endregion

    }
}
