/*
 * Runs the keyboard's settings dialog. Its controls bind to the shared application settings, and
 * Settings_PropertyChanged pushes each bound change straight to the gaze input client or the owner
 * keyboard window. The control handlers write layout choices to KeyboardLayoutSettingManager
 * instead. Opening the dialog shows the owner keyboard and turns its key operation off; move mode
 * turns it back on only until the owner raises WindowMoved. OnClosed undoes those owner changes in
 * reverse order and only then saves both the settings and the per-keyboard layouts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Bririvia.Data;
using Bririvia.Data.Keyboard;
using Bririvia.Keyboard.Common.EyeGaze;
using Bririvia.Keyboard.Properties;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// 設定ウィンドウ
    /// 変更はその場でキーボードと視線入力に反映し、閉じるときに保存します。
    /// </summary>
    public partial class SettingWindow : Window
    {
        /// <summary>
        /// カウントダウン表示の色。GazeTimeCountDownColorIndex で選びます。
        /// </summary>
        private static readonly Color[] s_countDownColors = { Colors.Red, Colors.Yellow, Colors.Lime, Colors.DeepSkyBlue };

        /// <summary>
        /// カウントダウン表示の縁取りの色。s_countDownColors と同じ順です。
        /// </summary>
        private static readonly Color[] s_countDownStrokeColors = { Colors.DarkRed, Colors.DarkGoldenrod, Colors.DarkGreen, Colors.DarkBlue };

        /// <summary>
        /// 設定するキーボードウィンドウ
        /// </summary>
        private CustomKeyboardWindow m_owner;

        /// <summary>
        /// キーボードの移動モード中かどうか
        /// </summary>
        private bool m_moving;

        /// <summary>
        /// Requires a non-null owner, because the constructor, every handler and OnClosed call into
        /// it.
        /// </summary>
        public SettingWindow(CustomKeyboardWindow owner)
        {
            m_owner = owner;
            InitializeComponent();

            // 選択肢はバインディングより先に設定する (先にバインドすると空の選択が設定に書き戻される)
            var keyboards = CustomKeyboardWindow.PresetKeyboards.Select(keyboard => new KeyValuePair<string, string>(keyboard.ResourceUri, keyboard.DisplayName)).ToList();
            // Custom keyboards follow the presets and are found only in the top folder. A missing
            // folder leaves just the presets. A file named Pad plus CustomKeyboard.FileExtension
            // gets that full file name as its value and Pad as its display text.
            var customKeyboardFolder = CustomKeyboard.GetFolderPath();
            if (Directory.Exists(customKeyboardFolder))
            {
                // カスタムキーボードはファイル名で選ぶ (SelectedGamePad と同じ形)
                keyboards.AddRange(Directory.GetFiles(customKeyboardFolder, "*" + CustomKeyboard.FileExtension, SearchOption.TopDirectoryOnly)
                    .Select(path => new KeyValuePair<string, string>(Path.GetFileName(path), Path.GetFileNameWithoutExtension(path))));
            }
            KeyboardComboBox.ItemsSource = keyboards;
            // A stored value that matches no item leaves the box with no selection.
            KeyboardComboBox.SelectedValue = Settings.Default.SelectedGamePad;
            // The brushes are listed in s_countDownColors order, so position i in the box shows
            // color i.
            CountDownColorComboBox.ItemsSource = s_countDownColors.Select(color => new SolidColorBrush(color)).ToList();
            ShowKeyboardLayoutSetting();

            DataContext = Settings.Default;
            // Settings.Default is static, so this subscription keeps the window reachable until
            // OnClosed removes it.
            Settings.Default.PropertyChanged += Settings_PropertyChanged;

            // 設定中はキーボードを (最小化中でも) 表示し、キーボードでは操作できないようにする
            m_owner.NormalizeOnSetting();
            m_owner.ShowKeyboardOnStartSetting();
            // Key operation stays off from here on until move mode or OnClosed turns it back on.
            m_owner.SetOperationEnebled(false);
        }

        /// <summary>
        /// The index must be 0-3; any other value throws IndexOutOfRangeException. Example: index 2
        /// gives Lime, and GetCountDownStrokeColor(2) gives the matching DarkGreen.
        /// </summary>
        public static Color GetGazeTimeCountDownColor(int index)
        {
            return s_countDownColors[index];
        }

        public static Color GetCountDownStrokeColor(int index)
        {
            return s_countDownStrokeColors[index];
        }

        /// <summary>
        /// クリック音の設定が他で変更されたときに、表示を設定に合わせます。
        /// </summary>
        public void NotifyRingClickSESettingChanged()
        {
            // Re-reads the bound setting into the check box's IsChecked, so the box shows the
            // current value.
            RingClickSECheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
        }

        /// <summary>
        /// 表示中のキーボードの配置設定を表示します。
        /// </summary>
        private void ShowKeyboardLayoutSetting()
        {
            // The controls are written directly rather than bound. The fit check boxes react only
            // to Click, which assigning IsChecked does not raise, so these assignments resize
            // nothing.
            AutoLayoutComboBox.SelectedIndex = KeyboardLayoutSettingManager.Instance.KeyboardAutoLayout;
            FitWidthCheckBox.IsChecked = KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaWidth;
            FitHeightCheckBox.IsChecked = KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaHeight;
        }

        /// <summary>
        /// バインドした設定が変わったら、視線入力とキーボードに反映します。
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var settings = Settings.Default;
            // Any other property name falls through without effect.
            switch (e.PropertyName)
            {
                case "KeyboardGazeTimeSliderValue":
                    EyeGazeClient.Instance.GazeControlClickTime = settings.KeyboardGazeTimeSliderValue;
                    break;
                case "KeyboardGazeRepeatTimeSliderValue":
                    EyeGazeClient.Instance.GazeControlRepeatClickTime = settings.KeyboardGazeRepeatTimeSliderValue;
                    break;
                case "KeyboardGazeStartTime":
                    EyeGazeClient.Instance.GazeControlClickStartTime = settings.KeyboardGazeStartTime;
                    break;
                case "GazeTimeCountDownColorIndex":
                    // Fill and outline are read with the same index, so they always stay a
                    // matching pair.
                    EyeGazeClient.Instance.CountDownColor = GetGazeTimeCountDownColor(settings.GazeTimeCountDownColorIndex);
                    EyeGazeClient.Instance.CountDownStrokeColor = GetCountDownStrokeColor(settings.GazeTimeCountDownColorIndex);
                    break;
                case "ClickByMouse":
                    EyeGazeClient.Instance.ClickByMouse = settings.ClickByMouse;
                    // 外部スイッチをクリックに使うかどうかで、スイッチの確認が要るかが変わる
                    m_owner.UpdateOuterSwitchCheckTimerState();
                    break;
                case "RingClickSE":
                    EyeGazeClient.Instance.RingClickSE = settings.RingClickSE;
                    break;
                case "ClickSEVolume":
                    EyeGazeClient.Instance.ClickSEVolume = settings.ClickSEVolume;
                    break;
                // Opacity has no gaze client counterpart; the owner reapplies all of its current
                // settings instead.
                case "KeyboardOpacity":
                    m_owner.UpdateToCurrentSetting();
                    break;
            }
        }

        private void KeyboardComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedGamePad = (string)KeyboardComboBox.SelectedValue;
            // The handler does nothing when the value equals the stored setting. Because of that,
            // resetting SelectedValue from the setting below re-enters this handler without
            // calling ChangeKeyboard again.
            if (selectedGamePad != null && selectedGamePad != Settings.Default.SelectedGamePad)
            {
                m_owner.ChangeKeyboard(selectedGamePad);
                // ファイルが見つからないキーボードは最初のプリセットに戻っている
                KeyboardComboBox.SelectedValue = Settings.Default.SelectedGamePad;
                // The newly chosen keyboard has its own layout settings, so the controls are
                // refreshed from the manager.
                ShowKeyboardLayoutSetting();
            }
        }

        private void AutoLayoutComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipping equal values keeps the assignment in ShowKeyboardLayoutSetting from
            // reapplying the layout.
            if (AutoLayoutComboBox.SelectedIndex != KeyboardLayoutSettingManager.Instance.KeyboardAutoLayout)
            {
                KeyboardLayoutSettingManager.Instance.KeyboardAutoLayout = AutoLayoutComboBox.SelectedIndex;
                m_owner.UpdateToCurrentSetting();
            }
        }

        /// <summary>
        /// Shared by both fit check boxes; any sender other than FitWidthCheckBox is treated as the
        /// height box.
        /// </summary>
        private void FitCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate null counts as not fitting.
            var fit = ((CheckBox)sender).IsChecked == true;
            // 合わせるのをやめた方向は作業領域の半分の大きさにする
            if (sender == FitWidthCheckBox)
            {
                KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaWidth = fit;
                if (fit)
                {
                    m_owner.FitToWorkAreaWidth();
                }
                else
                {
                    m_owner.ResetWidth();
                }
            }
            else
            {
                KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaHeight = fit;
                if (fit)
                {
                    m_owner.FitToWorkAreaHeight();
                }
                else
                {
                    m_owner.ResetHeight();
                }
            }
        }

        /// <summary>
        /// キーボードをマウスでドラッグして移動できるようにします。離すと移動モードが終わります。
        /// </summary>
        private void MoveButton_Click(object sender, RoutedEventArgs e)
        {
            // A second click while moving is ignored, so the WindowMoved handler is never attached
            // twice.
            if (!m_moving)
            {
                m_moving = true;
                // Key operation is re-enabled only for the move; EndMoving disables it again.
                m_owner.SetOperationEnebled(true);
                m_owner.WindowMoved += Owner_WindowMoved;
                m_owner.EnterWindowMoveMode();
            }
        }

        private void Owner_WindowMoved(object sender, EventArgs e)
        {
            EndMoving();
        }

        /// <summary>
        /// Does nothing when not moving, so both the WindowMoved handler and OnClosed can call it.
        /// </summary>
        private void EndMoving()
        {
            if (m_moving)
            {
                m_moving = false;
                m_owner.WindowMoved -= Owner_WindowMoved;
                m_owner.ExitWindowMoveMode();
                m_owner.SetOperationEnebled(false);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Removed first so the static settings object stops calling into this closed window.
            Settings.Default.PropertyChanged -= Settings_PropertyChanged;
            EndMoving();
            // Must come after EndMoving, which turns key operation off again when a move was
            // active.
            m_owner.SetOperationEnebled(true);
            m_owner.HideKeyboardOnEndSetting();
            m_owner.EndNormalizeOnSetting();

            // 変更した設定と、キーボードごとの位置と大きさを保存する
            Settings.Default.Save();
            KeyboardLayoutSettingManager.Instance.Save();

            base.OnClosed(e);
        }
    }
}
