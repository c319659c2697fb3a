/*
 * Picks a DataTemplate for a key item by testing its runtime type in order, so the first matching
 * test wins. Image-text keys get their own variant of the toggle and plain key templates, and
 * items matching no test fall back to the default selection.
 */
using Bririvia.Data.Keyboard;

using System.Windows;
using System.Windows.Controls;

namespace Bririvia.KeyboardEditor
{
	public class KeyItemTemplateSelector:
	System.Windows.Controls.DataTemplateSelector
	{
		public KeyItemTemplateSelector()
		{
			// Templates are looked up by fixed key names in this dictionary, which must be filled
			// with them.
			Resources	= new ResourceDictionary();
		}

		public ResourceDictionary Resources { get; set; }

		public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if(item is SettingKey)
			{
				return (DataTemplate)Resources["SettingKeyTemplate"];
			}else
			if(item is EyeConFunctionToggleKey)
			{
				return (DataTemplate)Resources["EyeConFunctionToggleKeyTemplate"];
			}else
			if(item is Bririvia.Data.Keyboard.ToggleButton)
			{
				if(item is IImageTextKey)
				{
					return (DataTemplate)Resources["ImageTextToggleKeyTemplate"];
				}
				return (DataTemplate)Resources["ToggleKeyTemplate"];
			}else
			if(item is KeyButton)
			{
				if(item is IImageTextKey)
				{
					return (DataTemplate)Resources["ImageTextKeyTemplate"];
				}
				return (DataTemplate)Resources["KeyButtonTemplate"];
			}

			return base.SelectTemplate(item, container);
		}
	}
}
