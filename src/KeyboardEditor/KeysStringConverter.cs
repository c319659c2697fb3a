/*
 * Converts between a key array and text such as "Ctrl+Shift+S, A". Modifiers end in "+" and other
 * keys are separated by ", ", and parsing splits on both characters.
 */
using Bririvia.Data.Keyboard;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Input;

namespace Bririvia.KeyboardEditor
{
	[ValueConversion(typeof(Key[]), typeof(string))]
	public class KeysStringConverter: IValueConverter
	{
		public KeysStringConverter()
		{
		}

		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string str				= string.Empty;

			// Any value that isn't a non-empty Key[] gives an empty string.
			if(value != null && value is Key[])
			{
				Key[] keys	= (Key[])value;

				if(keys.Length > 0)
				{
					StringBuilder builder	= new StringBuilder();
					foreach(Key key in keys)
					{
						// Left and right modifiers print the same, so the side is lost, e.g.
						// RightCtrl, C gives "Ctrl+C".
						if(key == Key.LeftCtrl || key == Key.RightCtrl)
						{
							builder.Append("Ctrl+");
						}else
						if(key == Key.LeftShift || key == Key.RightShift)
						{
							builder.Append("Shift+");
						}else
						if(key == Key.LeftAlt || key == Key.RightAlt)
						{
							builder.Append("Alt+");
						}else
						{
							builder.Append(key.ToString() + ", ");
						}
					}
					// 修飾キーで終わるときは "+"、それ以外は ", " を取り除く
					int separatorLength	= (builder[builder.Length - 1] == '+') ? 1 : 2;
					builder.Remove(builder.Length - separatorLength, separatorLength);

					str					= builder.ToString();
				}
			}

			return str;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			List<Key> keys		= new List<Key>();

			if(value is string)
			{
				// "Ctrl+C, A" splits into "Ctrl", "C", " A", which after trimming give LeftCtrl,
				// C, A; the empty parts left by ", " are skipped.
				string[] keyNames	= Regex.Split((string)value, @"[\+,]");

				foreach(var k in keyNames)
				{
					string key	= k.Trim();
					if(!string.IsNullOrWhiteSpace(key))
					{
						// Modifier names are matched case-insensitively and always map to the left
						// key.
						if(string.Compare(key, "Shift", true) == 0)
						{
							keys.Add(Key.LeftShift);
						}else
						if(string.Compare(key, "Ctrl", true) == 0)
						{
							keys.Add(Key.LeftCtrl);
						}else
						if(string.Compare(key, "Alt", true) == 0)
						{
							keys.Add(Key.LeftAlt);
						}else{
							// Other names go through Enum.Parse, which is case-sensitive and
							// throws for a name that isn't a Key member.
							keys.Add((Key)Enum.Parse(typeof(Key), key));
						}
					}
				}
			}

			// Text with no key names returns null rather than an empty array.
			if(keys.Count > 0)
			{
				return keys.ToArray();
			}

			return null;
		}
	}
}
