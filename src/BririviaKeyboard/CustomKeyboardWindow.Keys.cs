/*
 * Handles clicks on the keys that send no game input, and switches the displayed keyboard. A click
 * first lets the movie code start or stop a movie. It then branches on the type of the key's
 * DataContext. Settings, minimize and calibrate keys may afterwards send the layout back to its
 * AutoReturnKeyLayout. Layout keys and layout toggle keys pick a layout directly, and use
 * GetDefaultKeyLayout when none is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bririvia.Data.Keyboard;
using Bririvia.Keyboard.Properties;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// ゲーム操作以外のキー (設定、最小化、校正、レイアウト切り替え) と、キーボードの切り替え
    /// </summary>
    public partial class CustomKeyboardWindow
    {
        /// <summary>
        /// 表示するキーボードを切り替えます。設定ウィンドウと、エディターからの保存通知が使います。
        /// </summary>
        /// <param name="selectedGamePad">プリセットの ResourceUri か、カスタムキーボードのファイル名</param>
        internal void ChangeKeyboard(string selectedGamePad)
        {
            // The setting is written before it is checked, so CheckKeyboardSelection validates the
            // new value and InitializeKeyboard loads whatever value it leaves.
            Settings.Default.SelectedGamePad = selectedGamePad;
            // ファイルが見つからないカスタムキーボードは最初のプリセットになる
            CheckKeyboardSelection();
            InitializeKeyboard(GetKeyboardFileUri(Settings.Default.SelectedGamePad));
            // 切り替えたキーボードに保存された位置と大きさにする
            UpdateToCurrentSetting();
        }

        /// <summary>
        /// キーがクリックされたときの処理。視線によるクリックも Click として届きます。
        /// </summary>
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            var keyElement = (FrameworkElement)e.OriginalSource;
            var key = keyElement.DataContext;
            // This runs for every clicked key, and PlayKeyMovieByClick itself ignores keys that
            // are not movie keys and layouts that are not in a click play mode.
            PlayKeyMovieByClick(keyElement);

            // This stays false for layout change keys, so a chosen layout is not undone by the
            // auto-return step below.
            var canAutoReturnKeyLayout = false;
            if (key is SettingKey)
            {
                // ショートカットキーと同じく、設定中は視線入力を止める
                IsEyeInputEnabled = false;
                ShowSettingWindow();
                canAutoReturnKeyLayout = ((SettingKey)key).CanAutoReturnKeyLayout;
            }
            else if (key is MinimizeKey)
            {
                Minimize();
                canAutoReturnKeyLayout = ((MinimizeKey)key).CanAutoReturnKeyLayout;
            }
            else if (key is CalibrateEyeTrackerKey)
            {
                // UseTobiiSetting chooses between launching the external setting app and the F1
                // shortcut path, which takes a Win32 virtual-key code converted from the WPF Key.
                var calibrateKey = (CalibrateEyeTrackerKey)key;
                if (calibrateKey.UseTobiiSetting)
                {
                    LaunchTobiiSettingApp();
                }
                else
                {
                    // F1 キーと同じく校正する
                    OnShortcutKeyPressed(KeyInterop.VirtualKeyFromKey(Key.F1));
                }
                canAutoReturnKeyLayout = calibrateKey.CanAutoReturnKeyLayout;
            }
            else if (key is LayoutChangeKey)
            {
                ChangeKeyLayout(((LayoutChangeKey)key).KeyLayout ?? GetDefaultKeyLayout());
            }

            // 自動で戻るレイアウトでは、戻ってよいキーの操作の後に戻る
            if (canAutoReturnKeyLayout && m_currentKeyLayout.AutoReturnKeyLayout != null)
            {
                ChangeKeyLayout(m_currentKeyLayout.AutoReturnKeyLayout);
            }
        }

        /// <summary>
        /// レイアウト切り替えトグルキーがチェックされたらチェック時の、外されたら非チェック時のレイアウトにします。
        /// 同名のキーとグループのキーのチェック状態は ChangeKeyLayout が合わせます。
        /// </summary>
        private void LayoutChangeToggleButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            var toggleButton = e.OriginalSource as ToggleButton;
            // ChangeKeyLayout がチェック状態を合わせている間は切り替えない
            if (toggleButton != null && toggleButton.DataContext is LayoutChangeToggleKey && !m_updatingLayoutChangeToggleButtonState)
            {
                var key = (LayoutChangeToggleKey)toggleButton.DataContext;
                // IsChecked is nullable, so an indeterminate (null) state picks the unchecked
                // layout.
                var keyLayout = toggleButton.IsChecked == true ? key.CheckedKeyLayout : key.UncheckedKeyLayout;
                // 切り替え先がなければ既定のレイアウトに戻る
                ChangeKeyLayout(keyLayout ?? GetDefaultKeyLayout());
            }
        }

        /// <summary>
        /// キーボードの既定のレイアウト (DefaultKeyLayout の名前のもの、なければ最初のもの) を返します。
        /// </summary>
        private KeyLayout GetDefaultKeyLayout()
        {
            // FirstOrDefault with a current-culture compare means that, with duplicate names, the
            // first layout wins. The [0] fallback requires the keyboard to have at least one
            // layout.
            return m_keyboard.KeyLayouts.FirstOrDefault(layout => string.Compare(layout.Name, m_keyboard.DefaultKeyLayout, StringComparison.CurrentCulture) == 0)
                ?? m_keyboard.KeyLayouts[0];
        }
    }
}
