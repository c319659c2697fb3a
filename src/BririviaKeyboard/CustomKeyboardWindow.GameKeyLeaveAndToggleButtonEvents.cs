/*
 * Releases game-controller inputs when gaze or the pointer leaves a game key, and routes toggle
 * check box events for game keys. On leave, the key's listed controller elements are paired with
 * zero values and, for Manual keys only, sent to the game service; the service's reply becomes the
 * shared OperatingGameElements state. Gaze focus on a toggle key either just records or clears the
 * focused check box (when UseSwitch is set) or calls the toggle enter/leave handlers; mouse enter
 * and leave always call those handlers.
 */
using Bririvia.Data.Keyboard;
using Bririvia.Game;
using Bririvia.Keyboard.Common.EyeGaze;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// CustomKeyboardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomKeyboardWindow : KeyboardWindowBase, INotifyPropertyChanged, IEyeGazePointListener
    {
        /// <summary>
        /// Releases the inputs a key holds when gaze or the pointer leaves it. Every listed element
        /// is sent with value 0, and only Manual keys send anything here.
        /// </summary>
        void OnGameKeyOperatorLeave(GameElementKey gameElementKey)
        {
            // ゲームサービスに接続されていなければ何もしない
            if (m_gameServiceClient == null)
            {
                return;
            }

            // Read through dynamic, so OperateElementValues and Element are bound at run time on
            // the key's actual type.
            dynamic operateKey = gameElementKey;
            GameControllerElements[] gameElements = null;
            sbyte[] values = null;
            // A null or empty list leaves gameElements null, so nothing is sent; a list of two
            // gives two elements, each paired with 0.
            if ((operateKey.OperateElementValues != null) && (operateKey.OperateElementValues.Length > 0))
            {
                int count = operateKey.OperateElementValues.Length;
                gameElements = new GameControllerElements[count];
                values = new sbyte[count];
                for (int i = 0; i < count; i++)
                {
                    gameElements[i] = (GameControllerElements)operateKey.OperateElementValues[i].Element;
                    values[i] = 0;
                }
            }

            if (gameElements != null)
            {
                try
                {
                    if (gameElementKey.OperateMode == GameKeyOperationModes.Manual)
                    {
                        // The service's return value replaces the shared OperatingGameElements
                        // rather than being merged into it.
                        CustomKeyboardStates.Instance.OperatingGameElements = m_gameServiceClient.SetElementValues(gameElements, values);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged as warnings and not rethrown, so an error in the service
                    // call does not escape the UI event.
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
            }
        }

        private void GameToggleButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            // Both casts throw if the sender is not an EyeGazeCheckBox or its DataContext is not a
            // GameElementToggleKey.
            EyeGazeCheckBox checkBox = (EyeGazeCheckBox)sender;
            var gameElementKey = (GameElementToggleKey)(checkBox.DataContext);
            // With UseSwitch, gaze only records the check box in m_focusedGameElement instead of
            // operating the key.
            if (gameElementKey.UseSwitch)
            {
                m_focusedGameElement = checkBox;
            }
            else
            {
                OnGameToggleKeyOperatorEnter(gameElementKey);
            }
        }

        private void GameToggleButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            EyeGazeCheckBox checkBox = (EyeGazeCheckBox)sender;
            var gameElementKey = (GameElementToggleKey)(checkBox.DataContext);
            if (gameElementKey.UseSwitch)
            {
                // Cleared so the field no longer points at a check box that gaze has left.
                m_focusedGameElement = null;
            }
            else
            {
                OnGameToggleKeyOperatorLeave(gameElementKey);
            }
        }

        private void GameToggleButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            EyeGazeCheckBox checkBox = (EyeGazeCheckBox)sender;
            var gameElementKey = (GameElementToggleKey)(checkBox.DataContext);
            // Unlike gaze focus, mouse enter ignores UseSwitch and always operates the key.
            OnGameToggleKeyOperatorEnter(gameElementKey);
        }

        private void GameToggleButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            EyeGazeCheckBox checkBox = (EyeGazeCheckBox)sender;
            var gameElementKey = (GameElementToggleKey)(checkBox.DataContext);
            OnGameToggleKeyOperatorLeave(gameElementKey);
        }

    }
}
