using System.Windows;
using System.Windows.Input;

namespace Bririvia.Keyboard
{
    public partial class CustomKeyboardWindow
    {
        // Shell: filled by issue 6.
        private void MovieKeyButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
        }

        // Shell: filled by issue 6.
        private void MovieKeyButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
        }

        // Shell: filled by issue 6.
        private void MovieKeyButton_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        // Shell: filled by issue 6.
        private void MovieKeyButton_MouseLeave(object sender, MouseEventArgs e)
        {
        }
    }
}
