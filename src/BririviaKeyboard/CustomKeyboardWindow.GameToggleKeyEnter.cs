/*
 * Turns a press on a game toggle key into input values for the game service. The key's main and
 * extra element/value pairs are gathered into dictionaries and flag sets, and the key's operate
 * mode decides which pairs are sent. Each successful service call returns a flag set, which
 * replaces CustomKeyboardStates.Instance.OperatingGameElements, the shared record of what is being
 * held. Service failures are only logged.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// CustomKeyboardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomKeyboardWindow : KeyboardWindowBase, INotifyPropertyChanged, Common.EyeGaze.IEyeGazePointListener
    {
        /// <summary>
        /// ゲーム機能切り替えキーのオペレータを押下したときの動作を記述
        /// </summary>
        private void OnGameToggleKeyOperatorEnter(Data.Keyboard.GameElementToggleKey gameElementKey)
        {
            // With no service client there is nothing to send to, so the press is ignored and the
            // shared state stays as it is.
            if (m_gameServiceClient == null) { return; }
            // The element lists are read through dynamic, so their members are resolved at run
            // time rather than checked at compile time.
            dynamic key = gameElementKey;
            var operateElementValues = new Dictionary<Bririvia.Game.GameControllerElements, sbyte>();
            var operatingElements = Bririvia.Game.GameControllerElements.None;
            if (key.OperateElementValues != null)
            {
                // If an element appears twice, the later value wins in the dictionary, while
                // OR-ing the same flag again changes nothing.
                for (int i = 0; i < key.OperateElementValues.Length; i++)
                {
                    var element = (Bririvia.Game.GameControllerElements)key.OperateElementValues[i].Element;
                    operatingElements |= element;
                    operateElementValues[element] = key.OperateElementValues[i].Value;
                }
            }
            var additionallyOperateElementValues = new Dictionary<Bririvia.Game.GameControllerElements, sbyte>();
            var additionallyOperatingElements = Bririvia.Game.GameControllerElements.None;
            if (key.AdditionalOperateElementValues != null)
            {
                // Extra elements are collected the same way, but they are only merged in by
                // SetOrReset (when setting) and AlwaysChange.
                for (int i = 0; i < key.AdditionalOperateElementValues.Length; i++)
                {
                    var element = (Bririvia.Game.GameControllerElements)key.AdditionalOperateElementValues[i].Element;
                    additionallyOperatingElements |= element;
                    additionallyOperateElementValues[element] = key.AdditionalOperateElementValues[i].Value;
                }
            }
            // A key with only extra elements and no main ones does nothing.
            if (operateElementValues.Count > 0)
            {
                try
                {
                    switch (gameElementKey.OperateMode)
                    {
                        case Data.Keyboard.GameToggleKeyOperationModes.SetOrReset:
                            // The key counts as on only when every one of its main elements is
                            // already held. For example, with main elements A|B and only A held,
                            // it sets instead of resets. A reset zeroes only the main elements,
                            // not the extra ones.
                            if ((CustomKeyboardStates.Instance.OperatingGameElements & operatingElements) == operatingElements)
                            {
                                // 一度リセットする
                                CustomKeyboardStates.Instance.OperatingGameElements = m_gameServiceClient.SetElementValue(operatingElements, 0);
                            }
                            else
                            {
                                // 追加操作があれば合わせてセットする
                                foreach (var additionalSetting in additionallyOperateElementValues)
                                {
                                    // An extra value replaces a main value for the same element.
                                    operateElementValues[additionalSetting.Key] = additionalSetting.Value;
                                }
                                CustomKeyboardStates.Instance.OperatingGameElements = m_gameServiceClient.SetElementValues(operateElementValues.Keys.ToArray(), operateElementValues.Values.ToArray());
                            }
                            break;
                        case Data.Keyboard.GameToggleKeyOperationModes.AlwaysChange:
                            // 現在操作中のもの (= チェックボックスがついているもの) を除いたものと追加操作を変更する対象とする
                            var operatingNow = CustomKeyboardStates.Instance.OperatingGameElements & operatingElements;
                            // Example: main A|B with A already held, and extra C, gives B|C, so A
                            // keeps its current value.
                            var updatingElements = (operatingElements & ~operatingNow) | additionallyOperatingElements;
                            // When every main element is held and there are no extras, the service
                            // is not called.
                            if (updatingElements == Bririvia.Game.GameControllerElements.None) { break; }
                            // 追加操作があれば合わせてセットする
                            foreach (var additionalSetting in additionallyOperateElementValues)
                            {
                                operateElementValues[additionalSetting.Key] = additionalSetting.Value;
                            }
                            List<Bririvia.Game.GameControllerElements> settingElements = new List<Bririvia.Game.GameControllerElements>();
                            List<sbyte> setValues = new List<sbyte>();
                            foreach (var setting in operateElementValues)
                            {
                                // Only pairs whose flag lies fully inside the update set are sent,
                                // and the two lists stay in matching order.
                                if ((updatingElements & setting.Key) == setting.Key)
                                {
                                    settingElements.Add(setting.Key);
                                    setValues.Add(setting.Value);
                                }
                            }
                            CustomKeyboardStates.Instance.OperatingGameElements = m_gameServiceClient.SetElementValues(settingElements.ToArray(), setValues.ToArray());
                            break;
                        case Data.Keyboard.GameToggleKeyOperationModes.AlwaysKeep:
                            // Always sets the key's inputs and keeps them set (leaving the key
                            // releases nothing); extra inputs are not touched in this mode.
                            CustomKeyboardStates.Instance.OperatingGameElements = m_gameServiceClient.SetElementValues(operateElementValues.Keys.ToArray(), operateElementValues.Values.ToArray());
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The shared state is assigned only after a call returns, so on an exception
                    // it keeps its previous value.
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
            }
        }
    }
}
