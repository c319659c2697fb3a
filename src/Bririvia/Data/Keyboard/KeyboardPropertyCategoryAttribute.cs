/*
 * A category attribute for keyboard properties whose display name is looked up in the application
 * resources, with the framework lookup as fallback. Four shared instances are created once in the
 * static constructor.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Resources;

namespace Bririvia.Data.Keyboard
{
	/// <summary>プロパティのカテゴリを表す属性。</summary>
	public class KeyboardPropertyCategoryAttribute : CategoryAttribute
	{
		/// <summary>表示</summary>
		public static KeyboardPropertyCategoryAttribute Display { get; set; }

		/// <summary>発声</summary>
		public static KeyboardPropertyCategoryAttribute Speech { get; set; }

		/// <summary>その他</summary>
		public static KeyboardPropertyCategoryAttribute Other { get; set; }

		/// <summary>メールで使用するデフォルトのキー配列</summary>
		public static KeyboardPropertyCategoryAttribute MailDefaultKeyLayouts { get; set; }

		/// <summary>静的リソースの初期化。</summary>
		static KeyboardPropertyCategoryAttribute()
		{ 
			// Each instance keeps the raw key, such as "Display"; the localized name is resolved
			// later through GetLocalizedString.
			Display = new KeyboardPropertyCategoryAttribute("Display");
			Speech = new KeyboardPropertyCategoryAttribute("Speech");
			Other = new KeyboardPropertyCategoryAttribute("Other");
			MailDefaultKeyLayouts = new KeyboardPropertyCategoryAttribute("MailDefaultKeyLayouts");
		}

		/// <summary>KeyboardPropertyCategoryAttribute クラスの新しいインスタンスを初期化する。</summary>
		public KeyboardPropertyCategoryAttribute(String category) : base(category)
		{
		}

		/// <summary>リソースから、指定した値のローカライズされたテキストを返す。</summary>
		/// <param name="value">テキストのリソースを一意に識別する値。</param>
		/// <returns>リソースから取得されたローカライズされたテキスト。リソースにアクセスできない場合は、<paramref name="value"/> が &lt;null&gt; に設定されています。</returns>
		protected override String GetLocalizedString(String value)
		{
			// The resource name is the prefix plus the key; for example, "Display" looks up
			// "KeyboardPropertyCategoryDisplay". A null result (no such resource) falls through to
			// the base lookup.
			String categoryName = Properties.Resources.ResourceManager.GetString("KeyboardPropertyCategory" + value);
			if (categoryName != null) return categoryName;

			return base.GetLocalizedString(value);
		}
	}
}
