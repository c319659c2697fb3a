using System.Windows;
using System.Windows.Media;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// 設定ウィンドウ
    /// </summary>
    public partial class SettingWindow : Window
    {
        // Shell: filled by issue 6.
        public SettingWindow(CustomKeyboardWindow owner)
        {
        }

        // Shell: filled by issue 6.
        public static Color GetGazeTimeCountDownColor(int index)
        {
            return default(Color);
        }

        // Shell: filled by issue 6.
        public static Color GetCountDownStrokeColor(int index)
        {
            return default(Color);
        }

        // Shell: filled by issue 6.
        public void NotifyRingClickSESettingChanged()
        {
        }
    }
}
