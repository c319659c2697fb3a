/*
 * Holds the settings of one on-screen key layout: a grid of KeyButton objects with column and row
 * counts, scan direction, a layout to return to, spacing and size ratios, background colour, font
 * and optional key margin and padding. Most setters raise PropertyChange with the old and new
 * values before storing, then PropertyChanged after. Values the XML serializer cannot hold
 * directly, such as the colour, the nullable thicknesses and the return layout reference, are
 * mirrored into string properties, and only those strings are saved. Cloning is split into
 * CreateCloneInstance and CloneMember so subclasses can supply their own type and extra members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
	/// <summary>
	/// キーレイアウトクラス。
	/// </summary>
	[XmlInclude(typeof(GameKeyLayout))]
	[XmlInclude(typeof(NintendoSwitchKeyLayout))]
	[XmlInclude(typeof(PlayStation3KeyLayout))]
	[XmlInclude(typeof(PlayStation4KeyLayout))]
	[XmlInclude(typeof(XBox360KeyLayout))]
	[XmlInclude(typeof(XBoxOneKeyLayout))]
	[Serializable]
	public class KeyLayout : INotifyPropertyChanged, ICloneable, IDisposable, INotifyPropertyChange, ISerializable
	{
		#region フィールド

		private string m_name;
		private KeyLayoutTypes m_keyLayoutType;
		private ScanDirection m_scanDirection;
		private int m_columns;
		private int m_rows;
		private bool m_resetModifierKeyOnLeave;
		/// <summary>
		/// Holds a live reference to another layout together with a subscription to its
		/// PropertyChanged event; only the AutoReturnKeyLayout setter and Dispose change that
		/// subscription, so the field and the handler stay paired.
		/// </summary>
		private KeyLayout m_autoReturnKeyLayout;
		private MovieKeyPlayModes m_movieKeyPlayMode;
		private double m_columnSpaceRatio;
		private double m_rowSpaceRatio;
		private bool m_clipKeyExistingArea;
		/// <summary>
		/// Stays null until BackgroundBrush is first read, then keeps the same bound brush for the
		/// life of the object.
		/// </summary>
		private SolidColorBrush m_backgroundBrush;
		private double m_widthRatio;
		private double m_heightRatio;
		private string m_fontName;
		/// <summary>
		/// Null means no margin is set; the serialized form is the KeyMarginValue string, not this
		/// field.
		/// </summary>
		private Thickness? m_keyMargin;
		private Thickness? m_keyPaddingRatio;

		#endregion

		#region 静的フィールド

		/// <summary>
		/// One instance shared by every caller, created on first read of
		/// CurrentImeInputModeKeyLayout.
		/// </summary>
		private static KeyLayout s_currentImeInputModeKeyLayout;

		#endregion

		#region 初期化

		/// <summary>
		/// 新しいインスタンスを生成する。
		/// </summary>
		public KeyLayout()
		{
			// Starts as an empty list so CloneMember can add copied keys to a freshly created
			// clone without a null check.
			Keys = new List<KeyButton>();
			KeyLayoutType = KeyLayoutTypes.Other;
			// Gives the BackgroundColor getter parsable text from the start; in the #AARRGGBB form
			// the alpha is 00, so the default background is fully transparent.
			BackgroundColorText = "#00000000";
			// Both ratios start at 1, so GridWidth gets the whole star weight and GridSpaceWidth
			// gets 0 until a caller changes them.
			m_widthRatio = 1;
			m_heightRatio = 1;
		}

		/// <summary>
		/// 逆シリアル化。新しいインスタンスを生成する。
		/// </summary>
		/// <param name="info">逆シリアル化する情報を含んでいる SerializationInfo。</param>
		/// <param name="context">この逆シリアル化の送信元および送信先を指定する StreamingContext。</param>
		public KeyLayout(SerializationInfo info, StreamingContext context)
		{
			// Fields are written directly rather than through setters, so no change events fire
			// while loading, and the default constructor's initial values are not applied.
			m_name = info.GetString("Name");
			m_keyLayoutType = (KeyLayoutTypes)info.GetValue("KeyLayoutType", typeof(KeyLayoutTypes));
			m_scanDirection = (ScanDirection)info.GetValue("ScanDirection", typeof(ScanDirection));
			m_columns = info.GetInt32("Columns");
			m_rows = info.GetInt32("Rows");
			Keys = (List<KeyButton>)info.GetValue("Keys", typeof(List<KeyButton>));
			m_resetModifierKeyOnLeave = info.GetBoolean("ResetModifierKeyOnLeave");
			// Only the name of the return layout is restored; AutoReturnKeyLayout stays null after
			// loading and no event subscription is made here.
			AutoReturnKeyLayoutName = info.GetString("AutoReturnKeyLayoutName");
			m_movieKeyPlayMode = (MovieKeyPlayModes)info.GetValue("MovieKeyPlayMode", typeof(MovieKeyPlayModes));

			m_columnSpaceRatio = info.GetDouble("ColumnSpaceRatio");
			m_rowSpaceRatio = info.GetDouble("RowSpaceRatio");
			BackgroundColorText = info.GetString("BackgroundColorText");
			m_widthRatio = info.GetDouble("WidthRatio");
			m_heightRatio = info.GetDouble("HeightRatio");
			m_fontName = info.GetString("FontName");
			m_clipKeyExistingArea = info.GetBoolean("ClipKeyExistingArea");

			// The value is null when no margin was set at save time, and in that case m_keyMargin
			// is left null.
			var marginValue = info.GetString("KeyMarginValue");
			if (marginValue != null)
			{
				// Parses the text that the KeyMargin setter produced with the same converter's
				// ConvertToString, giving back the nullable Thickness.
				m_keyMargin = (Thickness?)KeyButton.ThicknessConverter.ConvertFromString(marginValue);
				KeyMarginValue = marginValue;
			}
			var keyPaddingRatioValue = info.GetString("KeyPaddingRatioValue");
			if (keyPaddingRatioValue != null)
			{
				m_keyPaddingRatio = (Thickness?)KeyButton.ThicknessConverter.ConvertFromString(keyPaddingRatioValue);
				KeyPaddingRatioValue = keyPaddingRatioValue;
			}
		}

		/// <summary>
		/// Runs only if Dispose was not called, and goes through the same unsubscription path with
		/// disposing set to false.
		/// </summary>
		~KeyLayout()
		{
			Dispose(false);
		}

		/// <summary>
		/// オブジェクトを破棄する。
		/// </summary>
		public void Dispose()
		{
			// Suppressing finalization first means the finalizer will not run Dispose(false) again
			// once this explicit call has detached the handler.
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// オブジェクトの破棄を行う。
		/// </summary>
		/// <param name="disposing">マネージオブジェクトを破棄する場合は true。</param>
		protected virtual void Dispose(bool disposing)
		{
			// Detaching the handler ends the return layout's event reference back to this layout;
			// the same step runs whether disposing is true or false.
			if (m_autoReturnKeyLayout != null)
			{
				m_autoReturnKeyLayout.PropertyChanged -= KeyLayout_PropertyChanged;
			}
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// キーレイアウト名。
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				// A culture-aware comparison decides whether the name changed, and it also accepts
				// null on either side. PropertyChange is raised while the old value is still in
				// the field, so its handlers can compare both states.
				if (CultureInfo.CurrentCulture.CompareInfo.Compare(m_name, value) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("Name", m_name, value));
					m_name = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Name"));
				}
			}
		}

		[XmlAttribute]
		[Browsable(false)]
		public KeyLayoutTypes KeyLayoutType
		{
			get
			{
				return m_keyLayoutType;
			}
			set
			{
				if (m_keyLayoutType != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("KeyLayoutType", m_keyLayoutType, value));
					m_keyLayoutType = value;
					OnPropertyChanged(new PropertyChangedEventArgs("KeyLayoutType"));
				}
			}
		}

		/// <summary>
		/// スキャン方向。
		/// </summary>
		[XmlAttribute]
		[Browsable(false)]
		public ScanDirection ScanDirection
		{
			get
			{
				return m_scanDirection;
			}
			set
			{
				if (m_scanDirection != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("ScanDirection", m_scanDirection, value));
					m_scanDirection = value;
					OnPropertyChanged(new PropertyChangedEventArgs("ScanDirection"));
				}
			}
		}

		/// <summary>
		/// 列数。
		/// </summary>
		[XmlAttribute]
		[Browsable(false)]
		public int Columns
		{
			get
			{
				return m_columns;
			}
			set
			{
				if (m_columns != value)
				{
					// Unlike most setters here, Columns and Rows raise only PropertyChanged and
					// never PropertyChange.
					m_columns = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Columns"));
				}
			}
		}

		/// <summary>
		/// 行数。
		/// </summary>
		[XmlAttribute]
		[Browsable(false)]
		public int Rows
		{
			get
			{
				return m_rows;
			}
			set
			{
				if (m_rows != value)
				{
					m_rows = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Rows"));
				}
			}
		}

		/// <summary>
		/// キー。
		/// </summary>
		[Browsable(false)]
		public List<KeyButton> Keys { get; set; }

		[XmlAttribute]
		[Browsable(false)]
		public bool ResetModifierKeyOnLeave
		{
			get
			{
				return m_resetModifierKeyOnLeave;
			}
			set
			{
				if (m_resetModifierKeyOnLeave != value)
				{
					OnPropertyChange(
						new PropertyChangeEventArgs("ResetModifierKeyOnLeave", m_resetModifierKeyOnLeave, value));
					m_resetModifierKeyOnLeave = value;
					OnPropertyChanged(new PropertyChangedEventArgs("ResetModifierKeyOnLeave"));
				}
			}
		}

		/// <summary>
		/// <see cref="AutoReturnKeyLayout"/> のキーレイアウト名。 シリアル化で使用するプロパティです。
		/// </summary>
		[XmlAttribute]
		[Browsable(false)]
		public string AutoReturnKeyLayoutName { get; set; }

		/// <summary>
		/// 自動で戻るキーレイアウト。
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public KeyLayout AutoReturnKeyLayout
		{
			get
			{
				return m_autoReturnKeyLayout;
			}
			set
			{
				// Reference comparison decides the change. The old layout is unhooked and the
				// stored name cleared, then the new one is hooked and its name copied. Example:
				// replacing layout "A" with "B" leaves AutoReturnKeyLayoutName as "B" and one
				// handler on B. Setting null leaves the name null and no handler.
				if (m_autoReturnKeyLayout != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("AutoReturnKeyLayout", m_autoReturnKeyLayout, value));

					if (m_autoReturnKeyLayout != null)
					{
						AutoReturnKeyLayoutName = null;
						m_autoReturnKeyLayout.PropertyChanged -= KeyLayout_PropertyChanged;
					}

					m_autoReturnKeyLayout = value;

					if (m_autoReturnKeyLayout != null)
					{
						AutoReturnKeyLayoutName = m_autoReturnKeyLayout.Name;
						m_autoReturnKeyLayout.PropertyChanged += KeyLayout_PropertyChanged;
					}

					OnPropertyChanged(new PropertyChangedEventArgs("AutoReturnKeyLayout"));
				}
			}
		}

		[XmlAttribute]
		[Browsable(false)]
		public MovieKeyPlayModes MovieKeyPlayMode
		{
			get
			{
				return m_movieKeyPlayMode;
			}
			set
			{
				if (m_movieKeyPlayMode != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("MovieKeyPlayMode", m_movieKeyPlayMode, value));
					m_movieKeyPlayMode = value;
					OnPropertyChanged(new PropertyChangedEventArgs("MovieKeyPlayMode"));
				}
			}
		}

		/// <summary>
		/// キーの列間のスペースの比率。
		/// </summary>
		[XmlAttribute]
		[KeyboardPropertyCategory("Display")]
		public double ColumnSpaceRatio
		{
			get
			{
				return m_columnSpaceRatio;
			}
			set
			{
				if (m_columnSpaceRatio != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("ColumnSpaceRatio", m_columnSpaceRatio, value));
					m_columnSpaceRatio = value;
					OnPropertyChanged(new PropertyChangedEventArgs("ColumnSpaceRatio"));
				}
			}
		}

		/// <summary>
		/// キーの行間のスペースの比率。
		/// </summary>
		[XmlAttribute]
		[KeyboardPropertyCategory("Display")]
		public double RowSpaceRatio
		{
			get
			{
				return m_rowSpaceRatio;
			}
			set
			{
				if (m_rowSpaceRatio != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("RowSpaceRatio", m_rowSpaceRatio, value));
					m_rowSpaceRatio = value;
					OnPropertyChanged(new PropertyChangedEventArgs("RowSpaceRatio"));
				}
			}
		}

		[XmlAttribute]
		[KeyboardPropertyCategory("Display")]
		public bool ClipKeyExistingArea
		{
			get
			{
				return m_clipKeyExistingArea;
			}
			set
			{
				if (m_clipKeyExistingArea != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("ClipKeyExistingArea", m_clipKeyExistingArea, value));
					m_clipKeyExistingArea = value;
					OnPropertyChanged(new PropertyChangedEventArgs("ClipKeyExistingArea"));
				}
			}
		}

		/// <summary>
		/// キーのスペース箇所の背景色。 このプロパティはシリアル化されません。 シリアル化には <see cref="BackgroundColorText"/> を使用します。
		/// </summary>
		[XmlIgnore]
		[KeyboardPropertyCategory("Display")]
		public System.Windows.Media.Color BackgroundColor
		{
			get
			{
				// The colour is parsed again from BackgroundColorText on every read, so that
				// string is the only stored state for the colour.
				return (System.Windows.Media.Color)ColorConverter.ConvertFromString(BackgroundColorText);
			}
			set
			{
				// Color.ToString yields the #AARRGGBB text that is compared and stored. This
				// setter raises only PropertyChanged, not PropertyChange, and assigning
				// BackgroundColorText directly raises nothing at all.
				string s = value.ToString();

				if (CultureInfo.CurrentCulture.CompareInfo.Compare(BackgroundColorText, s) != 0)
				{
					BackgroundColorText = s;
					OnPropertyChanged(new PropertyChangedEventArgs("BackgroundColor"));
				}
			}
		}

		/// <summary>
		/// 背景色のテキスト。 シリアル化で使用するプロパティです。
		/// </summary>
		[XmlAttribute]
		[Browsable(false)]
		public string BackgroundColorText { get; set; }

		public SolidColorBrush BackgroundBrush
		{
			get
			{
				// The brush's Color is bound to this object's BackgroundColor through its
				// PropertyChanged event. Because of that, only a change made through the
				// BackgroundColor setter refreshes the brush.
				if (m_backgroundBrush == null)
				{
					m_backgroundBrush = new SolidColorBrush();

					var binding = new Binding("BackgroundColor");
					binding.Source = this;
					BindingOperations.SetBinding(m_backgroundBrush, SolidColorBrush.ColorProperty, binding);
				}

				return m_backgroundBrush;
			}
		}

		/// <summary>
		/// 幅の使用率。 0 ～ 1 。
		/// </summary>
		[XmlAttribute]
		[KeyboardPropertyCategory("Layout")]
		public double WidthRatio
		{
			get
			{
				return m_widthRatio;
			}
			set
			{
				if (m_widthRatio != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("WidthRatio", m_widthRatio, value));
					m_widthRatio = value;
					OnPropertyChanged(new PropertyChangedEventArgs("WidthRatio"));

					// GridWidth and GridSpaceWidth are computed from WidthRatio and hold no state
					// of their own, so bound Grid columns only learn of the new values through
					// these extra notifications.
					OnPropertyChanged(new PropertyChangedEventArgs("GridWidth"));
					OnPropertyChanged(new PropertyChangedEventArgs("GridSpaceWidth"));
				}
			}
		}

		/// <summary>
		/// Grid コントロールの Width 指定に使用する値。
		/// </summary>
		public GridLength GridWidth
		{
			get
			{
				// Used together with GridSpaceWidth as a pair of star columns. Example: WidthRatio
				// 0.8 gives 0.8* here and 0.2* there, so the keys take 80 percent of the width.
				return new GridLength(WidthRatio, GridUnitType.Star);
			}
		}

		/// <summary>
		/// Grid コントロールの Width 指定に使用する値。
		/// </summary>
		public GridLength GridSpaceWidth
		{
			get
			{
				// The remainder of the star weight, 1 minus WidthRatio; with the default ratio of
				// 1 this column has zero weight.
				return new GridLength(1 - WidthRatio, GridUnitType.Star);
			}
		}

		/// <summary>
		/// 高さの使用率。 0 ～ 1 。
		/// </summary>
		[XmlAttribute]
		[KeyboardPropertyCategory("Layout")]
		public double HeightRatio
		{
			get
			{
				return m_heightRatio;
			}
			set
			{
				if (m_heightRatio != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("HeightRatio", m_heightRatio, value));
					m_heightRatio = value;
					OnPropertyChanged(new PropertyChangedEventArgs("HeightRatio"));

					// As with the width pair, the two computed height values are announced here
					// because they change whenever HeightRatio changes.
					OnPropertyChanged(new PropertyChangedEventArgs("GridHeight"));
					OnPropertyChanged(new PropertyChangedEventArgs("GridSpaceHeight"));
				}
			}
		}

		/// <summary>
		/// Grid コントロールの Height 指定に使用する値。
		/// </summary>
		public GridLength GridHeight
		{
			get
			{
				return new GridLength(HeightRatio, GridUnitType.Star);
			}
		}

		/// <summary>
		/// Grid コントロールの Height 指定に使用する値。
		/// </summary>
		public GridLength GridSpaceHeight
		{
			get
			{
				// The remaining height share, 1 minus HeightRatio; a HeightRatio of 0.75 gives
				// 0.25 star.
				return new GridLength(1 - HeightRatio, GridUnitType.Star);
			}
		}

		/// <summary>
		/// フォント名。
		/// </summary>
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
				// The same culture-aware, null-tolerant comparison as Name decides whether the
				// font changed.
				if (CultureInfo.CurrentCulture.CompareInfo.Compare(m_fontName, value) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("FontName", m_fontName, value));
					m_fontName = value;
					OnPropertyChanged(new PropertyChangedEventArgs("FontName"));
				}
			}
		}

		/// <summary>
		/// キーの余白。
		/// </summary>
		[XmlIgnore]
		[KeyboardPropertyCategory("Layout")]
		public Thickness? KeyMargin
		{
			get
			{
				return m_keyMargin;
			}
			set
			{
				// Nullable comparison, so a change between null and a value counts as a change.
				// KeyMarginValue is kept in step because it, not KeyMargin, is what both
				// serializers write.
				if (m_keyMargin != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("KeyMargin", m_keyMargin, value));
					m_keyMargin = value;

					if (m_keyMargin != null)
					{
						KeyMarginValue = KeyButton.ThicknessConverter.ConvertToString(m_keyMargin);
					}
					else
					{
						KeyMarginValue = null;
					}

					OnPropertyChanged(new PropertyChangedEventArgs("KeyMargin"));
				}
			}
		}

		/// <summary>
		/// Setting this text directly does not update KeyMargin; only the KeyMargin setter and the
		/// deserialization constructor convert between the two.
		/// </summary>
		[XmlAttribute]
		[Browsable(false)]
		public string KeyMarginValue { get; set; }

		/// <summary>
		/// キーのコンテンツ部分の余白の比率。
		/// </summary>
		[XmlIgnore]
		[KeyboardPropertyCategory("Display")]
		public Thickness? KeyPaddingRatio
		{
			get
			{
				return m_keyPaddingRatio;
			}
			set
			{
				if (m_keyPaddingRatio != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("KeyPaddingRatio", m_keyPaddingRatio, value));
					m_keyPaddingRatio = value;

					if (m_keyPaddingRatio != null)
					{
						// Mirrors the nullable thickness as text for serialization, matching the
						// KeyMargin handling; null clears the text.
						KeyPaddingRatioValue = KeyButton.ThicknessConverter.ConvertToString(m_keyPaddingRatio);
					}
					else
					{
						KeyPaddingRatioValue = null;
					}

					OnPropertyChanged(new PropertyChangedEventArgs("KeyPaddingRatio"));
				}
			}
		}

		/// <summary>
		/// Like KeyMarginValue, assigning this directly leaves KeyPaddingRatio unchanged.
		/// </summary>
		[XmlAttribute]
		[Browsable(false)]
		public string KeyPaddingRatioValue { get; set; }

		#endregion

		#region イベントハンドラ

		private void KeyLayout_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only subscribed to the return layout, so a rename of that layout updates the stored
			// name that serialization writes.
			if (string.Compare(e.PropertyName, "Name", StringComparison.InvariantCulture) == 0)
			{
				AutoReturnKeyLayoutName = m_autoReturnKeyLayout.Name;
			}
		}

		#endregion

		#region INotifyPropertyChange メンバ

		/// <summary>
		/// PropertyChange プロパティ通知イベント。
		/// </summary>
		public event EventHandler<PropertyChangeEventArgs> PropertyChange;

		/// <summary>
		/// PropertyChange プロパティ通知イベント。
		/// </summary>
		/// <param name="arg">イベントデータ。</param>
		protected void OnPropertyChange(PropertyChangeEventArgs arg)
		{
			// Copying the delegate to a local first avoids a null call if the last handler is
			// removed between the check and the invocation.
			EventHandler<PropertyChangeEventArgs> handler = PropertyChange;

			if (handler != null)
			{
				handler(this, arg);
			}
		}

		#endregion

		#region INotifyPropertyChanged メンバ

		/// <summary>
		/// PropertyChanged プロパティ変更通知イベント。
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// PropertyChanged プロパティ変更通知イベント。
		/// </summary>
		/// <param name="e">イベントデータ。</param>
		protected void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// The same local copy pattern as OnPropertyChange, for the same reason.
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion

		#region ICloneable メンバ

		/// <summary>
		/// クローン作成。このクラスのメンバーの違い、新しいインスタンスの生成、 複製のために使用する処理の違いをカバーするために、 <see cref="CreateCloneInstance"/>,
		/// <see cref="CloneMember(KeyLayout)"/> を使用します。
		/// </summary>
		/// <returns>複製。</returns>
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// クローン作成。このクラスのメンバーの違い、新しいインスタンスの生成、 複製のために使用する処理の違いをカバーするために、 <see cref="CreateCloneInstance"/>,
		/// <see cref="CloneMember(KeyLayout)"/> を使用します。
		/// </summary>
		/// <returns>複製。</returns>
		public KeyLayout Clone()
		{
			// The instance comes from the virtual factory first so that a subclass's CloneMember
			// override receives its own type to fill.
			KeyLayout clone = CreateCloneInstance();
			CloneMember(clone);

			return clone;
		}

		/// <summary>
		/// クローンのインスタンスを生成する。
		/// </summary>
		/// <returns>クローンのインスタンス。</returns>
		protected virtual KeyLayout CreateCloneInstance()
		{
			return new KeyLayout();
		}

		/// <summary>
		/// クローンの生成。
		/// </summary>
		/// <param name="clone">クローン。</param>
		protected virtual void CloneMember(KeyLayout clone)
		{
			// Members are copied through the clone's setters. Events fire on the clone, but it has
			// no subscribers yet.
			clone.Name = Name;
			clone.KeyLayoutType = KeyLayoutType;

			clone.ScanDirection = ScanDirection;

			clone.Columns = Columns;
			clone.Rows = Rows;

			// The return layout is shared rather than copied, and going through the setter
			// subscribes the clone to that layout's name changes as well.
			clone.AutoReturnKeyLayout = AutoReturnKeyLayout;

			clone.ResetModifierKeyOnLeave = ResetModifierKeyOnLeave;
			clone.MovieKeyPlayMode = MovieKeyPlayMode;
			clone.ColumnSpaceRatio = ColumnSpaceRatio;
			clone.RowSpaceRatio = RowSpaceRatio;
			// Copied through the parsed Color, so the clone's BackgroundColorText is rewritten in
			// the #AARRGGBB form produced by Color.ToString.
			clone.BackgroundColor = BackgroundColor;
			clone.WidthRatio = WidthRatio;
			clone.HeightRatio = HeightRatio;
			clone.FontName = FontName;
			// Going through the setters also fills the clone's KeyMarginValue and
			// KeyPaddingRatioValue strings.
			clone.KeyMargin = KeyMargin;
			clone.KeyPaddingRatio = KeyPaddingRatio;
			clone.ClipKeyExistingArea = ClipKeyExistingArea;

			// Each key is copied with its own Clone; a key type that does not override Clone
			// adds null to the list.
			foreach (KeyButton key in Keys)
			{
				clone.Keys.Add(key.Clone());
			}
		}

		#endregion

		#region ISerializable メンバ

		/// <summary>
		/// オーバーライドして、派生クラスで追加したメンバーに値を設定して下さい。
		/// </summary>
		/// <param name="info">シリアル化に必要なデータを保持する SerializationInfo。</param>
		/// <param name="context">転送先の StreamingContext。</param>
		/// <exception cref="T:System.Security.SecurityException">呼び出し元に必要なアクセス許可がありません。</exception>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The key names written here must match the ones read in the deserialization
			// constructor; a mismatch makes the read fail for that entry.
			info.AddValue("Name", m_name);
			info.AddValue("KeyLayoutType", m_keyLayoutType);
			info.AddValue("ScanDirection", m_scanDirection);
			info.AddValue("Columns", m_columns);
			info.AddValue("Rows", m_rows);
			info.AddValue("Keys", Keys);
			info.AddValue("ResetModifierKeyOnLeave", m_resetModifierKeyOnLeave);
			// Only the name is saved, not the referenced layout, mirroring the XML form where
			// AutoReturnKeyLayout is ignored.
			info.AddValue("AutoReturnKeyLayoutName", AutoReturnKeyLayoutName);
			info.AddValue("MovieKeyPlayMode", m_movieKeyPlayMode);
			info.AddValue("ColumnSpaceRatio", m_columnSpaceRatio);
			info.AddValue("RowSpaceRatio", m_rowSpaceRatio);
			info.AddValue("BackgroundColorText", BackgroundColorText);
			info.AddValue("WidthRatio", m_widthRatio);
			info.AddValue("HeightRatio", m_heightRatio);
			info.AddValue("FontName", m_fontName);
			// These strings are null when no margin or padding is set, which the constructor
			// checks before converting.
			info.AddValue("KeyMarginValue", KeyMarginValue);
			info.AddValue("KeyPaddingRatioValue", KeyPaddingRatioValue);
			info.AddValue("ClipKeyExistingArea", m_clipKeyExistingArea);
		}

		#endregion

		#region 静的プロパティ

		/// <summary>
		/// Created on the first read with a fixed bracketed name and otherwise default settings,
		/// then returned unchanged on every later read.
		/// </summary>
		public static KeyLayout CurrentImeInputModeKeyLayout
		{
			get
			{
				if (s_currentImeInputModeKeyLayout == null)
				{
					s_currentImeInputModeKeyLayout = new KeyLayout();
					s_currentImeInputModeKeyLayout.Name = "[CurrentImeInputModeKeyLayout]";
				}

				return s_currentImeInputModeKeyLayout;
			}
		}

		#endregion
	}
}
