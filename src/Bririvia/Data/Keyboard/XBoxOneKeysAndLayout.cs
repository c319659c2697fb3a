/*
 * Defines the Xbox One forms of the game key types and the game key layout, each adding its own
 * data to a base class and tying it to the XBoxOneElements enum. The element key holds one array
 * of element values, and the toggle key holds two. The combo and combo repeat keys each hold an
 * InputData string, and the layout holds five combo strings. Every key follows one pattern: a
 * default constructor, a deserialization constructor that reads the names its GetObjectData
 * writes, and a protected copy constructor used by Clone. Setters skip unchanged values and
 * otherwise raise an old/new notice before storing and a name-only notice after.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Bririvia.Common;

namespace Bririvia.Data.Keyboard
{
	/// <summary>
	/// Xbox One エレメントキー
	/// </summary>
	[Serializable()]
	public class XBoxOneElementKey : GameElementKey
	{
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XBoxOneElementKey()
			: base()
		{
		}
		
		/// <summary>
		/// 逆シリアル化時のコンストラクタ
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>
		public XBoxOneElementKey(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The name must match the one GetObjectData writes. The stored object is cast back to
			// the typed array.
			this.m_operateElementValues = (GameControllerElementValue<XBoxOneElements>[])info.GetValue("OperateElementValues", typeof(GameControllerElementValue<XBoxOneElements>[]));
		}
		
		/// <summary>
		/// 複製コンストラクタ
		/// </summary>
		/// <param name="source">Source.</param>
		protected XBoxOneElementKey(XBoxOneElementKey source)
			: base(source)
		{
			// Assigning the array copies only the reference, so the clone and the source share one
			// array. Editing an element through either key changes both.
			this.OperateElementValues = source.OperateElementValues;
		}
		#endregion

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns>複製したインスタンス</returns>
		public override KeyButton Clone()
		{
			// The copy is returned as a KeyButton so the caller needs no knowledge of the concrete
			// type.
			return new XBoxOneElementKey(this);
		}

		#region プロパティ
		/// <summary>
		/// プロパティ  接続のあるノードリストの変更
		/// </summary>
		/// <description>リストに変更が加えられた時のイベントハンドル必要</description>
		[System.ComponentModel.Category("Action")]
		public GameControllerElementValue<XBoxOneElements>[] OperateElementValues
		{
			get
			{
				return this.m_operateElementValues;
			}
			set
			{
				// This compares array references. A new array with the same contents still raises
				// notifications, while editing an element in place raises none.
				if (this.m_operateElementValues != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("OperateElementValues", this.m_operateElementValues, value));
					this.m_operateElementValues = value;
					OnPropertyChanged(new PropertyChangedEventArgs("OperateElementValues"));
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
			// The array is written under the name the deserialization constructor reads, and the
			// base data follows.
			info.AddValue("OperateElementValues", this.m_operateElementValues);
			base.GetObjectData(info, context);
		}

		#region メンバー変数
		/// <summary>
		/// The m_operate elements.
		/// </summary>
		private GameControllerElementValue<XBoxOneElements>[] m_operateElementValues = null;
		#endregion
	}

	/// <summary>
	/// Xbox One エレメントトグルキー
	/// </summary>
	[Serializable()]
	public class XBoxOneElementToggleKey : GameElementToggleKey
	{
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XBoxOneElementToggleKey()
			: base()
		{
		}

		/// <summary>
		/// 逆シリアル化時のコンストラクタ
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>
		public XBoxOneElementToggleKey(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Both arrays are read back under the names GetObjectData uses, and each is cast to
			// the typed array.
			this.m_operateElementValues = (GameControllerElementValue<XBoxOneElements>[])info.GetValue("OperateElementValues", typeof(GameControllerElementValue<XBoxOneElements>[]));
			// The second array is read back the same way, under its own name.
			this.m_additionalOperateElementValues = (GameControllerElementValue<XBoxOneElements>[])info.GetValue("AdditionalOperateElementValues", typeof(GameControllerElementValue<XBoxOneElements>[]));
		}

		/// <summary>
		/// 複製コンストラクタ
		/// </summary>
		/// <param name="source">Source.</param>
		protected XBoxOneElementToggleKey(XBoxOneElementToggleKey source)
			: base(source)
		{
			// Both arrays are shared by reference with the source, so the clone and the original
			// see the same elements.
			this.OperateElementValues = source.OperateElementValues;
			this.AdditionalOperateElementValues = source.AdditionalOperateElementValues;
		}
		#endregion

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns>複製したインスタンス</returns>
		public override KeyButton Clone()
		{
			// Clone returns a toggle-key copy built by the copy constructor.
			return new XBoxOneElementToggleKey(this);
		}

		#region プロパティ
		/// <summary>
		/// プロパティ  接続のあるノードリストの変更
		/// </summary>
		/// <description>リストに変更が加えられた時のイベントハンドル必要</description>
		[System.ComponentModel.Category("Action")]
		public GameControllerElementValue<XBoxOneElements>[] OperateElementValues
		{
			get
			{
				return this.m_operateElementValues;
			}
			set
			{
				// Replacing the array with a different reference raises notifications; changing
				// elements in place raises none.
				if (this.m_operateElementValues != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("OperateElementValues", this.m_operateElementValues, value));
					this.m_operateElementValues = value;
					OnPropertyChanged(new PropertyChangedEventArgs("OperateElementValues"));
				}
			}
		}
		/// <summary>
		/// プロパティ  接続のあるノードリストの変更
		/// </summary>
		/// <description>リストに変更が加えられた時のイベントハンドル必要</description>
		[System.ComponentModel.Category("Action")]
		public GameControllerElementValue<XBoxOneElements>[] AdditionalOperateElementValues
		{
			get
			{
				return this.m_additionalOperateElementValues;
			}
			set
			{
				// This uses the same reference rule as OperateElementValues, applied to the second
				// array.
				if (this.m_additionalOperateElementValues != value)
				{
					OnPropertyChange(new PropertyChangeEventArgs("AdditionalOperateElementValues", this.m_additionalOperateElementValues, value));
					this.m_additionalOperateElementValues = value;
					OnPropertyChanged(new PropertyChangedEventArgs("AdditionalOperateElementValues"));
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
			// Both arrays are written before the base data, under the names the deserialization
			// constructor reads.
			info.AddValue("OperateElementValues", this.m_operateElementValues);
			info.AddValue("AdditionalOperateElementValues", this.m_additionalOperateElementValues);
			base.GetObjectData(info, context);
		}

		#region メンバー変数
		/// <summary>
		/// The m_operate elements.
		/// </summary>
		private GameControllerElementValue<XBoxOneElements>[] m_operateElementValues = null;

		/// <summary>
		/// This holds the toggle key's second set of element values. It stays null until it is set
		/// or deserialized.
		/// </summary>
		private GameControllerElementValue<XBoxOneElements>[] m_additionalOperateElementValues = null;
		#endregion
	}

	/// <summary>
	/// Xbox One コンボキー
	/// </summary>
	[Serializable()]
	public class XBoxOneComboKey : GameComboKey
	{
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XBoxOneComboKey()
			: base()
		{
		}

		/// <summary>
		/// 逆シリアル化時のコンストラクタ
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>
		public XBoxOneComboKey(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The name must match the one written in GetObjectData.
			this.m_inputData = info.GetString("InputData");
		}

		/// <summary>
		/// 複製コンストラクタ
		/// </summary>
		/// <param name="source">Source.</param>
		protected XBoxOneComboKey(XBoxOneComboKey source)
			: base(source)
		{
			// The string is copied through the setter, so the new key raises its InputData
			// notifications.
			this.InputData = source.InputData;
		}
		#endregion

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns>複製したインスタンス</returns>
		public override KeyButton Clone()
		{
			// Clone returns a combo-key copy typed as KeyButton.
			return new XBoxOneComboKey(this);
		}

		#region プロパティ
		/// <summary>
		/// プロパティ  InputDataの変更
		/// </summary>
		[XmlAttribute()]
		[System.ComponentModel.Category("Action")]
		[GameComboStringProperty(ControllerElementType = typeof(XBoxOneElements))]
		public override string InputData
		{
			get
			{
				return this.m_inputData;
			}
			set
			{
				// This is a culture-sensitive comparison, and null over null counts as unchanged.
				if (string.Compare(this.m_inputData, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("InputData", this.m_inputData, value));
					this.m_inputData = value;
					OnPropertyChanged(new PropertyChangedEventArgs("InputData"));
				}
			}
		}
		#endregion

		/// <summary>
		/// The enum returned here matches the ControllerElementType named on InputData.
		/// </summary>
		public override Type GetGameControllerElementEnumType()
		{
			return typeof(XBoxOneElements);
		}

		/// <summary>
		/// オブジェクトのシリアル化を実行するのに必要なデータを追加します。
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// InputData is written before the base data, under the name the deserialization
			// constructor reads.
			info.AddValue("InputData", this.m_inputData);
			base.GetObjectData(info, context);
		}

		#region メンバー変数
		/// <summary>
		/// The m_input data.
		/// </summary>
		private string m_inputData = null;
		#endregion
	}

	/// <summary>
	/// Xbox One コンボリピートキー
	/// </summary>
	[Serializable()]
	public class XBoxOneComboRepeatKey : GameComboRepeatKey
	{
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XBoxOneComboRepeatKey()
			: base()
		{
		}

		/// <summary>
		/// 逆シリアル化時のコンストラクタ
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>
		public XBoxOneComboRepeatKey(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The name must match the one the repeat key's GetObjectData writes.
			this.m_inputData = info.GetString("InputData");
		}

		/// <summary>
		/// 複製コンストラクタ
		/// </summary>
		/// <param name="source">Source.</param>
		protected XBoxOneComboRepeatKey(XBoxOneComboRepeatKey source)
			: base(source)
		{
			// The copy goes through the setter, so the new instance raises its InputData
			// notifications.
			this.InputData = source.InputData;
		}
		#endregion

		/// <summary>
		/// 複製
		/// </summary>
		/// <returns>複製したインスタンス</returns>
		public override KeyButton Clone()
		{
			// Clone returns a combo-repeat-key copy typed as KeyButton.
			return new XBoxOneComboRepeatKey(this);
		}

		#region プロパティ
		/// <summary>
		/// プロパティ  InputDataの変更
		/// </summary>
		[XmlAttribute()]
		[System.ComponentModel.Category("Action")]
		[GameComboStringProperty(ControllerElementType = typeof(XBoxOneElements))]
		public override string InputData
		{
			get
			{
				return this.m_inputData;
			}
			set
			{
				// Only a culture-sensitive difference raises the old/new notice and the name
				// notice.
				if (string.Compare(this.m_inputData, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("InputData", this.m_inputData, value));
					this.m_inputData = value;
					OnPropertyChanged(new PropertyChangedEventArgs("InputData"));
				}
			}
		}
		#endregion

		/// <summary>
		/// This returns the same enum type named on the InputData property.
		/// </summary>
		public override Type GetGameControllerElementEnumType()
		{
			return typeof(XBoxOneElements);
		}

		/// <summary>
		/// オブジェクトのシリアル化を実行するのに必要なデータを追加します。
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// InputData is written before the base data, under the name the deserialization
			// constructor reads.
			info.AddValue("InputData", this.m_inputData);
			base.GetObjectData(info, context);
		}

		#region メンバー変数
		/// <summary>
		/// The m_input data.
		/// </summary>
		private string m_inputData = null;
		#endregion
	}

	/// <summary>
	/// Xbox One キーレイアウト
	/// </summary>
	public class XBoxOneKeyLayout : GameKeyLayout
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XBoxOneKeyLayout()
			: base()
		{
		}

		#region ハンドラ
		#region ハンドラ
		/// <summary>
		/// プロパティ  Combo1の変更
		/// </summary>
		[XmlAttribute()]
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBoxOneElements))]
		public override string Combo1
		{
			get
			{
				return m_combo1;
			}
			set
			{
				// Setting the same string, or null over null, raises nothing. Otherwise the
				// old/new notice comes before the store.
				if (string.Compare(m_combo1, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("Combo1", m_combo1, value));
					m_combo1 = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Combo1"));
				}
			}
		}
		/// <summary>
		/// プロパティ  Combo2の変更
		/// </summary>
		[XmlAttribute()]
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBoxOneElements))]
		public override string Combo2
		{
			get
			{
				return m_combo2;
			}
			set
			{
				// Same rule as Combo1: only a real change is stored and announced.
				if (string.Compare(m_combo2, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("Combo2", m_combo2, value));
					m_combo2 = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Combo2"));
				}
			}
		}
		/// <summary>
		/// プロパティ  Combo3の変更
		/// </summary>
		[XmlAttribute()]
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBoxOneElements))]
		public override string Combo3
		{
			get
			{
				return m_combo3;
			}
			set
			{
				// Only a real change to the third combo string raises notifications.
				if (string.Compare(m_combo3, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("Combo3", m_combo3, value));
					m_combo3 = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Combo3"));
				}
			}
		}
		/// <summary>
		/// プロパティ  Combo4の変更
		/// </summary>
		[XmlAttribute()]
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBoxOneElements))]
		public override string Combo4
		{
			get
			{
				return m_combo4;
			}
			set
			{
				// Only a real change to the fourth combo string raises notifications.
				if (string.Compare(m_combo4, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("Combo4", m_combo4, value));
					m_combo4 = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Combo4"));
				}
			}
		}
		/// <summary>
		/// プロパティ  Combo5の変更
		/// </summary>
		[XmlAttribute()]
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBoxOneElements))]
		public override string Combo5
		{
			get
			{
				return m_combo5;
			}
			set
			{
				// Only a real change to the fifth combo string raises notifications.
				if (string.Compare(m_combo5, value, StringComparison.CurrentCulture) != 0)
				{
					OnPropertyChange(new PropertyChangeEventArgs("Combo5", m_combo5, value));
					m_combo5 = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Combo5"));
				}
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// １つ下位のクラスの独自定義の基のインスタンスを生成
		/// </summary>
		/// <returns></returns>
		protected override KeyLayout CreateCloneInstance()
		{
			// This returns an empty layout of this exact type and copies no combo strings itself.
			return new XBoxOneKeyLayout();
		}

		/// <summary>
		/// The enum type returned here matches the ControllerElementType named on each Combo
		/// property.
		/// </summary>
		public override Type GetGameControllerElementEnumType()
		{
			return typeof(XBoxOneElements);
		}

		#region メンバー変数

		/// <summary>
		/// The m_combo1.
		/// </summary>
		private string m_combo1;
		/// <summary>
		/// The m_combo2.
		/// </summary>
		private string m_combo2;
		/// <summary>
		/// The m_combo3.
		/// </summary>
		private string m_combo3;
		/// <summary>
		/// The m_combo4.
		/// </summary>
		private string m_combo4;
		/// <summary>
		/// The m_combo5.
		/// </summary>
		private string m_combo5;

		#endregion
	}
}
