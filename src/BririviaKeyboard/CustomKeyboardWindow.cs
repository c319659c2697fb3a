/*
 * Holds helpers for the custom keyboard window. A multi-value converter shows the gaze-focus fill
 * from a user setting, a template selector maps each toggle-key type to a resource template, and a
 * converter tests whether game controller flags are set. All converters work one way only.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Media;
using Bririvia.Keyboard.Common.EyeGaze;
using Bririvia.Keyboard.Common;
using Bririvia.Data.Keyboard;
using Bririvia.Data;
using Bririvia.Game;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// CustomKeyboardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomKeyboardWindow : KeyboardWindowBase, INotifyPropertyChanged, IEyeGazePointListener
    {
        #region Methods
        private delegate void ShortcutKeyCallback(int vk);
        #endregion Methods
    }

    internal class EyeGazeFocusFillElementVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        /// <summary>
        /// The bound values are never read, so the result comes only from the FillGazeFocus
        /// setting. A change to any bound value makes WPF call this again and re-read the setting,
        /// giving Visible when it is on and Collapsed when it is off.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility ret = Visibility.Collapsed;

            if (Bririvia.Keyboard.Properties.Settings.Default.FillGazeFocus)
            {
                ret = Visibility.Visible;
            }

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { };
        }

        #endregion
    }

    /// <summary>
    /// ComboBox で EyeConFunctionToggleKeyTypes を選択するための template selector
    /// </summary>
    public class EyeConFunctionTemplateSelector : DataTemplateSelector
    {
        #region Constructor

        public EyeConFunctionTemplateSelector()
        {
            this.Resources = new ResourceDictionary();
        }

        #endregion Constructor

        #region Properties

        public ResourceDictionary Resources { get; set; }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Any item that is not an EyeConFunctionToggleKeyTypes, or an enum value with no case
        /// below, returns null. A missing resource key also gives null, because the dictionary
        /// indexer returns null and the cast passes it through. An entry that is not a DataTemplate
        /// makes the cast throw.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate ret = null;

            if (item is EyeConFunctionToggleKeyTypes)
            {
                EyeConFunctionToggleKeyTypes type = (EyeConFunctionToggleKeyTypes)item;
                switch (type)
                {
                    case EyeConFunctionToggleKeyTypes.LeftClick:
                        ret = (DataTemplate) this.Resources["LeftClick"];
                        break;

                    case EyeConFunctionToggleKeyTypes.RightClick:
                        ret = (DataTemplate)this.Resources["RightClick"];
                        break;
                    case EyeConFunctionToggleKeyTypes.DoubleClick:
                        ret = (DataTemplate)this.Resources["DoubleClick"];
                        break;
                    case EyeConFunctionToggleKeyTypes.Drag:
                        ret = (DataTemplate)this.Resources["Drag"];
                        break;
                    case EyeConFunctionToggleKeyTypes.Scroll:
                        ret = (DataTemplate)this.Resources["Scroll"];
                        break;
                    case EyeConFunctionToggleKeyTypes.EyeInputSwitch:
                        ret = (DataTemplate)this.Resources["EyeInputSwitch"];
                        break;
                    case EyeConFunctionToggleKeyTypes.MagnifyingGlass:
                        ret = (DataTemplate)this.Resources["MagnifyingGlass"];
                        break;
                    default:
                        break;
                }
            }

            return ret;
        }


        #endregion

    }
}

namespace Bririvia.Keyboard.Game
{
    /// <summary>
    /// ゲーム入力ボタンのコンテンツ表示コンバータクラス
    /// </summary>
    [ValueConversion(typeof(GameControllerElements), typeof(bool))]
    internal class IsGameElementOperatingConverter : IValueConverter
    {
        #region IValueConverter メンバ

        /// <summary>
        /// This is a flag subset test: the result is true only when every bit in parameter is also
        /// set in value. For example, with value A|B, parameter A gives (A|B)&amp;A = A, which is
        /// true. Parameter A|C gives A, which differs from A|C, so it is false. A zero parameter
        /// always matches. The parameter must be a typed enum value, because a string
        /// ConverterParameter fails the type check and yields false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value is GameControllerElements) && (parameter is GameControllerElements))
            {
                GameControllerElements targetElements = (GameControllerElements)value;
                GameControllerElements conditionElements = (GameControllerElements)parameter;

                if ((targetElements & conditionElements) == conditionElements)
                {
                    return true;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
