/*
 * Picks a WPF data template for a keyboard key item by looking it up in the Resources dictionary
 * under a type name. IImageTextKey items other than SettingKey share one entry keyed by the
 * interface's name. Any other non-null item uses its runtime type name, and when no template is
 * found the base selector decides.
 */
using System.Windows;
using System.Windows.Controls;
using Bririvia.Data.Keyboard;
namespace Bririvia.Keyboard
{
    public class CustomKeyContentTemplateSelector : DataTemplateSelector
    {
        #region Constructor

        public CustomKeyContentTemplateSelector()
        {
            this.Resources = new ResourceDictionary();
        }

        #endregion Constructor

        #region Properties

        public ResourceDictionary Resources { get; set; }

        #endregion Properties
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A SettingKey skips this branch and is looked up under its concrete type name below.
            // An image-text key with no shared entry goes straight to the base selector without
            // trying its own type name.
            if ((item is IImageTextKey)&&(!(item is SettingKey)))
            {
                DataTemplate ret = this.Resources[typeof(IImageTextKey).Name] as DataTemplate;
                if (ret != null)
                {
                    return ret;
                }
            }
            else if (item != null)
            {
                DataTemplate ret = this.Resources[item.GetType().Name] as DataTemplate;
                if (ret != null)
                {
                    return ret;
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
