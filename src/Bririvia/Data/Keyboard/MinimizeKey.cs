/*
 * A keyboard key shown as text or as an image or movie file, with a flag for an auto-returning key
 * layout. Each setter does nothing when the value is unchanged. Otherwise it raises
 * OnPropertyChange with the old and new values, stores the value, then raises OnPropertyChanged.
 * Binary serialization writes and reads four named values, and Clone goes through a copy
 * constructor. Image is excluded from both XML (XmlIgnore) and binary serialization, so a
 * deserialized key starts with a null Image.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Bririvia.Common;

namespace Bririvia.Data.Keyboard
{
	/// <summary>
	/// 最小化キー
	/// </summary>
	[Serializable()]
	public class MinimizeKey : KeyButton, IImageTextKey
	{
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MinimizeKey()
			: base()
		{
			// These are the defaults for a new key only; the deserialization constructor reads
			// both values from the stream instead.
			this.m_displayMode = ImageTextKeyDisplayModes.Text;
			this.m_canAutoReturnKeyLayout = true;
		}

		/// <summary>
		/// 逆シリアル化時のコンストラクタ
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>
		public MinimizeKey(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The names must match those written in GetObjectData. If one is missing,
			// SerializationInfo throws instead of leaving a default.
			this.m_displayMode = (ImageTextKeyDisplayModes)info.GetValue("DisplayMode", typeof(ImageTextKeyDisplayModes));
			this.m_displayFile = info.GetString("DisplayFile");
			this.m_text = info.GetString("Text");
			this.m_canAutoReturnKeyLayout = info.GetBoolean("CanAutoReturnKeyLayout");
		}

		/// <summary>
		/// 複製コンストラクタ
		/// </summary>
		/// <param name="source">Source.</param>
		protected MinimizeKey(MinimizeKey source)
			: base(source)
		{
			// The copy goes through the setters, so the new instance raises its change
			// notifications for each value that differs from its fresh state. The same
			// BitmapSource reference is shared with the source.
			this.DisplayMode = source.DisplayMode;
			this.DisplayFile = source.DisplayFile;
			this.Image = source.Image;
			this.Text = source.Text;
			this.CanAutoReturnKeyLayout = source.CanAutoReturnKeyLayout;
		}
		#endregion

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns>複製したインスタンス</returns>
		public override KeyButton Clone()
		{
			// The result is typed as the base KeyButton so a caller can clone any key without
			// knowing its type.
			return new MinimizeKey(this);
		}

		#region プロパティ
		/// <summary>
		/// プロパティ  表示モードの変更
		/// </summary>
		/// <description>表示モードの切り替え</description>
		[XmlAttribute()]
		[KeyboardPropertyCategory("Display")]
		public ImageTextKeyDisplayModes DisplayMode
		{
			get
			{
				return this.m_displayMode;
			}
			set
			{
				if (this.m_displayMode != value)
				{
					// The notice with both values is raised before the field changes; the
					// name-only notice is raised after it.
					OnPropertyChange(new PropertyChangeEventArgs("DisplayMode", this.m_displayMode, value));
					this.m_displayMode = value;
					OnPropertyChanged(new PropertyChangedEventArgs("DisplayMode"));
				}
			}
		}

		/// <summary>
		/// プロパティ  画像(もしくは動画)ファイルパスの変更
		/// </summary>
		[XmlAttribute()]
		[BrowseFile(FileTypes = BrowsFileTypes.ImageFiles | BrowsFileTypes.MovieFiles)]
		[KeyboardPropertyCategory("Display")]
		public string DisplayFile
		{
			get
			{
				return this.m_displayFile;
			}
			set
			{
				// This is a culture-sensitive comparison. Two nulls compare equal and raise
				// nothing.
				if (string.Compare(this.m_displayFile, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("DisplayFile", this.m_displayFile, value));
					this.m_displayFile = value;
					OnPropertyChanged(new PropertyChangedEventArgs("DisplayFile"));
					// DisplayFileType is derived from the path, so it is announced as changed too.
					OnPropertyChanged(new PropertyChangedEventArgs("DisplayFileType"));
				}
			}
		}
		/// <summary>
		/// ファイルの種類
		/// </summary>
		public FileTypes DisplayFileType
		{
			get
			{
				// A blank path gives Other. Any other path that is not an image is reported as
				// Movie, including music or unknown extensions. For example, "a.mp3" is Music in
				// GetFileType but Movie here.
				FileTypes type = FileTypes.Other;
				if (!string.IsNullOrWhiteSpace(DisplayFile))
				{
					type = FileTypeChecker.GetFileType(this.m_displayFile);
					if (type != FileTypes.Image)
					{
						type = FileTypes.Movie;
					}
				}
				return type;
			}
		}
		/// <summary>
		/// プロパティ  表示される画像の変更
		/// </summary>
		[XmlIgnore()]
		[System.ComponentModel.Browsable(false)]
		public BitmapSource Image
		{
			get
			{
				return this.m_image;
			}
			set
			{
				// This compares references only. No OnPropertyChange with old and new values is
				// raised for Image.
				if (this.m_image != value)
				{
					this.m_image = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Image"));
				}
			}
		}

		/// <summary>
		/// プロパティ  表示されるテキストの変更
		/// </summary>
		[XmlAttribute()]
		[MultiLineString()]
		[KeyboardPropertyCategory("Display")]
		public string Text
		{
			get
			{
				return this.m_text;
			}
			set
			{
				// An unchanged text, including null replaced by null, raises no notification.
				if (string.Compare(this.m_text, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("Text", this.m_text, value));
					this.m_text = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Text"));
				}
			}
		}

		/// <summary>
		/// プロパティ  自動復帰宣言有無の変更
		/// </summary>
		/// <description>自動復帰するキーレイアウトなら true</description>
		[XmlAttribute()]
		[System.ComponentModel.Category("Other")]
		[System.ComponentModel.Browsable(false)]
		public bool CanAutoReturnKeyLayout
		{
			get
			{
				return this.m_canAutoReturnKeyLayout;
			}
			set
			{
				// Only a real change raises the two notifications.
				if (this.m_canAutoReturnKeyLayout != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("CanAutoReturnKeyLayout", this.m_canAutoReturnKeyLayout, value));
					this.m_canAutoReturnKeyLayout = value;
					OnPropertyChanged(new PropertyChangedEventArgs("CanAutoReturnKeyLayout"));
				}
			}
		}
		#endregion

		/// <summary>
		/// オブジェクトのシリアル化を実行するのに必要なデータを追加します。
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The names written here are the ones the deserialization constructor reads back. The
			// base values are added after these fields.
			info.AddValue("DisplayMode", this.m_displayMode);
			info.AddValue("DisplayFile", this.m_displayFile);
			info.AddValue("Text", this.m_text);
			info.AddValue("CanAutoReturnKeyLayout", this.m_canAutoReturnKeyLayout);
			base.GetObjectData(info, context);
		}

		#region メンバー変数
		/// <summary>
		/// The m_display mode.
		/// </summary>
		private ImageTextKeyDisplayModes m_displayMode;
		/// <summary>
		/// The m_display file.
		/// </summary>
		private string m_displayFile;
		/// <summary>
		/// The m_image.
		/// </summary>
		private BitmapSource m_image;
		/// <summary>
		/// The m_text.
		/// </summary>
		private string m_text;
		/// <summary>
		/// The m_can auto return key layout.
		/// </summary>
		private bool m_canAutoReturnKeyLayout;
		#endregion
	}
}
