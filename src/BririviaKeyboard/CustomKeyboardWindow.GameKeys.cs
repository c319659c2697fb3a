/*
 * Turns game keys, an outer switch and game pad buttons into calls on m_gameServiceClient. It
 * parses combo strings into ComboData steps, runs one-shot combos, registers repeat combos and
 * starts or stops them by ID, and tilts analog sticks from the gaze or mouse position. Each
 * service call returns early when there is no client, logs failures as warnings, and stores the
 * returned operating elements in CustomKeyboardStates. On gaze focus, UseSwitch keys only record
 * themselves in m_focusedGameElement. A switch press copies that to m_gameSwitchTargetElement, so
 * the release reaches the same key even if the gaze has moved. m_currentAnalogStick holds the one
 * checked stick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Bririvia.Data.Keyboard;
using Bririvia.Game;
using Bririvia.Keyboard.Common.EyeGaze;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// コンボ、リピートコンボ、アナログスティックのキーと、外部スイッチ、ゲームパッドによるゲーム操作
    /// </summary>
    public partial class CustomKeyboardWindow
    {
        #region Combo
        /// <summary>
        /// エディターが書くコンボ文字列 ("要素名:値" と "Wait:ミリ秒" を空白で区切ったもの) を、
        /// ゲームサービスが実行する手順にします。続けて並ぶ要素は一つの手順にまとめ、待ち時間は
        /// 次の手順の WaitTime にします。最後の待ち時間は要素のない手順 (空の配列) として残し、
        /// リピートの間隔にします。
        /// </summary>
        private ComboData[] ParseComboString(Type elementEnumType, string combo)
        {
            // elements and values are parallel lists for the step being built, and waitTime sums
            // the waits seen before that step.
            var steps = new List<ComboData>();
            var elements = new List<GameControllerElements>();
            var values = new List<sbyte>();
            uint waitTime = 0;
            // Each step is emitted with the buffered elements, and the buffers are reset so the
            // next step starts empty with a wait of 0.
            void AddStep()
            {
                steps.Add(new ComboData() { TargetElements = elements.ToArray(), Values = values.ToArray(), WaitTime = waitTime });
                elements.Clear();
                values.Clear();
                waitTime = 0;
            }

            if (!string.IsNullOrWhiteSpace(combo))
            {
                // Trace of "A:1 B:1 Wait:100 A:0 Wait:50": {A,B}/{1,1} wait 0, then {A}/{0} wait
                // 100, then an empty step with wait 50.
                foreach (string command in combo.Split(new char[] { GameComboKey.CommandSeparator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A command without a value throws IndexOutOfRangeException on nameValue[1],
                    // and a bad number throws FormatException from Parse.
                    string[] nameValue = command.Split(GameComboKey.CommandValueSeparator);
                    // The Wait name is matched case-sensitively.
                    if (string.Compare(nameValue[0], GameComboKey.WaitCommandName, StringComparison.InvariantCulture) == 0)
                    {
                        if (elements.Count > 0)
                        {
                            AddStep();
                        }
                        // Waits in a row add up, so "Wait:100 Wait:50" becomes one wait of 150.
                        waitTime += uint.Parse(nameValue[1]);
                    }
                    else
                    {
                        // ゲーム機ごとの要素は GameControllerElements の同じビットを持つ
                        elements.Add((GameControllerElements)Convert.ToInt64(Enum.Parse(elementEnumType, nameValue[0])));
                        values.Add(sbyte.Parse(nameValue[1]));
                    }
                }
                // A null or whitespace combo skips all of this and yields an empty array.
                if ((elements.Count > 0) || (waitTime > 0))
                {
                    AddStep();
                }
            }
            return steps.ToArray();
        }

        /// <summary>
        /// コンボを一度実行します。
        /// </summary>
        private void ExecuteGameCombo(ComboData[] comboInputs)
        {
            if (m_gameServiceClient == null)
            {
                return;
            }
            try
            {
                CustomKeyboardStates.Instance.OperatingGameElements = m_gameServiceClient.ExecuteCombo(comboInputs);
            }
            catch (Exception ex)
            {
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }
        }

        private void GameComboButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            EyeGazeButton button = (EyeGazeButton)sender;
            GameComboKey key = (GameComboKey)button.DataContext;
            if (key.UseSwitch)
            {
                m_focusedGameElement = button;
                return;
            }

            // m_comboDictionary holds each key's parsed steps, and a key missing from it throws
            // KeyNotFoundException.
            this.ExecuteGameCombo(m_comboDictionary[key]);
        }

        private void GameComboButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            GameComboKey key = (GameComboKey)((EyeGazeButton)sender).DataContext;
            // Only switch keys clear focus, since a gaze combo has already run in full on focus.
            if (key.UseSwitch)
            {
                m_focusedGameElement = null;
            }
        }

        private void GameComboButton_MouseEnter(object sender, MouseEventArgs e)
        {
            GameComboKey key = (GameComboKey)((EyeGazeButton)sender).DataContext;
            this.ExecuteGameCombo(m_comboDictionary[key]);
        }

        private void GameComboButton_MouseLeave(object sender, MouseEventArgs e)
        {
            // コンボは一度実行すれば終わるので、離れても何もしない
        }
        #endregion

        #region Repeat Combo
        /// <summary>
        /// リピートコンボをゲームサービスに登録します。
        /// </summary>
        private void RegisterRepeatCombos(List<GameComboRepeatKey> keys)
        {
            // The dictionary is created even without a service, so it is never null after this
            // call.
            if (m_repeatComboDictionary == null)
            {
                m_repeatComboDictionary = new Dictionary<GameComboRepeatKey, uint>();
            }
            if (m_gameServiceClient == null)
            {
                return;
            }
            try
            {
                // An exception stops the loop, but keys registered before it keep their IDs.
                foreach (var key in keys)
                {
                    // The indexer overwrites, so registering the same key again replaces its
                    // stored ID.
                    m_repeatComboDictionary[key] = m_gameServiceClient.RegisterRepeatCombo(ParseComboString(key.GetGameControllerElementEnumType(), key.InputData));
                }
            }
            catch (Exception ex)
            {
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }
        }

        /// <summary>
        /// 登録したリピートコンボを止めて (各要素はコンボの最後の値になる)、ゲームサービスから削除します。
        /// </summary>
        private void UnregisterRepeatCombos()
        {
            if (m_repeatComboDictionary == null)
            {
                return;
            }
            if (m_gameServiceClient != null)
            {
                try
                {
                    // Each combo is stopped before it is unregistered; an exception ends the loop,
                    // and the dictionary is still cleared below.
                    foreach (var comboID in m_repeatComboDictionary.Values)
                    {
                        m_gameServiceClient.StopRepeatCombo(comboID);
                        m_gameServiceClient.UnregisterRepeatCombo(comboID);
                    }
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
            }
            // Cleared whether or not the service calls succeeded.
            m_repeatComboDictionary.Clear();
        }

        /// <summary>
        /// リピートコンボを開始 (start が true) または停止し、キーのチェック状態を合わせます。
        /// </summary>
        private void OnGameComboRepeatKeyOperator(EyeGazeCheckBox checkBox, bool start)
        {
            uint comboID;
            // With no service or an unregistered key, nothing is sent and the checkbox keeps its
            // state.
            if ((m_gameServiceClient == null) || !m_repeatComboDictionary.TryGetValue((GameComboRepeatKey)checkBox.DataContext, out comboID))
            {
                return;
            }
            try
            {
                CustomKeyboardStates.Instance.OperatingGameElements = start
                    ? m_gameServiceClient.StartRepeatCombo(comboID)
                    : m_gameServiceClient.StopRepeatCombo(comboID);
                // Set only after the service call succeeds, so a failed start or stop leaves the
                // box unchanged.
                checkBox.IsChecked = start;
            }
            catch (Exception ex)
            {
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }
        }

        private void GameComboRepeatButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            EyeGazeCheckBox checkBox = (EyeGazeCheckBox)sender;
            if (((GameComboRepeatKey)checkBox.DataContext).UseSwitch)
            {
                m_focusedGameElement = checkBox;
                return;
            }

            // Without a switch, the combo repeats while the gaze stays on the key and stops when
            // it leaves.
            this.OnGameComboRepeatKeyOperator(checkBox, true);
        }

        private void GameComboRepeatButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            EyeGazeCheckBox checkBox = (EyeGazeCheckBox)sender;
            if (((GameComboRepeatKey)checkBox.DataContext).UseSwitch)
            {
                m_focusedGameElement = null;
                return;
            }

            this.OnGameComboRepeatKeyOperator(checkBox, false);
        }

        /// <summary>
        /// The mouse ignores UseSwitch and always starts or stops the repeat.
        /// </summary>
        private void GameComboRepeatButton_MouseEnter(object sender, MouseEventArgs e)
        {
            this.OnGameComboRepeatKeyOperator((EyeGazeCheckBox)sender, true);
        }

        private void GameComboRepeatButton_MouseLeave(object sender, MouseEventArgs e)
        {
            this.OnGameComboRepeatKeyOperator((EyeGazeCheckBox)sender, false);
        }
        #endregion

        #region Analog Stick
        /// <summary>
        /// スイッチで操作するスティックは、視線が当たっている間スイッチの操作対象になります。
        /// </summary>
        private void AnalogStickButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            m_focusedGameElement = (EyeGazeAnalogStick)sender;
        }

        private void AnalogStickButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            m_focusedGameElement = null;
        }

        /// <summary>
        /// チェックされたスティックが視線やマウスの位置で傾きます (クリック、またはスイッチで
        /// チェックされます)。視線は一点なので、傾けるスティックは一つだけです。
        /// </summary>
        private void AnalogStickButton_Checked(object sender, RoutedEventArgs e)
        {
            var analogStick = (EyeGazeAnalogStick)sender;
            // Checking a second stick unchecks the first, and that Unchecked handler sends neutral
            // for it.
            if ((m_currentAnalogStick != null) && (m_currentAnalogStick != analogStick))
            {
                m_currentAnalogStick.IsChecked = false;
            }
            m_currentAnalogStick = analogStick;
            // The pointer starts at the centre, which is the neutral position.
            analogStick.PointerX = analogStick.ActualWidth / 2;
            analogStick.PointerY = analogStick.ActualHeight / 2;
            analogStick.PointerVisibility = Visibility.Visible;
        }

        /// <summary>
        /// チェックが外れたスティックを中立に戻します。
        /// </summary>
        private void AnalogStickButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var analogStick = (EyeGazeAnalogStick)sender;
            analogStick.PointerVisibility = Visibility.Collapsed;
            if (m_currentAnalogStick == analogStick)
            {
                m_currentAnalogStick = null;
            }
            // Sends 0, 0 so the game sees the stick back at rest.
            SetAnalogStickValues((AnalogStickKey)analogStick.DataContext, 0, 0);
        }

        private void AnalogStickButton_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves over a stick that is not checked are ignored.
            if (sender == m_currentAnalogStick)
            {
                OperateAnalogStick(m_currentAnalogStick, e.GetPosition(m_currentAnalogStick));
            }
        }

        /// <summary>
        /// 視線の位置 (スクリーンのデバイスピクセル) でスティックを傾けます。
        /// </summary>
        public void OnEyeGazePoint(Point screenPoint)
        {
            // キーボードを隠している間は傾けない
            if (m_currentAnalogStick != null && m_currentAnalogStick.IsVisible)
            {
                // PointFromScreen turns screen device pixels into coordinates local to the stick.
                OperateAnalogStick(m_currentAnalogStick, m_currentAnalogStick.PointFromScreen(screenPoint));
            }
        }

        /// <summary>
        /// スティック内の位置を、中心からの傾き (-100～100、下と右が正) にして送ります。
        /// スティックの外の位置は使いません。中立領域 (半径に対する割合) の中では傾けません。
        /// </summary>
        private void OperateAnalogStick(EyeGazeAnalogStick analogStick, Point point)
        {
            // Points outside the stick send nothing, so the last sent tilt stays in effect.
            if ((point.X < 0) || (point.Y < 0) || (point.X > analogStick.ActualWidth) || (point.Y > analogStick.ActualHeight))
            {
                return;
            }
            analogStick.PointerX = point.X;
            analogStick.PointerY = point.Y;

            var key = (AnalogStickKey)analogStick.DataContext;
            // Maps 0..width to -1..1; on a stick 200 px wide, X = 150 gives 150 * 2 / 200 - 1 =
            // 0.5.
            var x = point.X * 2 / analogStick.ActualWidth - 1;
            var y = point.Y * 2 / analogStick.ActualHeight - 1;
            // Example: with NeutralAreaRatio 0.2, the point (0.1, 0.1) has length about 0.14, so
            // it sends 0, 0.
            if (Math.Sqrt(x * x + y * y) < key.NeutralAreaRatio)
            {
                x = 0;
                y = 0;
            }
            // 0.5 becomes 50. The area is square, so a corner gives 100 on both axes, which still
            // fits an sbyte.
            SetAnalogStickValues(key, (sbyte)Math.Round(x * 100), (sbyte)Math.Round(y * 100));
        }

        private void SetAnalogStickValues(AnalogStickKey key, sbyte x, sbyte y)
        {
            if (m_gameServiceClient == null)
            {
                return;
            }
            // Any stick type other than LeftStick drives the right axes.
            var elements = (key.AnalogStickType == AnalogStickTypes.LeftStick)
                ? new GameControllerElements[] { GameControllerElements.LeftX, GameControllerElements.LeftY }
                : new GameControllerElements[] { GameControllerElements.RightX, GameControllerElements.RightY };
            try
            {
                CustomKeyboardStates.Instance.OperatingGameElements = m_gameServiceClient.SetAnalogElementValues(elements, new sbyte[] { x, y });
            }
            catch (Exception ex)
            {
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }
        }
        #endregion

        #region Switch and Game Pad
        /// <summary>
        /// 外部スイッチを押すと視線の当たっているスイッチ操作のゲームキーを操作し、離すと同じキーを
        /// 離します。ゲームキーが操作した場合は true を返します。
        /// </summary>
        private bool OnSwitchStateChanged(bool pressed)
        {
            FrameworkElement target;
            // A press captures the focused key; a release uses the key captured on press and then
            // forgets it.
            if (pressed)
            {
                target = m_focusedGameElement;
                m_gameSwitchTargetElement = target;
            }
            else
            {
                target = m_gameSwitchTargetElement;
                m_gameSwitchTargetElement = null;
            }
            // Returns false when no key was captured, telling the caller that no game key was
            // operated.
            if (target == null)
            {
                return false;
            }

            var key = target.DataContext;
            if (key is GameElementKey)
            {
                if (pressed)
                {
                    this.OnGameKeyOperatorEnter((GameElementKey)key);
                }
                else
                {
                    this.OnGameKeyOperatorLeave((GameElementKey)key);
                }
            }
            else if (key is GameElementToggleKey)
            {
                if (pressed)
                {
                    this.OnGameToggleKeyOperatorEnter((GameElementToggleKey)key);
                }
                else
                {
                    this.OnGameToggleKeyOperatorLeave((GameElementToggleKey)key);
                }
            }
            else if (key is GameComboKey)
            {
                // Combos act on press only; the release does nothing.
                if (pressed)
                {
                    this.ExecuteGameCombo(m_comboDictionary[(GameComboKey)key]);
                }
            }
            else if (key is GameComboRepeatKey)
            {
                // The repeat runs while the switch is held, and the analog stick below stays
                // checked while it is held.
                this.OnGameComboRepeatKeyOperator((EyeGazeCheckBox)target, pressed);
            }
            else if (key is AnalogStickKey)
            {
                ((EyeGazeAnalogStick)target).IsChecked = pressed;
            }
            // True for any captured target, even one whose key matches none of the types above.
            return true;
        }

        /// <summary>
        /// ゲームパッドのボタン 1～5 を押すと、表示中のレイアウトのショートカットコンボ
        /// Combo1～Combo5 を実行します。
        /// </summary>
        private void OnGamePadButtonStateChanged(uint buttons)
        {
            // Only newly pressed bits are kept; for example, a previous state 0b01 and a new state
            // 0b11 give 0b10, which is button index 1.
            var pressedButtons = buttons & ~m_gamePadButtonState;
            // The state is stored before the early return, so releases are recorded even when no
            // combos run.
            m_gamePadButtonState = buttons;

            ComboData[][] shortcutCombos;
            if ((pressedButtons == 0) || (m_currentKeyLayout == null) || (m_shortcutComboDictionary == null)
                || !m_shortcutComboDictionary.TryGetValue(m_currentKeyLayout, out shortcutCombos))
            {
                return;
            }
            // Bit n runs combo n, and bits at or beyond the number of combos are ignored.
            for (int index = 0; index < shortcutCombos.Length; ++index)
            {
                if ((pressedButtons & (1u << index)) != 0)
                {
                    this.ExecuteGameCombo(shortcutCombos[index]);
                }
            }
        }
        #endregion
    }
}
