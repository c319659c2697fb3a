using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Bririvia.Data.Keyboard;
using Bririvia.Game;

namespace Bririvia.Keyboard
{
    public partial class CustomKeyboardWindow
    {
        // Shell: filled by issue 7.
        private ComboData[] ParseComboString(Type elementEnumType, string combo)
        {
            return new ComboData[0];
        }

        // Shell: filled by issue 7.
        private void RegisterRepeatCombos(List<GameComboRepeatKey> keys)
        {
        }

        // Shell: filled by issue 7.
        private void UnregisterRepeatCombos()
        {
        }

        // Shell: filled by issue 7.
        private void GameComboButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void GameComboButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void GameComboButton_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void GameComboButton_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void GameComboRepeatButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void GameComboRepeatButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void GameComboRepeatButton_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void GameComboRepeatButton_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void AnalogStickButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private void AnalogStickButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
        }

        // Shell: filled by issue 7.
        private bool OnSwitchStateChanged(bool pressed)
        {
            return false;
        }

        // Shell: filled by issue 7.
        private void OnGamePadButtonStateChanged(uint buttons)
        {
        }

        // Shell: filled by issue 7.
        public void OnEyeGazePoint(Point screenPoint)
        {
        }
    }
}
