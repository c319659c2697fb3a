/*
 * Toggle key tied to one EyeConFunctionToggleKeyTypes function, with an optional user icon. It
 * extends ToggleButton and serializes its own fields on top of the base ones. Three inherited
 * properties are redeclared with new only to hide them from the property grid while keeping them
 * as XML attributes. Clone goes through the protected copy constructor, and binary serialization
 * pairs GetObjectData with the SerializationInfo constructor.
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
    /// EyeConで使用する機能トグルキーを表わすクラスです。
    /// 
    [Serializable]
    public class EyeConFunctionToggleKey : ToggleButton
    {
        #region constructor

        /// 
        /// EyeConFunctionToggleKeyクラスの新しいインスタンスを初期化します。
        /// 
        public EyeConFunctionToggleKey()
            : base()
        {
        }

        /// 
        /// SerializationInfoで指定されたデータから、EyeConFunctionToggleKeyクラスの
        /// 新しいインスタンスを初期化します。
        /// 
        /// オブジェクト データのシリアル化または逆シリアル化に必要な情報を保有しているInfoオブジェクト。
        /// ストリームの送信元または送信先に関する文脈情報。
        public EyeConFunctionToggleKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads back the two entries GetObjectData writes. The key names must stay identical
            // on both sides, or GetValue and GetString throw SerializationException.
            m_keyType = (EyeConFunctionToggleKeyTypes)info.GetValue("KeyType", typeof(EyeConFunctionToggleKeyTypes));
            m_custonIcon = info.GetString("CustomIcon");
        }
        /// 
        /// 指定したEyeConFunctionToggleKeyオブジェクトのコピーのインスタンスを初期化します。
        /// 
        /// 基になるEyeConFunctionToggleKeyオブジェクト。
        protected EyeConFunctionToggleKey(EyeConFunctionToggleKey source)
            : base(source)
        {
            // Copies go through the setters, so they raise change notifications on the new
            // instance. CustomIconImage is shared by reference and not reloaded from CustomIcon.
            this.KeyType = source.KeyType;
            this.CustomIcon = source.CustomIcon;
            this.CustomIconImage = source.CustomIconImage;
        }

        #endregion

        /// 
        /// 現在のインスタンスのコピーのインスタンスを作成します。
        /// 
        /// コピー先の新しいインスタンス。
        public override KeyButton Clone()
        {
            return new EyeConFunctionToggleKey(this);
        }

        #region properties

        /// 
        /// このオブジェクトに関連付けられているEyeConFunctionToggleKeyに紐付く機能を示す
        /// EyeConFunctionToggleKeyTypesを取得または設定します。
        /// 
        [Browsable(false)]
        [XmlAttribute]
        [System.ComponentModel.Category("Action")]
        public EyeConFunctionToggleKeyTypes KeyType
        {
            get { return m_keyType; }
            set
            {
                // KeyType raises only PropertyChanged. Unlike CustomIcon it does not raise the
                // before-change OnPropertyChange, so that event carries no old and new values for
                // function changes.
                if (m_keyType != value)
                {
                    m_keyType = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("KeyType"));
                }
            }
        }
        /// 
        /// プロパティは意味を持ちません。
        /// 
        [Browsable(false)]
        [XmlAttribute]
        public new bool IsThreeState
        {
            // Hiding with new plus Browsable(false) keeps the base value and its XML attribute but
            // removes it from the property grid. Code that holds the key as a ToggleButton still
            // reaches the same base property.
            get { return base.IsThreeState; }
            set { base.IsThreeState = value; }
        }
        /// 
        /// プロパティは意味を持ちません。
        /// 
        [Browsable(false)]
        [XmlAttribute]
        public new bool AutoReset
        {
            get { return base.AutoReset; }
            set { base.AutoReset = value; }
        }
        /// 
        /// プロパティは意味を持ちません。
        /// 
        [Browsable(false)]
        [XmlAttribute]
        public new string FontName
        {
            get { return base.FontName; }
            set { base.FontName = value; }
        }
        /// 
        /// ユーザーが設定するキーの表示用アイコンのファイルパスを取得または設定します。
        /// 
        [XmlAttribute]
        [BrowseFile(FileTypes = (BrowsFileTypes.ImageFiles | BrowsFileTypes.MovieFiles))]
        [KeyboardPropertyCategory("Display")]
        public string CustomIcon
        {
            get { return m_custonIcon; }
            set
            {
                // A culture-aware comparison decides whether anything changed. Null and empty
                // count as different, so switching between them still raises events.
                if (string.Compare(m_custonIcon, value, StringComparison.CurrentCulture) != 0)
                {
                    // The before-change event carries the old and new values and fires before
                    // assignment. CustomIconFileType is announced too because it is computed from
                    // CustomIcon.
                    OnPropertyChange(new PropertyChangeEventArgs("CustomIcon", m_custonIcon, value));
                    m_custonIcon = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("CustomIcon"));
                    OnPropertyChanged(new PropertyChangedEventArgs("CustomIconFileType"));
                }
            }
        }

        /// 
        /// CustomIconに設定されているファイルの種類を表すFileTypesを取得します。
        /// 
        public FileTypes CustomIconFileType
        {
            get
            {
                // A blank path yields Other. Any non-blank path that FileTypeChecker does not
                // report as Image is treated as Movie, so a set path never yields Other.
                FileTypes type = FileTypes.Other;
                if (!string.IsNullOrWhiteSpace(m_custonIcon))
                {
                    type = FileTypeChecker.GetFileType(m_custonIcon);
                    if (type != FileTypes.Image)
                    {
                        type = FileTypes.Movie;
                    }
                }
                return type;
            }
        }

        /// 
        /// ユーザーが設定するアイコン画像を取得または設定します。
        /// 
        [XmlIgnore]
        [Browsable(false)]
        public BitmapSource CustomIconImage
        {
            get { return this.m_customIconImage; }
            set
            {
                // Reference comparison: assigning the same BitmapSource object again raises
                // nothing. The image is XML-ignored and not written by GetObjectData, so it is not
                // persisted.
                if (!Object.ReferenceEquals(this.m_customIconImage, value))
                {
                    this.m_customIconImage = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("CustomIconImage"));
                }
            }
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
            // Writes this class's two fields before the base data, under the names the
            // serialization constructor reads.
            info.AddValue("KeyType", m_keyType);
            info.AddValue("CustomIcon", m_custonIcon);
            base.GetObjectData(info, context);
        }
        #endregion

        #region member

        private EyeConFunctionToggleKeyTypes m_keyType;
        private string m_custonIcon;
        private BitmapSource m_customIconImage;

        #endregion

    }
}
