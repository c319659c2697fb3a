/*
 * An Xbox 360 game key layout that holds five combo strings and reports XBox360Elements as its
 * controller element enum. Each Combo property overrides the base property and adds an XML
 * attribute, an Action category and the element type for its combo string. A setter that gets an
 * unchanged value does nothing. Otherwise it raises OnPropertyChange with the old and new strings,
 * stores the value, then raises OnPropertyChanged. CreateCloneInstance supplies a new empty
 * instance of this exact type for the base class's cloning.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Bririvia.Common;

namespace Bririvia.Data.Keyboard
{
	/// <summary>
	/// Xbox 360 キーレイアウト
	/// </summary>
	public class XBox360KeyLayout : GameKeyLayout
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XBox360KeyLayout()
			: base()
		{
		}

		#region ハンドラ
		#region ハンドラ
		/// <summary>
		/// プロパティ  Combo1の変更
		/// </summary>
		[XmlAttribute()]
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBox360Elements))]
		public override string Combo1
		{
			get
			{
				return m_combo1;
			}
			set
			{
				// This is a culture-sensitive comparison. Setting the same string, or null over
				// null, raises no notification.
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
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBox360Elements))]
		public override string Combo2
		{
			get
			{
				return m_combo2;
			}
			set
			{
				// Same rule as Combo1: the old/new notice comes before the store, and the name
				// notice after it.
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
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBox360Elements))]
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
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBox360Elements))]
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
		[System.ComponentModel.Category("Action"), GameComboStringProperty(ControllerElementType = typeof(XBox360Elements))]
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

		#region 固有関数
		/// <summary>
		/// １つ下位のクラスの独自定義の基のインスタンスを生成
		/// </summary>
		/// <returns></returns>
		protected override KeyLayout CreateCloneInstance()
		{
			// The returned layout is empty; this method copies none of the combo strings itself.
			return new XBox360KeyLayout();
		}
		#endregion

		/// <summary>
		/// The enum type returned here matches the ControllerElementType named on each Combo
		/// property.
		/// </summary>
		public override Type GetGameControllerElementEnumType()
		{
			return typeof(XBox360Elements);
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
