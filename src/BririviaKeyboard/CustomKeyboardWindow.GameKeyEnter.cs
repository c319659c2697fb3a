/*
 * When a game key is entered, its element/value pairs are copied into two parallel arrays and sent
 * to the game service. In Auto mode they are sent with a press duration; in Manual mode they are
 * sent without one. The result the service returns is stored in the shared keyboard state, and any
 * failure is logged as a warning.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using Bririvia.Data;
using Bririvia.Data.Keyboard;
using Bririvia.Game;
using Bririvia.Keyboard.Common.EyeGaze;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// CustomKeyboardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomKeyboardWindow : KeyboardWindowBase, INotifyPropertyChanged, IEyeGazePointListener
    {
        // ユーザーボタンのキー操作に応答
        private void OnGameKeyOperatorEnter(GameElementKey gameElementKey)
        {
            // With no service client connected, the key press is ignored without any notice.
            if (m_gameServiceClient == null)
            {
                return;
            }

            // Through dynamic, the OperateElementValues members are bound at run time, not compile
            // time.
            dynamic keyOperatorValues = gameElementKey;

            // 操作キーの .OperateElementValues が null か [] でもなく、
            if (keyOperatorValues.OperateElementValues != null && keyOperatorValues.OperateElementValues.Length > 0)
            {
                // Both arrays have one slot per entry, and index i of each describes the same
                // pair; three entries give two arrays of length three.
                GameControllerElements[] operateGameControllerElement = new GameControllerElements[keyOperatorValues.OperateElementValues.Length];
                sbyte[] operateGameControllerElementValue = new sbyte[keyOperatorValues.OperateElementValues.Length];

                for (int lp = 0; lp < keyOperatorValues.OperateElementValues.Length; ++lp)
                {
                    // The element is cast to the GameControllerElements enum, and its value is
                    // kept as a signed byte.
                    operateGameControllerElement[lp] = (GameControllerElements)keyOperatorValues.OperateElementValues[lp].Element;
                    operateGameControllerElementValue[lp] = keyOperatorValues.OperateElementValues[lp].Value;
                }

                // A mode other than Auto or Manual matches neither branch, so nothing is sent.
                try
                {
                    // 設定したキーコードにしたがって、ゲームに要素値を送信する

                    // 要素ボタンを数秒間押す
                    if (gameElementKey.OperateMode == GameKeyOperationModes.Auto)
                    {
                        // AutoModePressTime is passed along so the service holds the values for
                        // that time.
                        var resultValues = m_gameServiceClient.SetElementValuesFor(operateGameControllerElement,
                            operateGameControllerElementValue, gameElementKey.AutoModePressTime);

                        // The returned elements replace whatever the shared state held before.
                        CustomKeyboardStates.Instance.OperatingGameElements = resultValues;
                    }
                    // ユーザーが戻して解除する
                    else if (gameElementKey.OperateMode == GameKeyOperationModes.Manual)
                    {
                        var resultValues = m_gameServiceClient.SetElementValues(operateGameControllerElement,
                            operateGameControllerElementValue);

                        CustomKeyboardStates.Instance.OperatingGameElements = resultValues;
                    }
                }
                catch (Exception exception)
                {
                    // If the call throws, the assignment to the shared state is skipped, so it
                    // keeps its old value and the exception is not rethrown.
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, exception.ToString());
                }
            }

        }
    }
}
