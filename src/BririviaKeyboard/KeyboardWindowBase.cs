/*
 * A WPF base window for an on-screen keyboard that never takes activation, so the keystrokes it
 * synthesizes reach whichever application already has focus. Keystrokes go out as ordered lists of
 * key-down and key-up events through MiscHelper.SendKeyInput. A static modifier latch, shared by
 * every keyboard window, decides which modifiers are released and re-pressed around each shortcut.
 * Position and size are clamped to the work area by SetWindowBounds, which also writes them back
 * to KeyboardLayoutSettingManager; showing and hiding are driven by two independent flags. The
 * window also acts as an eye-gaze client: it hit-tests the nearest ButtonBase under a screen
 * point, clicks it, and builds magnified clones of keys for the expand view, while derived
 * keyboards supply scanning, speech and layout details through virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Bririvia.Keyboard.Common;
using Bririvia.Keyboard.Common.EyeGaze;
using Bririvia.Data;
using Bririvia.Keyboard.Properties;
using Bririvia.Data.Keyboard;
using System.Windows.Threading;
using System.ComponentModel;
using System.Management;
using Microsoft.Win32;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// キーボードの基底クラスです。
    /// </summary>
    public class KeyboardWindowBase : Window, IExpandDataProvider, IClickModeOverrider, IEyeGazeClickable
    {
        /// <summary>
        /// 修飾キーの状態を保持します。
        /// </summary>
        private static ModifierKeyStates s_modifierKeyState;

        /// <summary>
        /// カナ入力を使用するかどうかを保持する変数です。
        /// 拡張キーのKANA表示に使用されます。
        /// </summary>
        private bool m_useKanaKeyboard;

        /// <summary>
        /// キーボードが表示するかどうか示す値を保持する変数です。
        /// </summary>
        private bool m_isKeyboardVisible;

        /// <summary>
        /// キーボードを設定画面を開く目的で表示する表示するかどうか示す値を保持する変数です。
        /// </summary>
        private bool m_isKeyboardVisibleUnderSetting;

        /// <summary>
        /// キーボードの位置変更を行うコントロールを保持する変数です。
        /// </summary>
        private FrameworkElement m_moveModePanel;

        /// <summary>
        /// キーボードが移動中かどうかを示す値を保持する変数です。
        /// </summary>
        private bool m_windowMoving;

        /// <summary>
        /// 移動モードでキーボードの移動が開始したときのマウス位置を保持する変数です。
        /// </summary>
        private Point m_moveModeStartMousePosition;

        /// <summary>
        /// 移動モードでキーボードの移動が開始したのウィンドウ位置を保持する変数です。
        /// </summary>
        private Point m_moveModeStartWindowPosition;

        /// <summary>
        /// スキャンで押下対象となっているキー要素を保持する変数です。
        /// </summary>
        private FrameworkElement m_scanKeyElement;

        /// <summary>
        /// 日本語の１文字の入力に対して必要なキーストロークを保持するディクショナリオです。
        /// Key.OemEnlw はkeybd_event仕様追加の変数で、全角・半角キーに対応してある
        /// </summary>
        static Dictionary<string, Tuple<Key[], Key[]>> s_japaneseCharKeyDictionary = new Dictionary<string, Tuple<Key[], Key[]>>()
        {
            // native, shift
            {"あ", new Tuple<Key[], Key[]>(new Key[] { Key.A }, new Key[] { Key.D3 })},
            {"い", new Tuple<Key[], Key[]>(new Key[] { Key.I }, new Key[] { Key.E })},
            {"う", new Tuple<Key[], Key[]>(new Key[] { Key.U }, new Key[] { Key.D4 })},
            {"え", new Tuple<Key[], Key[]>(new Key[] { Key.E }, new Key[] { Key.D5 })},
            {"お", new Tuple<Key[], Key[]>(new Key[] { Key.O }, new Key[] { Key.D6 })},

            {"ぁ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.A }, new Key[] { Key.RightShift, Key.D3 })},
            {"ぃ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.I }, new Key[] { Key.RightShift, Key.E })},
            {"ぅ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.U }, new Key[] { Key.RightShift, Key.D4 })},
            {"ぇ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.E }, new Key[] { Key.RightShift, Key.D5 })},
            {"ぉ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.O }, new Key[] { Key.RightShift, Key.D6 })},
            {"ヴ", new Tuple<Key[], Key[]>(new Key[] { Key.V, Key.U }, new Key[] { Key.D4, Key.Oem3 })},


            {"か", new Tuple<Key[], Key[]>(new Key[] { Key.K, Key.A }, new Key[] { Key.T })},
            {"き", new Tuple<Key[], Key[]>(new Key[] { Key.K, Key.I }, new Key[] { Key.G })},
            {"く", new Tuple<Key[], Key[]>(new Key[] { Key.K, Key.U }, new Key[] { Key.H })},
            {"け", new Tuple<Key[], Key[]>(new Key[] { Key.K, Key.E }, new Key[] { Key.Oem1 })},
            {"こ", new Tuple<Key[], Key[]>(new Key[] { Key.K, Key.O }, new Key[] { Key.B })},

            {"が", new Tuple<Key[], Key[]>(new Key[] { Key.G, Key.A }, new Key[] { Key.T, Key.Oem3 })},
            {"ぎ", new Tuple<Key[], Key[]>(new Key[] { Key.G, Key.I }, new Key[] { Key.G, Key.Oem3 })},
            {"ぐ", new Tuple<Key[], Key[]>(new Key[] { Key.G, Key.U }, new Key[] { Key.H, Key.Oem3 })},
            {"げ", new Tuple<Key[], Key[]>(new Key[] { Key.G, Key.E }, new Key[] { Key.Oem1, Key.Oem3 })},
            {"ご", new Tuple<Key[], Key[]>(new Key[] { Key.G, Key.O }, new Key[] { Key.B, Key.Oem3 })},

            {"さ", new Tuple<Key[], Key[]>(new Key[] { Key.S, Key.A }, new Key[] { Key.X })},
            {"し", new Tuple<Key[], Key[]>(new Key[] { Key.S, Key.I }, new Key[] { Key.D })},
            {"す", new Tuple<Key[], Key[]>(new Key[] { Key.S, Key.U }, new Key[] { Key.R })},
            {"せ", new Tuple<Key[], Key[]>(new Key[] { Key.S, Key.E }, new Key[] { Key.P })},
            {"そ", new Tuple<Key[], Key[]>(new Key[] { Key.S, Key.O }, new Key[] { Key.C })},

            {"ざ", new Tuple<Key[], Key[]>(new Key[] { Key.Z, Key.A }, new Key[] { Key.X, Key.Oem3 })},
            {"じ", new Tuple<Key[], Key[]>(new Key[] { Key.Z, Key.I }, new Key[] { Key.D, Key.Oem3 })},
            {"ず", new Tuple<Key[], Key[]>(new Key[] { Key.Z, Key.U }, new Key[] { Key.R, Key.Oem3 })},
            {"ぜ", new Tuple<Key[], Key[]>(new Key[] { Key.Z, Key.E }, new Key[] { Key.P, Key.Oem3 })},
            {"ぞ", new Tuple<Key[], Key[]>(new Key[] { Key.Z, Key.O }, new Key[] { Key.C, Key.Oem3 })},

            {"た", new Tuple<Key[], Key[]>(new Key[] { Key.T, Key.A }, new Key[] { Key.Q })},
            {"ち", new Tuple<Key[], Key[]>(new Key[] { Key.T, Key.I }, new Key[] { Key.A })},
            {"つ", new Tuple<Key[], Key[]>(new Key[] { Key.T, Key.U }, new Key[] { Key.Z })},
            {"て", new Tuple<Key[], Key[]>(new Key[] { Key.T, Key.E }, new Key[] { Key.W })},
            {"と", new Tuple<Key[], Key[]>(new Key[] { Key.T, Key.O }, new Key[] { Key.S })},

            {"だ", new Tuple<Key[], Key[]>(new Key[] { Key.D, Key.A }, new Key[] { Key.Q, Key.Oem3 })},
            {"ぢ", new Tuple<Key[], Key[]>(new Key[] { Key.D, Key.I }, new Key[] { Key.A, Key.Oem3 })},
            {"づ", new Tuple<Key[], Key[]>(new Key[] { Key.D, Key.U }, new Key[] { Key.Z, Key.Oem3 })},
            {"で", new Tuple<Key[], Key[]>(new Key[] { Key.D, Key.E }, new Key[] { Key.W, Key.Oem3 })},
            {"ど", new Tuple<Key[], Key[]>(new Key[] { Key.D, Key.O }, new Key[] { Key.S, Key.Oem3 })},

            {"っ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.T, Key.U }, new Key[] { Key.RightShift, Key.Z })},

            {"な", new Tuple<Key[], Key[]>(new Key[] { Key.N, Key.A }, new Key[] { Key.U })},
            {"に", new Tuple<Key[], Key[]>(new Key[] { Key.N, Key.I }, new Key[] { Key.I })},
            {"ぬ", new Tuple<Key[], Key[]>(new Key[] { Key.N, Key.U }, new Key[] { Key.D1 })},
            {"ね", new Tuple<Key[], Key[]>(new Key[] { Key.N, Key.E }, new Key[] { Key.OemComma })},
            {"の", new Tuple<Key[], Key[]>(new Key[] { Key.N, Key.O }, new Key[] { Key.K })},

            {"は", new Tuple<Key[], Key[]>(new Key[] { Key.H, Key.A }, new Key[] { Key.F })},
            {"ひ", new Tuple<Key[], Key[]>(new Key[] { Key.H, Key.I }, new Key[] { Key.V })},
            {"ふ", new Tuple<Key[], Key[]>(new Key[] { Key.H, Key.U }, new Key[] { Key.D2 })},
            {"へ", new Tuple<Key[], Key[]>(new Key[] { Key.H, Key.E }, new Key[] { Key.Oem7 })},
            {"ほ", new Tuple<Key[], Key[]>(new Key[] { Key.H, Key.O }, new Key[] { Key.OemMinus })},

            {"ば", new Tuple<Key[], Key[]>(new Key[] { Key.B, Key.A }, new Key[] { Key.F, Key.Oem3 })},
            {"び", new Tuple<Key[], Key[]>(new Key[] { Key.B, Key.I }, new Key[] { Key.V, Key.Oem3 })},
            {"ぶ", new Tuple<Key[], Key[]>(new Key[] { Key.B, Key.U }, new Key[] { Key.D2, Key.Oem3 })},
            {"べ", new Tuple<Key[], Key[]>(new Key[] { Key.B, Key.E }, new Key[] { Key.Oem7, Key.Oem3 })},
            {"ぼ", new Tuple<Key[], Key[]>(new Key[] { Key.B, Key.O }, new Key[] { Key.OemMinus, Key.Oem3 })},

            {"ぱ", new Tuple<Key[], Key[]>(new Key[] { Key.P, Key.A }, new Key[] { Key.F, Key.Oem4 })},
            {"ぴ", new Tuple<Key[], Key[]>(new Key[] { Key.P, Key.I }, new Key[] { Key.V, Key.Oem4 })},
            {"ぷ", new Tuple<Key[], Key[]>(new Key[] { Key.P, Key.U }, new Key[] { Key.D2, Key.Oem4 })},
            {"ぺ", new Tuple<Key[], Key[]>(new Key[] { Key.P, Key.E }, new Key[] { Key.Oem7, Key.Oem4 })},
            {"ぽ", new Tuple<Key[], Key[]>(new Key[] { Key.P, Key.O }, new Key[] { Key.OemMinus, Key.Oem4 })},

            {"ま", new Tuple<Key[], Key[]>(new Key[] { Key.M, Key.A }, new Key[] { Key.J })},
            {"み", new Tuple<Key[], Key[]>(new Key[] { Key.M, Key.I }, new Key[] { Key.N })},
            {"む", new Tuple<Key[], Key[]>(new Key[] { Key.M, Key.U }, new Key[] { Key.Oem6 })},
            {"め", new Tuple<Key[], Key[]>(new Key[] { Key.M, Key.E }, new Key[] { Key.Oem2 })},
            {"も", new Tuple<Key[], Key[]>(new Key[] { Key.M, Key.O }, new Key[] { Key.M })},

            {"や", new Tuple<Key[], Key[]>(new Key[] { Key.Y, Key.A }, new Key[] { Key.D7 })},
            {"ゆ", new Tuple<Key[], Key[]>(new Key[] { Key.Y, Key.U }, new Key[] { Key.D8 })},
            {"よ", new Tuple<Key[], Key[]>(new Key[] { Key.Y, Key.O }, new Key[] { Key.D9 })},
            {"ゃ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.Y, Key.A }, new Key[] { Key.RightShift, Key.D7 })},
            {"ゅ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.Y, Key.U }, new Key[] { Key.RightShift, Key.D8 })},
            {"ょ", new Tuple<Key[], Key[]>(new Key[] { Key.X, Key.Y, Key.O }, new Key[] { Key.RightShift, Key.D9 })},

            {"ら", new Tuple<Key[], Key[]>(new Key[] { Key.R, Key.A }, new Key[] { Key.O })},
            {"り", new Tuple<Key[], Key[]>(new Key[] { Key.R, Key.I }, new Key[] { Key.L })},
            {"る", new Tuple<Key[], Key[]>(new Key[] { Key.R, Key.U }, new Key[] { Key.OemPeriod })},
            {"れ", new Tuple<Key[], Key[]>(new Key[] { Key.R, Key.E }, new Key[] { Key.OemPlus })},
            {"ろ", new Tuple<Key[], Key[]>(new Key[] { Key.R, Key.O }, new Key[] { Key.Oem102 })},

            {"わ", new Tuple<Key[], Key[]>(new Key[] { Key.W, Key.A }, new Key[] { Key.D0 })},
            {"を", new Tuple<Key[], Key[]>(new Key[] { Key.W, Key.O }, new Key[] { Key.RightShift, Key.D0 })},
            {"ん", new Tuple<Key[], Key[]>(new Key[] { Key.N, Key.N }, new Key[] { Key.Y })},

            {"、", new Tuple<Key[], Key[]>(new Key[] { Key.OemComma }, new Key[] { Key.RightShift, Key.OemComma })},
            {"。", new Tuple<Key[], Key[]>(new Key[] { Key.OemPeriod }, new Key[] { Key.RightShift, Key.OemPeriod })},
            {"・", new Tuple<Key[], Key[]>(new Key[] { Key.Oem2 }, new Key[] { Key.RightShift, Key.Oem2 })},
            {"「", new Tuple<Key[], Key[]>(new Key[] { Key.Oem4 }, new Key[] { Key.RightShift, Key.Oem4 })},
            {"」", new Tuple<Key[], Key[]>(new Key[] { Key.Oem6 }, new Key[] { Key.RightShift, Key.Oem6 })},
            {"ー", new Tuple<Key[], Key[]>(new Key[] { Key.OemMinus }, new Key[] { Key.Oem5 })},
            {"！", new Tuple<Key[], Key[]>(new Key[] { Key.RightShift, Key.D1 }, new Key[] { Key.OemEnlw, Key.RightShift, Key.D1, Key.RightShift, Key.OemEnlw })},
            {"？", new Tuple<Key[], Key[]>(new Key[] { Key.RightShift, Key.Oem2 }, new Key[] { Key.OemEnlw, Key.RightShift, Key.Oem2, Key.RightShift, Key.OemEnlw })},
        };

        /// <summary>
        /// [現在押しているかもしれない修飾キー]提供オブジェクト.
        /// </summary>
        public static ModifierKeyStates ModifierKeyState
        {
            // Returns the latch only; reading it sends no input.
            get { return s_modifierKeyState; }
            // The setter turns the difference between the old and new latch into key events. Only
            // modifiers whose pressed state changes produce an event, in the order Shift, Ctrl,
            // Alt, Win, and always for the left-hand key. For example, going from Shift|Ctrl to
            // Ctrl|Alt sends LeftShift up and then LeftAlt down, and Ctrl gets no event.
            set
            {
                // Assigning the current value sends nothing, so callers can set the latch again
                // without producing duplicate key-downs.
                if (s_modifierKeyState != value)
                {
                    // Each entry pairs a key with its flags, and SendKeyInput replays the list in
                    // order, so the order of the Add calls is the order the target application
                    // sees.
                    var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
                    // The Shift event is queued only when the old and new values disagree on the
                    // Shift bits.
                    if (IsModifierKeyPressed(s_modifierKeyState, ModifierKeyStates.ShiftMask)
                        != IsModifierKeyPressed(value, ModifierKeyStates.ShiftMask))
                    {
                        // If Shift is newly pressed, a key-down is queued; otherwise it is a
                        // release.
                        if (IsModifierKeyPressed(value, ModifierKeyStates.ShiftMask))
                        {
                            // Key-downs carry only the extended-key flag, the same flag used for
                            // every synthesized key in this class.
                            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
                        }
                        else
                        {
                            // A release combines the extended-key flag with the key-up flag.
                            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
                        }
                    }
                    // Ctrl follows the same press-or-release rule as Shift and is queued after it.
                    if (IsModifierKeyPressed(s_modifierKeyState, ModifierKeyStates.CtrlMask)
                        != IsModifierKeyPressed(value, ModifierKeyStates.CtrlMask))
                    {
                        // If Ctrl is newly pressed, a key-down is queued; otherwise it is a
                        // release.
                        if (IsModifierKeyPressed(value, ModifierKeyStates.CtrlMask))
                        {
                            // Queues the LeftCtrl key-down.
                            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
                        }
                        else
                        {
                            // Queues the LeftCtrl key-up.
                            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
                        }
                    }
                    // Alt is handled third, with the same comparison of the old and new values.
                    if (IsModifierKeyPressed(s_modifierKeyState, ModifierKeyStates.AltMask)
                        != IsModifierKeyPressed(value, ModifierKeyStates.AltMask))
                    {
                        // If Alt is newly pressed, a key-down is queued; otherwise it is a
                        // release.
                        if (IsModifierKeyPressed(value, ModifierKeyStates.AltMask))
                        {
                            // Queues the LeftAlt key-down.
                            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
                        }
                        else
                        {
                            // Queues the LeftAlt key-up.
                            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
                        }
                    }
                    // The Win key is handled last.
                    if (IsModifierKeyPressed(s_modifierKeyState, ModifierKeyStates.WinMask)
                        != IsModifierKeyPressed(value, ModifierKeyStates.WinMask))
                    {
                        // If Win is newly pressed, a key-down is queued; otherwise it is a
                        // release.
                        if (IsModifierKeyPressed(value, ModifierKeyStates.WinMask))
                        {
                            // Queues the LWin key-down.
                            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
                        }
                        else
                        {
                            // Queues the LWin key-up.
                            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
                        }
                    }
                    // The static field is assigned before the events are sent. The Send*Key
                    // shortcut methods read this field to learn which modifiers to release and
                    // restore.
                    s_modifierKeyState = value;
                    // Sends all queued transitions as one batch.
                    MiscHelper.SendKeyInput(op);
                }
            }
        }

        /// <summary>
        /// 修飾キーが押されているかを取得します。
        /// </summary>
        /// <param name="modifierKeyStates">押されているかもしれない修飾キーを示す値。</param>
        /// <param name="keyMask">押されているかもしれない修飾キーを示す値。</param>
        private static bool IsModifierKeyPressed(ModifierKeyStates modifierKeyStates, ModifierKeyStates keyMask)
        {
            // True when any bit of keyMask is set in the state. For example, Shift|Alt tested
            // against ShiftMask gives true, and tested against CtrlMask gives false.
            return (modifierKeyStates & keyMask) != 0;
        }

        /// <summary>キーのキャプションを読み上げるときに使用するディクショナリーです。</summary>
        static Dictionary<Key, string> s_keySpeachTextDictionary;

        /// <summary>キーのキャプションを読み上げるときに使用するディクショナリーです。</summary>
        static Dictionary<Key, string> s_shiftKeySpeachTextDictionary;

        /// <summary>
        /// キーの[テキスト] -> [読み上げテキスト]に変換するときに使用するディクショナリーです。
        /// </summary>
        static Dictionary<string, string> s_keyTextSpeachTextDictionary;

        /// <summary>静的コンストラクターです。</summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        static KeyboardWindowBase()
        {
            #region KeySpeachTextDictionary

            // Maps a WPF Key to the text read aloud for its caption when no Shift is applied. Keys
            // without an entry are absent from the map, so lookups need TryGetValue or
            // ContainsKey.
            s_keySpeachTextDictionary = new Dictionary<Key, string>();
            s_keySpeachTextDictionary[Key.OemEnlw] = "半角全角";
            s_keySpeachTextDictionary[Key.LeftShift] = "シフト";
            s_keySpeachTextDictionary[Key.LeftCtrl] = "コントロール";
            s_keySpeachTextDictionary[Key.LeftAlt] = "オルト";
            s_keySpeachTextDictionary[Key.Capital] = "キャップスロック";
            // 記号入力で無駄な発音が発生するためAlphabet表示と同じにする
            s_keySpeachTextDictionary[Key.D1] = "1";
            // The digit keys map to their own digit characters, as the comment above says.
            s_keySpeachTextDictionary[Key.D2] = "2";
            s_keySpeachTextDictionary[Key.D3] = "3";
            s_keySpeachTextDictionary[Key.D4] = "4";
            s_keySpeachTextDictionary[Key.D5] = "5";
            s_keySpeachTextDictionary[Key.D6] = "6";
            s_keySpeachTextDictionary[Key.D7] = "7";
            s_keySpeachTextDictionary[Key.D8] = "8";
            s_keySpeachTextDictionary[Key.D9] = "9";
            // D0 is the one digit key given a reading in words instead of its digit.
            s_keySpeachTextDictionary[Key.D0] = "ゼロ";
            // The IME conversion keys and the hiragana and katakana keys get Japanese readings.
            s_keySpeachTextDictionary[Key.ImeNonConvert] = "無変換";
            s_keySpeachTextDictionary[Key.ImeConvert] = "変換";
            s_keySpeachTextDictionary[Key.OemCopy] = "ひらがな";
            s_keySpeachTextDictionary[Key.OemFinish] = "かたかな";
            s_keySpeachTextDictionary[Key.Apps] = "メニュー";
            // The arrow keys are read as directions.
            s_keySpeachTextDictionary[Key.Left] = "左";
            s_keySpeachTextDictionary[Key.Right] = "右";
            s_keySpeachTextDictionary[Key.Up] = "上";
            s_keySpeachTextDictionary[Key.Down] = "下";
            // From here the readings name the unshifted symbol that the code assigns to each Oem
            // key.
            s_keySpeachTextDictionary[Key.OemMinus] = "マイナス";
            s_keySpeachTextDictionary[Key.Oem5] = "円マーク";
            s_keySpeachTextDictionary[Key.Oem3] = "アットマーク";
            s_keySpeachTextDictionary[Key.Oem4] = "だい括弧";
            s_keySpeachTextDictionary[Key.OemPlus] = "セミコロン";
            s_keySpeachTextDictionary[Key.Oem1] = "コロン";
            s_keySpeachTextDictionary[Key.Oem6] = "だい括弧閉じる";
            s_keySpeachTextDictionary[Key.OemComma] = "カンマ";
            s_keySpeachTextDictionary[Key.OemPeriod] = "ピリオド";
            s_keySpeachTextDictionary[Key.Oem2] = "スラッシュ";
            s_keySpeachTextDictionary[Key.Oem7] = "キャレット";
            s_keySpeachTextDictionary[Key.Oem102] = "エンマーク";
            // Editing, paging and volume keys get their own readings.
            s_keySpeachTextDictionary[Key.Back] = "バックスペース";
            s_keySpeachTextDictionary[Key.Return] = "エンター";
            s_keySpeachTextDictionary[Key.Next] = "ページダウン";
            s_keySpeachTextDictionary[Key.Prior] = "ページアップ";
            s_keySpeachTextDictionary[Key.VolumeDown] = "音量ダウン";
            s_keySpeachTextDictionary[Key.VolumeUp] = "音量アップ";
            s_keySpeachTextDictionary[Key.VolumeMute] = "ミュート";
            #endregion KeySpeachTextDictionary

            #region ShiftKeySpeachTextDictionary

            // ※ Key.OemEnlwは除外する
            s_shiftKeySpeachTextDictionary = new Dictionary<Key, string>();
            // Readings for the same keys when Shift applies. The map covers only the digit row and
            // the Oem symbol keys, so keys missing here have no shifted reading of their own.
            s_shiftKeySpeachTextDictionary[Key.D1] = "エクスクラメーション";
            s_shiftKeySpeachTextDictionary[Key.D2] = "ダブルクォーテーション";
            s_shiftKeySpeachTextDictionary[Key.D3] = "シャープ";
            s_shiftKeySpeachTextDictionary[Key.D4] = "ダラー";
            s_shiftKeySpeachTextDictionary[Key.D5] = "パーセント";
            s_shiftKeySpeachTextDictionary[Key.D6] = "アンド";
            s_shiftKeySpeachTextDictionary[Key.D7] = "シングルクォーテーション";
            s_shiftKeySpeachTextDictionary[Key.D8] = "しょう括弧";
            s_shiftKeySpeachTextDictionary[Key.D9] = "しょう括弧閉じる";
            s_shiftKeySpeachTextDictionary[Key.D0] = "";
            s_shiftKeySpeachTextDictionary[Key.OemMinus] = "イコール";
            s_shiftKeySpeachTextDictionary[Key.Oem5] = "パイプ";
            s_shiftKeySpeachTextDictionary[Key.Oem3] = "逆クォート";
            s_shiftKeySpeachTextDictionary[Key.Oem4] = "ちゅう括弧";
            // OemPlus reads as セミコロン without Shift and プラス with it. The two maps together give
            // each symbol key a pair of readings.
            s_shiftKeySpeachTextDictionary[Key.OemPlus] = "プラス";
            s_shiftKeySpeachTextDictionary[Key.Oem1] = "アスタリスク";
            s_shiftKeySpeachTextDictionary[Key.Oem6] = "ちゅう括弧閉じる";
            s_shiftKeySpeachTextDictionary[Key.OemComma] = "しょうなり";
            s_shiftKeySpeachTextDictionary[Key.OemPeriod] = "だいなり";
            s_shiftKeySpeachTextDictionary[Key.Oem2] = "クエスチョン";
            s_shiftKeySpeachTextDictionary[Key.Oem7] = "チルダ";
            s_shiftKeySpeachTextDictionary[Key.Oem102] = "アンダーバー";
            #endregion ShiftKeySpeachTextDictionary

            #region KeyTextSpeachTextDictionary

            // Keyed by caption text rather than by Key, for captions whose text alone does not
            // give the wanted reading. For example, the small "っ" is read as "つ", and the fixed
            // entries "、" and "。" are read as 読点 and 句点.
            s_keyTextSpeachTextDictionary = new Dictionary<string, string>();
            s_keyTextSpeachTextDictionary["Fn"] = "ファンクション";
            s_keyTextSpeachTextDictionary["、"] = "読点";
            s_keyTextSpeachTextDictionary["。"] = "句点";
            s_keyTextSpeachTextDictionary["「"] = "かぎかっこ";
            s_keyTextSpeachTextDictionary["」"] = "かぎかっこ閉じる";
            s_keyTextSpeachTextDictionary["・"] = "なかてん";
            s_keyTextSpeachTextDictionary["ー"] = "ちょうおん";
            s_keyTextSpeachTextDictionary["っ"] = "つ";
            #endregion KeyTextSpeachTextDictionary
        }

        /// <summary>コンストラクターです。</summary>
        public KeyboardWindowBase()
        {
        }

        /// <summary>
        /// 現在の設定にあわせてキーボードの位置と透過率を更新します。
        /// </summary>
        public virtual void UpdateToCurrentSetting()
        {
            // Opacity is taken straight from the application settings each time this method runs.
            this.Opacity = Settings.Default.KeyboardOpacity;
            // Starts from the stored position and size. Both may still be unset, which the check
            // below handles.
            var position = KeyboardLayoutSettingManager.Instance.KeyboardPos;
            // A width or height of zero or less counts as "not yet saved".
            var size = KeyboardLayoutSettingManager.Instance.KeyboardSize;
            // サイズが未設定（0以下）の場合は、デフォルトのサイズと位置を使用する
            if (size.Width <= 0 || size.Height <= 0)
            {
                // デフォルトのキーボードサイズとして
                // 画面の縦サイズの1/3と1/10の和を高さとし、縦横比を保って幅を求める。
                var height = System.Windows.SystemParameters.PrimaryScreenHeight / 3
                           + System.Windows.SystemParameters.PrimaryScreenHeight / 10;
                // Keeps the window's current Width:Height ratio. For example, with a 1080-pixel
                // primary screen the height is 360 + 108 = 468, and for an 800×400 window the
                // width becomes (int)(468 × 2) = 936. The cast drops any fraction of the width but
                // leaves the height untouched.
                var width = (int)(height * this.Width / this.Height);
                // Height stays a double while width is a truncated integer.
                size = new Size(width, height);

                // 初期位置は作業領域の下端中央にする
                var workArea = System.Windows.SystemParameters.WorkArea;
                // Centers the keyboard horizontally and places it on the work area's bottom edge.
                // For example, in a 1920×1040 work area at the origin, a 936×468 keyboard lands at
                // X = (1920 − 936) / 2 = 492 and Y = 1040 − 468 = 572.
                position = new Point(
                    workArea.Left + (workArea.Width - size.Width) / 2,
                    workArea.Bottom - size.Height);
            }
            // The fit options override the size whether it came from settings or from the default,
            // but keep the position. SetWindowBounds later moves the position back inside the work
            // area if the new size pushes it out.
            if (KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaWidth)
            {
                // Only the width is replaced; the X position stays as stored until SetWindowBounds
                // clamps it.
                var workArea = System.Windows.SystemParameters.WorkArea;
                // The keyboard takes the work area's full width.
                size.Width = workArea.Width;
            }
            if (KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaHeight)
            {
                // The same rule applies to the height: the keyboard takes the work area's full
                // height.
                size.Height = System.Windows.SystemParameters.WorkArea.Height;
            }
            // Clamping, the edge rules of the auto layout, and writing back to
            // KeyboardLayoutSettingManager all happen inside SetWindowBounds. Calling this method
            // therefore also rewrites the saved bounds.
            SetWindowBounds(position, size);
        }

        /// <summary>
        /// [現在押されている修飾キー]を正しく反映させます。
        /// </summary>
        protected virtual void UpdateModifireKeyStates() { }

        /// <summary>
        /// ウィンドウ ハンドルが作成されたときに発生します。
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The HWND exists only from this event on, so the style changes and the message hook
            // cannot be installed any earlier.
            var windowInteropHelper = new WindowInteropHelper(this);
            // Reads the current extended style so that the next call only adds a bit and does not
            // erase the styles WPF already set.
            var exStyle = Win32Imports.GetWindowLong(windowInteropHelper.Handle, (int)Win32Imports.GetWindowLongOffsets.GWL_EXSTYLE);
            // Adding WS_EX_NOACTIVATE keeps clicks on the keyboard from taking focus away from the
            // target window. Without it, the synthesized keys would go to the keyboard itself.
            Win32Imports.SetWindowLong(windowInteropHelper.Handle, (int)Win32Imports.GetWindowLongOffsets.GWL_EXSTYLE, exStyle | Win32Imports.WS_EX_NOACTIVATE);

            // Wraps the same HWND so that WindProc sees its raw window messages.
            var win = HwndSource.FromHwnd(windowInteropHelper.Handle);
            // WindProc never sets handled, so every message still reaches WPF's normal processing.
            win.AddHook(WindProc);
            // Registers the window with the eye-gaze client in three roles. OnClosing removes
            // exactly these three registrations.
            EyeGazeClient.Instance.AddClickModeOverrider(this);
            // Lets the gaze client ask whether a point is clickable here and ask this window to
            // click it.
            EyeGazeClient.Instance.AddEyeGazeClickable(this);
            // Lets the gaze client request magnified key views through ProvideExpandData.
            EyeGazeClient.Instance.AddExpandDataProvider(this);
            // Makes the window topmost without moving, resizing or activating it. The size and
            // move values of 0 are ignored because of the flags.
            Win32Imports.SetWindowPos(windowInteropHelper.Handle,
                                      Win32Imports.HWND_TOPMOST, 0, 0, 0, 0,
                                      (uint)(Win32Imports.SetWindowPosFlags.IgnoreResize | Win32Imports.SetWindowPosFlags.IgnoreMove | Win32Imports.SetWindowPosFlags.DoNotActivate));
            // The base handler runs last, after the hook and the registrations are in place.
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// PC側の変更のフックメソッドです。
        /// 主に、キーボードの表示リセットと、デバイスの変更に対応します。
        /// </summary>
        private IntPtr WindProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Reacts to two messages only and returns zero for every message.
            if (msg == 0x001A) // WM_SETTINGCHANGE
            {
                // The wParam of WM_SETTINGCHANGE names the system parameter that changed. Only the
                // work-area change is handled here.
                if (wParam.ToInt32() == 0x002F)
                {
                    // 作業領域の変更（SPI_SETWORKAREA）の場合だけキーボード表示リセット処理を呼ぶ
                    // 条件なしで呼ぶと、キーボードの最初の表示には何度もリセット処理が呼ばれて挙動が
                    // 落ち着かないしちらつく場合がある
                    this.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // The lambda runs later at Background priority, after pending work on
                            // the dispatcher. It assumes Content is a FrameworkElement.
                            FrameworkElement root = (FrameworkElement)this.Content;
                            // A keyboard that is currently hidden is left alone, and it is laid
                            // out again the next time it is shown.
                            if (root.Visibility == System.Windows.Visibility.Visible)
                            {
                                // Collapsing the root first forces UpdateKeyboardVisibility
                                // through its "becoming visible" branch, so the fit options and
                                // the auto layout are applied again against the new work area.
                                root.Visibility = System.Windows.Visibility.Collapsed;
                                // Shows the keyboard again with the fit options and the auto
                                // layout recomputed for the new work area.
                                this.UpdateKeyboardVisibility();
                            }
                        }),
                    DispatcherPriority.Background,
                    null);
                }
            }
            else if (msg == 0x0219) // WM_DEVICECHANGE => USBデバイスの変更を拾うメッセージ
            {
                // The wParam of WM_DEVICECHANGE holds the event type. It is widened to 64 bits so
                // it can be compared without overflow on either pointer size.
                var eventType = wParam.ToInt64();
                // 接続・切断・デバイス割り当ての変更のタイミングだけスキャナ対象等をチェック
                if (eventType == 0x8000 || eventType == 0x8004 || eventType == 0x0007)
                {
                    // Device arrival, removal-complete and device-node changes all lead to the
                    // same virtual hook. Any other device event is ignored.
                    OnDeviceChanged();
                }
            }
            // 特に処理を行わない
            return IntPtr.Zero;
        }

        /// <summary>
        /// デバイスやリソースの状態が変わったときに呼ばれます。
        /// 
        /// ※ 派生したキーボードは、適宜Overrideしても良い
        /// </summary>
        protected virtual void OnDeviceChanged()
        {
            // 基本的には、何もしない
        }

        /// <summary>ウィンドウが閉じる直前に発生します。</summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Undoes the three registrations made in OnSourceInitialized, through the client's own
            // method names, before the base closing logic runs.
            EyeGazeClient.Instance.RomoveClickModeOverrider(this);
            EyeGazeClient.Instance.RomovEyeGazeClickable(this);
            EyeGazeClient.Instance.RomoveExpandDataProvider(this);
            // The base handler runs after the eye-gaze registrations are removed. If a handler
            // cancels the close, the window stays open but is no longer registered.
            base.OnClosing(e);
        }

        /// <summary>カナ入力を使用しているかどうかを取得、設定します。</summary>
        public bool UseKanaKeyboard
        {
            // Returns the stored flag only.
            get { return m_useKanaKeyboard; }
            set
            {
                // The hook runs only on an actual change, so setting the same value again does not
                // re-render captions.
                if (m_useKanaKeyboard != value)
                {
                    // The field is updated before the hook runs, so an override reading
                    // UseKanaKeyboard sees the new value.
                    m_useKanaKeyboard = value;
                    OnUseKanaKeyboardChanged();
                }
            }
        }

        /// <summary>
        /// カナ入力を使用しているかどうかが変更されたときに発生します。
        ///
        /// ※ キーのキャプションを表示する文言に影響するので変更する必要がある。
        /// </summary>
        protected virtual void OnUseKanaKeyboardChanged()
        {
        }

        /// <summary>
        /// アルファベットのキー配列情報を設定する
        /// Normal:0
        /// GB:1
        /// Dvorak:2
        /// DvorakGB:3
        /// </summary>
        public virtual void SetAlphabetKeyboardLayout(int layout)
        {
        }

        /// <summary>
        /// [元に戻す]キーを送信します。
        /// </summary>
        public void SendUndoKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Every shortcut method follows one pattern. It releases each latched modifier (Alt,
            // Shift, Ctrl, Win), presses Ctrl, taps the letter, releases Ctrl only if Ctrl was not
            // latched, and then presses Alt, Shift and Win again. For example, with Shift|Ctrl
            // latched the stream is Shift up, Ctrl up, Ctrl down, Z down, Z up, Shift down. The
            // latch field itself is never written, so it still matches the keys that end up held.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // Alt is released first so that the target sees a plain Ctrl+Z and not Ctrl+Alt+Z.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released for the same reason; otherwise the target would see
            // Ctrl+Shift+Z.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // Ctrl is released even when latched and pressed again just below. This gives the
            // target a fresh Ctrl press for the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // Presses Ctrl for the shortcut.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps Z while Ctrl is held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.Z, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Z is released before Ctrl, so the press is a complete tap.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.Z, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // A latched Ctrl stays down after the shortcut, which matches the latch; otherwise it
            // is released.
            if ((backupState & ModifierKeyStates.CtrlMask) == 0)
            {
                // Releases the Ctrl that was pressed only for the shortcut.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again, because the latch still says it is held.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again for the same reason.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again last. Ctrl needs no restore, because it was never released
                // when latched.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // All events go out as one batch, so nothing from the user can fall between the
            // release and the restore.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// [やり直し]キーを送信します。
        /// </summary>
        public void SendRedoKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Same release, shortcut and restore pattern as SendUndoKey, with Y as the shortcut
            // letter.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // A latched Alt is released before the shortcut.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released before the shortcut.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Ctrl is released before the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // Presses Ctrl for the shortcut.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps Y while Ctrl is held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.Y, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Releases Y while Ctrl is still held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.Y, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // A latched Ctrl is left down after the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) == 0)
            {
                // Releases the Ctrl that was pressed only for the shortcut.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // Sends the whole redo sequence as one batch.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// [選択部分をコピー]キーを送信します。
        /// </summary>
        public void SendCopyKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Same pattern as SendUndoKey, with C as the letter.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // A latched Alt is released before the shortcut.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released before the shortcut.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Ctrl is released before the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // Presses Ctrl for the shortcut.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps C while Ctrl is held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.C, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Releases C while Ctrl is still held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.C, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // A latched Ctrl is left down after the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) == 0)
            {
                // Releases the Ctrl that was pressed only for the shortcut.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // Sends the whole copy sequence as one batch.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// [全てコピー]キーを送信します。
        /// </summary>
        public void SendAllCopyKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Sends Ctrl+A and then Ctrl+C under a single Ctrl press, with the same modifier
            // release and restore as SendUndoKey.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // A latched Alt is released before the shortcut.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released before the shortcut.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Ctrl is released before the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // One Ctrl press covers both letters that follow.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps A first, which selects everything.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.A, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.A, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // Taps C next, while Ctrl is still held from before the A tap.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.C, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.C, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // A latched Ctrl is left down after the two shortcuts.
            if ((backupState & ModifierKeyStates.CtrlMask) == 0)
            {
                // Releases the Ctrl that was pressed only for the shortcuts.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // Sends the whole select-and-copy sequence as one batch.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// [選択部分を切り取り]キーを送信します。
        /// </summary>
        public void SendCutKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Same pattern as SendUndoKey, with X as the letter.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // A latched Alt is released before the shortcut.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released before the shortcut.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Ctrl is released before the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // Presses Ctrl for the shortcut.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps X while Ctrl is held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.X, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Releases X while Ctrl is still held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.X, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // A latched Ctrl is left down after the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) == 0)
            {
                // Releases the Ctrl that was pressed only for the shortcut.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // Sends the whole cut sequence as one batch.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// [全て切り取りキー]を送信します。
        /// </summary>
        public void SendAllCutKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Sends Ctrl+A and then Ctrl+X under a single Ctrl press, with the same modifier
            // release and restore as SendUndoKey.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // A latched Alt is released before the shortcut.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released before the shortcut.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Ctrl is released before the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // One Ctrl press covers both letters that follow.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps A first, which selects everything.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.A, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.A, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // Taps X while Ctrl is still held from the select.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.X, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.X, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // A latched Ctrl is left down after the two shortcuts.
            if ((backupState & ModifierKeyStates.CtrlMask) == 0)
            {
                // Releases the Ctrl that was pressed only for the shortcuts.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // Sends the whole select-and-cut sequence as one batch.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// [全て削除]キーを送信します。
        /// </summary>
        public void SendAllDeleteKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Unlike the other shortcuts, Ctrl is released unconditionally before Delete, so the
            // target gets a plain Delete and not Ctrl+Delete. The restore block then presses Ctrl
            // again only if it was latched.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // A latched Alt is released before the shortcut.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released before the shortcut.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Ctrl is released before the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // Ctrl＋Aからの、Deleteキー
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps A while Ctrl is held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.A, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Releases A while Ctrl is still held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.A, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // Releases Ctrl before Delete whatever the latch says.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // Taps Delete with no modifier held, which clears the selection just made.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.Delete, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Releases Delete.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.Delete, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                // Because Ctrl was released above even when latched, it must be pressed again
                // here. The other shortcut methods skip this step.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // Sends the select-and-delete sequence as one batch.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// [貼り付け]キーを送信します。
        /// </summary>
        public void SendPasteKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Same pattern as SendUndoKey, with V as the letter.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // A latched Alt is released before the shortcut.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released before the shortcut.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Ctrl is released before the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // Presses Ctrl for the shortcut.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps V while Ctrl is held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.V, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Releases V while Ctrl is still held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.V, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // A latched Ctrl is left down after the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) == 0)
            {
                // Releases the Ctrl that was pressed only for the shortcut.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // Sends the whole paste sequence as one batch.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// [選択部分を全て選択]キーを送信します。
        /// </summary>
        public void SendSelectAllKey()
        {
            // 現在押しているかもしれない修飾キーの[状態のリセット]が必要と考える
            ModifierKeyStates backupState = ModifierKeyState;
            // Same pattern as SendUndoKey, with A as the letter and nothing after the select.
            var op = new List<Tuple<Key, Win32Imports.KEYEVENTF>>();
            // A latched Alt is released before the shortcut.
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Shift is released before the shortcut.
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Ctrl is released before the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // A latched Win key is released before the shortcut.
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // Presses Ctrl for the shortcut.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Taps A while Ctrl is held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.A, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            // Releases A while Ctrl is still held.
            op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.A, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            // A latched Ctrl is left down after the shortcut.
            if ((backupState & ModifierKeyStates.CtrlMask) == 0)
            {
                // Releases the Ctrl that was pressed only for the shortcut.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftCtrl, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY | Win32Imports.KEYEVENTF.KEYEVENTF_KEYUP));
            }
            // 押されていた修飾キーの状態を元に戻す
            if ((backupState & ModifierKeyStates.AltMask) != 0)
            {
                // Presses Alt again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftAlt, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.ShiftMask) != 0)
            {
                // Presses Shift again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LeftShift, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            if ((backupState & ModifierKeyStates.WinMask) != 0)
            {
                // Presses Win again to match the latch.
                op.Add(new Tuple<Key, Win32Imports.KEYEVENTF>(Key.LWin, Win32Imports.KEYEVENTF.KEYEVENTF_EXTENDEDKEY));
            }
            // Sends the whole select-all sequence as one batch.
            MiscHelper.SendKeyInput(op);
        }

        /// <summary>
        /// アルファベットキーによる入力を表示しているかどうかを取得します。
        /// </summary>
        protected bool IsKeyboardVisible
        {
            get
            {
                // Reflects only the normal-use flag, not the settings flag. InternalCanClick
                // depends on this, so a keyboard shown only for settings does not accept gaze
                // clicks.
                return m_isKeyboardVisible;
            }
        }

        /// <summary>
        /// 設定中によりキーボードが表示中である（前面）かどうかを取得します。
        /// </summary>
        public bool SettingKeyboard
        {
            get
            {
                // True between ShowKeyboardOnStartSetting and HideKeyboardOnEndSetting, whatever
                // the normal-use flag says.
                return m_isKeyboardVisibleUnderSetting;
            }
        }

        /// <summary>
        /// キーボードを通常用途のために表示します。
        /// </summary>
        public void ShowKeyboard()
        {
            // The two flags are independent, and the window stays up while either is set. For
            // example, calling ShowKeyboardOnStartSetting and then HideKeyboard leaves the
            // keyboard visible.
            m_isKeyboardVisible = true;
            // Recomputes visibility from both flags.
            UpdateKeyboardVisibility();
        }

        /// <summary>
        /// キーボードを通常用途のために非表示にします。
        /// </summary>
        public void HideKeyboard()
        {
            // Clears only the normal-use flag. The settings flag can still keep the window
            // visible.
            m_isKeyboardVisible = false;
            // Recomputes visibility from both flags.
            UpdateKeyboardVisibility();
        }

        /// <summary>
        /// キーボードを設定用にキーボードを表示します。
        /// </summary>
        public void ShowKeyboardOnStartSetting()
        {
            // Sets only the settings flag, so the window shows even if the normal-use flag is off.
            m_isKeyboardVisibleUnderSetting = true;
            // Recomputes visibility from both flags.
            UpdateKeyboardVisibility();
        }

        /// <summary>
        /// キーボードを設定終了のために非表示にします。
        /// </summary>
        public void HideKeyboardOnEndSetting()
        {
            // Clears only the settings flag. A keyboard also shown for normal use stays up.
            m_isKeyboardVisibleUnderSetting = false;
            // Recomputes visibility from both flags.
            UpdateKeyboardVisibility();
        }

        /// <summary>
        /// キーボードの表示状態を更新します。
        /// </summary>
        private void UpdateKeyboardVisibility()
        {
            // The window is visible when either flag is set.
            if (m_isKeyboardVisible || m_isKeyboardVisibleUnderSetting)
            {
                // Assumes Content is a FrameworkElement; its Visibility, not the window's, marks
                // whether the keyboard is currently shown.
                var root = (FrameworkElement)this.Content;
                // Placement runs only when the root goes from not visible to visible. Repeated
                // Show calls while the keyboard is already up leave its position alone.
                if (root.Visibility != System.Windows.Visibility.Visible)
                {
                    // Reads the fit options once, before either fit call rewrites the bounds.
                    bool isFitToWorkAreaWidth = KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaWidth;
                    // Reads the height option at the same moment, so a later settings change
                    // cannot affect this pass halfway through.
                    bool isFitToWorkAreaHeight = KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaHeight;
                    // The layout setting is stored as an integer and cast to the enum here.
                    var layout = (KeyboardAutoLayout)KeyboardLayoutSettingManager.Instance.KeyboardAutoLayout;
                    if (isFitToWorkAreaWidth)
                    {
                        // Takes the full work-area width at the saved Y position.
                        FitToWorkAreaWidth();
                    }
                    if (isFitToWorkAreaHeight)
                    {
                        // Takes the full work-area height at the saved X position. When both fits
                        // are on, the keyboard ends up covering the whole work area.
                        FitToWorkAreaHeight();
                    }

                    // Auto layout depends on where the last gaze click landed. Any layout value
                    // other than the five handled here leaves the position unchanged.
                    if (layout == KeyboardAutoLayout.Auto)
                    {
                        // With no recorded click yet, the Auto layout keeps the current position.
                        if (EyeGazeClient.Instance.LastClickPoint != null)
                        {
                            // カーソルから遠いほうに表示する
                            var p = new Point(this.Left, this.Top);
                            // The click point is in device pixels and is converted to WPF units,
                            // so it can be compared with WorkArea and Width.
                            var mousePosition = MiscHelper.TransformFromDevice(EyeGazeClient.Instance.LastClickPoint.Value);
                            // The work area excludes the taskbar, so the keyboard lands beside it
                            // rather than under it.
                            var clientBound = SystemParameters.WorkArea;
                            // The keyboard goes to the half away from the click. For example, in a
                            // 1920-wide work area a click at X = 300 is left of 960, so the
                            // keyboard moves to X = 1920 − Width. A click at exactly the midpoint
                            // sends the keyboard left.
                            if (mousePosition.X < clientBound.Left + clientBound.Width / 2)
                            {
                                // The click was in the left half, so the keyboard is pushed
                                // against the right edge.
                                p.X = clientBound.Right - this.Width;
                            }
                            else
                            {
                                // The click was in the right half or on the midpoint, so the
                                // keyboard is pushed against the left edge.
                                p.X = clientBound.Left;
                            }
                            // The same rule applies vertically: a click in the top half sends the
                            // keyboard to the bottom edge.
                            if (mousePosition.Y < clientBound.Top + clientBound.Height / 2)
                            {
                                // The click was in the top half, so the keyboard is pushed against
                                // the bottom edge.
                                p.Y = clientBound.Bottom - this.Height;
                            }
                            else
                            {
                                // The click was in the bottom half or on the midpoint, so the
                                // keyboard is pushed against the top edge.
                                p.Y = clientBound.Top;
                            }
                            // Goes through SetWindowBounds, so the chosen corner is clamped and
                            // also saved as the stored position.
                            SetWindowPosition(p);
                        }
                    }
                    else if (layout == KeyboardAutoLayout.WorkAreaTop)
                    {
                        // The edge layouts pin one coordinate and keep the other from the current
                        // position.
                        var clientBound = SystemParameters.WorkArea;
                        // Pins the keyboard to the top of the work area; Left stays as it is.
                        SetWindowPosition(new Point(Left, clientBound.Top));
                    }
                    else if (layout == KeyboardAutoLayout.WorkAreaBottom)
                    {
                        var clientBound = SystemParameters.WorkArea;
                        // Pins the keyboard to the bottom edge, computed from the current height.
                        SetWindowPosition(new Point(Left, clientBound.Bottom - this.Height));
                    }
                    else if (layout == KeyboardAutoLayout.WorkAreaLeft)
                    {
                        var clientBound = SystemParameters.WorkArea;
                        // Pins the keyboard to the left edge; Top stays as it is.
                        SetWindowPosition(new Point(clientBound.Left, Top));
                    }
                    else if (layout == KeyboardAutoLayout.WorkAreaRight)
                    {
                        var clientBound = SystemParameters.WorkArea;
                        // Pins the keyboard to the right edge, computed from the current width.
                        SetWindowPosition(new Point(clientBound.Right - this.Width, Top));
                    }
                    ((FrameworkElement)this.Content).Visibility = System.Windows.Visibility.Visible;
                    // The root content is made visible just before this, and then the window
                    // itself is shown.
                    this.Visibility = System.Windows.Visibility.Visible;
                    // このコードが必要な理由がわからないんだけどね…
                    this.Width -= 1;
                    // Restores the width lowered just above, so the net width is unchanged. The
                    // two lines must stay together or the keyboard ends one unit narrower.
                    this.Width += 1;
                    // Asserts topmost again after showing, with the same no-move, no-resize,
                    // no-activate flags used at creation.
                    Win32Imports.SetWindowPos(new WindowInteropHelper(this).Handle,
                                              Win32Imports.HWND_TOPMOST, 0, 0, 0, 0,
                                              (uint)(Win32Imports.SetWindowPosFlags.IgnoreResize | Win32Imports.SetWindowPosFlags.IgnoreMove | Win32Imports.SetWindowPosFlags.DoNotActivate));
                    // Lets a derived keyboard bring its modifier display in line with the latch
                    // before the view-change hook runs.
                    UpdateModifireKeyStates();
                    // Runs only on the hidden-to-visible transition.
                    OnVisibilityChanged();
                }
            }
            else
            {
                ((FrameworkElement)this.Content).Visibility = System.Windows.Visibility.Collapsed;
                // Hides the window after collapsing its content.
                this.Visibility = System.Windows.Visibility.Collapsed;
                // While hidden, the bounds are reloaded from settings, so the next show starts
                // from the saved position rather than from wherever the Auto layout last put the
                // keyboard.
                this.UpdateToCurrentSetting();
                // The hide branch has no transition check, so this hook runs on every hide
                // request, even if the keyboard was already hidden.
                OnVisibilityChanged();
            }
        }

        /// <summary>
        /// 表示状態が変更されたときの処理を行います。
        ///
        /// ※ キーボードの表示状態は、UpdateKeyboardVisibility で実施しています。
        /// </summary>
        protected virtual void OnVisibilityChanged()
        {
        }

        /// <summary>
        /// ワークエリアの端のにウインドウを移動します。
        /// </summary>
        public void MoveToWorkAreaNearestEdge()
        {
            // Moves the keyboard only along its short axis, and only to the nearer edge of the
            // work area.
            var client = SystemParameters.WorkArea;
            // A square window counts as landscape and moves up or down.
            if (this.Width >= this.Height)
            {
                // 横長 => 上下
                if (this.Top - client.Top < client.Bottom - (this.Top + this.Height))
                {
                    // The gap above is smaller, so the keyboard is snapped to the top. For
                    // example, in a work area from 0 to 1040, a window with Top = 700 and Height =
                    // 300 has a gap of 700 above and 40 below, so it goes to the bottom instead.
                    Top = client.Top;
                }
                else
                {
                    // Equal gaps also land here at the bottom, because the comparison is strict.
                    // In the example, Top becomes 1040 − 300 = 740.
                    Top = client.Bottom - this.Height;
                }
            }
            else
            {
                // 縦長 => 左右
                if (this.Left - client.Left < client.Right - (this.Left + this.Width))
                {
                    // A portrait window moves sideways; it is snapped to the left when the left
                    // gap is smaller.
                    Left = client.Left;
                }
                else
                {
                    // Otherwise the window goes against the right edge, which includes the case of
                    // equal gaps. Top and Left are set directly, not through SetWindowBounds, so
                    // the saved position is not updated.
                    Left = client.Right - this.Width;
                }
            }
        }
        /// <summary>
        /// Goes back to the saved (or default) bounds. This also rewrites the saved bounds through
        /// SetWindowBounds.
        /// </summary>
        public void ResetPosition()
        {
            this.UpdateToCurrentSetting();
        }

        /// <summary>
        /// 編集ウィンドウが表示される場所のおおよその領域を返します。
        /// </summary>
        public Rect GetEditWindowLayoutArea()
        {
            // Compares the four bands of the work area that lie outside the keyboard and returns
            // the biggest one.
            var client = SystemParameters.WorkArea;

            // キーボード上
            var topArea = new Rect(
                client.Left,
                client.Top,
                client.Width,
                Math.Max(0, this.Top - client.Top));
            // The band's area is used to compare it with the other three.
            var topAreaSize = topArea.Width * topArea.Height;

            // The band below the keyboard also spans the full width, from the keyboard's bottom
            // edge to the work area's bottom.
            var bottomArea = new Rect(
                client.Left,
                this.Top + this.Height,
                client.Width,
                Math.Max(0, client.Bottom - (this.Top + this.Height)));
            // Area of the band below the keyboard.
            var bottomAreaSize = bottomArea.Width * bottomArea.Height;

            // The side bands span the full work-area height, so they overlap the top and bottom
            // bands in the corners.
            var leftArea = new Rect(
                client.Left,
                client.Top,
                Math.Max(0, this.Left - client.Left),
                client.Height);
            // Area of the band to the left of the keyboard.
            var leftAreaSize = leftArea.Width * leftArea.Height;

            // The band to the right starts at the keyboard's right edge and runs to the work
            // area's right edge.
            var rightArea = new Rect(
                this.Left + this.Width,
                client.Top,
                Math.Max(0, client.Right - (this.Left + this.Width)),
                client.Height);
            // Area of the band to the right of the keyboard.
            var rightAreaSize = rightArea.Width * rightArea.Height;

            // 一番広いところを返す
            var layoutArea = topArea;
            // Ties keep the earlier band in the order top, bottom, left, right, because each
            // comparison is strict. For example, a full-width keyboard at Top = 700, Height = 340
            // in a 1920×1040 work area gives top = 1,344,000, with the other bands 0, so the top
            // band wins.
            var maxSize = topAreaSize;
            // The band below replaces the top band only if it is strictly larger.
            if (maxSize < bottomAreaSize)
            {
                // The band below becomes the candidate.
                layoutArea = bottomArea;
                // Its area becomes the size to beat.
                maxSize = bottomAreaSize;
            }
            // The left band must be strictly larger than the best so far.
            if (maxSize < leftAreaSize)
            {
                // The left band becomes the candidate.
                layoutArea = leftArea;
                // Its area becomes the size to beat.
                maxSize = leftAreaSize;
            }
            // The right band is checked last.
            if (maxSize < rightAreaSize)
            {
                // The right band becomes the candidate.
                layoutArea = rightArea;
                // Its area becomes the size to beat.
                maxSize = rightAreaSize;
            }
            // When all four areas are zero, the result is the zero-height top band at the work
            // area's top edge.
            return layoutArea;
        }

        /// <summary>
        /// 移動モードに入ります。
        /// </summary>
        public void EnterWindowMoveMode()
        {
            // Does nothing until a derived class has called SetWindowMoveModePanel.
            if (m_moveModePanel != null)
            {
                // While this panel is visible, OverrideClickMode asks the gaze client for drags
                // instead of clicks.
                m_moveModePanel.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 移動モードを終了します。
        /// </summary>
        public void ExitWindowMoveMode()
        {
            // Does nothing until a panel has been registered.
            if (m_moveModePanel != null)
            {
                // Hiding the panel returns gaze input to plain clicks.
                m_moveModePanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// キーボードが位置を変更したときに発生します。
        /// </summary>
        public event EventHandler WindowMoved;

        /// <summary>
        /// WindowMovedイベントを発生させます。
        /// </summary>
        private void OnWindowMoved()
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot leave the invoke running on a null delegate.
            EventHandler handler = WindowMoved;
            if (handler != null)
            {
                // Raised after a drag ends, with this window as sender.
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// キーボードの位置変更を行うコントロールを登録します。
        /// </summary>
        /// <param name="moveModePanel">キーボードの位置変更を行うコントロール。</param>
        protected void SetWindowMoveModePanel(FrameworkElement moveModePanel)
        {
            // The panel is stored only. The derived class wires the three MoveModePanel_* handlers
            // to it.
            m_moveModePanel = moveModePanel;
        }

        /// <summary>
        /// 移動ボタンのMouseLeftButtonDownイベントに登録するイベントハンドラです。
        /// </summary>
        protected void MoveModePanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the move panel the handler is attached to.
            var button = (FrameworkElement)sender;
            // Capturing the mouse keeps move events coming to the panel even when the cursor runs
            // ahead of the window.
            button.CaptureMouse();
            // Stored in screen coordinates, because the panel's own coordinates shift as the
            // window moves.
            m_moveModeStartMousePosition = button.PointToScreen(e.GetPosition(button));
            // The window's top-left at the moment of the press. Each later move is measured from
            // this point.
            m_moveModeStartWindowPosition = new Point(Left, Top);
            // Marks the press as handled so keys under the panel do not also react to it.
            e.Handled = true;
        }

        /// <summary>
        /// 移動ボタンのMouseMoveイベントに登録するイベントハンドラです。
        /// </summary>
        protected void MoveModePanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves with no capture, and moves before a press, only mark the event handled.
            var button = (FrameworkElement)sender;
            // A move counts as part of a drag only while the press has the mouse captured.
            if (button.IsMouseCaptured)
            {
                // The current cursor position in screen coordinates, for comparison with the
                // stored start.
                var mousePosition = button.PointToScreen(e.GetPosition(button));
                // The drag starts only after the cursor passes the system's minimum drag distance
                // on either axis. Once started, it continues until the button is released.
                if (!m_windowMoving)
                {
                    // 最小移動距離に達したか
                    if (Math.Abs(mousePosition.X - m_moveModeStartMousePosition.X) > SystemParameters.MinimumHorizontalDragDistance
                        || Math.Abs(mousePosition.Y - m_moveModeStartMousePosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // The flag latches; later moves skip the distance check.
                        m_windowMoving = true;
                    }
                }
                // Before the threshold is passed, the window stays where it is.
                if (m_windowMoving)
                {
                    // The new position is the start position plus the cursor's offset. For
                    // example, a window starting at (100, 500) with the press at (150, 520) and
                    // the cursor now at (190, 480) moves to (140, 460).
                    var p = new Point(
                        m_moveModeStartWindowPosition.X + mousePosition.X - m_moveModeStartMousePosition.X,
                        m_moveModeStartWindowPosition.Y + mousePosition.Y - m_moveModeStartMousePosition.Y);
                    // 補正ロジックと、プレビュー位置の表示で厄介が起こらないように
                    // 位置の補正はSetWindowPositionメソッドによる
                    SetWindowPosition(p);
                }
            }
            // Every move over the panel is marked handled, whether or not it moved the window.
            e.Handled = true;
        }

        /// <summary>
        /// 移動ボタンのMouseLeftButtonUpイベントに登録するイベントハンドラです。
        /// </summary>
        protected void MoveModePanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The sender is the move panel.
            var button = (FrameworkElement)sender;
            // A release without an earlier captured press only resets the drag flag.
            if (button.IsMouseCaptured)
            {
                // Releases the capture taken on the press.
                button.ReleaseMouseCapture();
                // Hides the panel itself, which ends move mode just as ExitWindowMoveMode would.
                button.Visibility = Visibility.Collapsed;
                // Raised on every captured release, including a press and release that never
                // passed the drag threshold.
                OnWindowMoved();
            }
            // Cleared in every case so that the next press starts with the threshold check again.
            m_windowMoving = false;
            // Marks the release as handled so keys under the panel do not react to it.
            e.Handled = true;
        }

        /// <summary>最小ウィットウのサイズを取得する。</summary>
        protected virtual System.Windows.Size MinWindowSize
        {
            // A zero size means no minimum. SetWindowBounds uses this as the lower bound for both
            // sides, and a derived keyboard can override it.
            get { return new Size(0, 0); }
        }

        /// <summary>ウィンドウの場所を設定します。</summary>
        public void SetWindowPosition(Point position)
        {
            // Keeps the current size and only moves the window, subject to the same clamping and
            // edge rules.
            SetWindowBounds(position, new System.Windows.Size(this.Width, this.Height));
        }

        /// <summary>ウィンドウのサイズを設定します。</summary>
        public void SetWindowSize(Size size)
        {
            // Pairs the new size with the saved position, not with the current Left and Top. These
            // differ after MoveToWorkAreaNearestEdge, which moves the window without saving.
            SetWindowBounds(KeyboardLayoutSettingManager.Instance.KeyboardPos, size);
        }

        /// <summary>ウィンドウの幅を作業領域の半分にする</summary>
        public void ResetWidth()
        {
            // Half the work area, e.g. 1920 → 960, at the current height.
            var workArea = SystemParameters.WorkArea;
            // Applies the new width through SetWindowSize, so it pairs with the saved position.
            SetWindowSize(new Size(workArea.Width / 2, this.Height));
        }

        /// <summary>ウィンドウの高さを作業領域の半分にする</summary>
        public void ResetHeight()
        {
            // Half the work area's height, at the current width.
            var workArea = SystemParameters.WorkArea;
            // Applies the new height through SetWindowSize.
            SetWindowSize(new Size(this.Width, workArea.Height / 2));
        }

        /// <summary>ウィンドウの表示設定を、左端から右端にあわせる。</summary>
        public void FitToWorkAreaWidth()
        {
            // Spans the full width of the work area and keeps the saved Y and the current height.
            var workArea = SystemParameters.WorkArea;
            // Applies the full-width bounds, which also saves them.
            SetWindowBounds(new Point(workArea.X, KeyboardLayoutSettingManager.Instance.KeyboardPos.Y), new Size(workArea.Width, this.Height));
        }

        /// <summary>ウィンドウの表示設定を、上端から下端にあわせる。</summary>
        public void FitToWorkAreaHeight()
        {
            // Spans the full height of the work area and keeps the saved X and the current width.
            var workArea = SystemParameters.WorkArea;
            // Applies the full-height bounds, which also saves them.
            SetWindowBounds(new Point(KeyboardLayoutSettingManager.Instance.KeyboardPos.X, workArea.Y), new Size(this.Width, workArea.Height));
        }

        /// <summary>ウィンドウの場所とサイズを設定します。</summary>
        public void SetWindowBounds(Point position, Size size)
        {
            // The one place where bounds are clamped, adjusted for the layout edges, saved and
            // applied. Every other sizing and positioning path in the class except
            // MoveToWorkAreaNearestEdge ends here.
            var clientBound = SystemParameters.WorkArea;
            // The size is capped at the work area first and then raised to the minimum, so a
            // minimum larger than the work area wins.
            size.Width = Math.Max(MinWindowSize.Width, Math.Min(clientBound.Width, size.Width));
            // The height follows the same rule: capped at the work area, then raised to the
            // minimum.
            size.Height = Math.Max(MinWindowSize.Height, Math.Min(clientBound.Height, size.Height));
            // Pushes the window inside the left and top edges first.
            position.X = Math.Max(clientBound.Left, position.X);
            // The top is raised to the work area's top in the same way.
            position.Y = Math.Max(clientBound.Top, position.Y);
            // Then the window is shifted back if its right edge overflows. For example, in a work
            // area from 0 to 1920, X = 1500 with width 600 ends at 2100, so X becomes 1320.
            if (position.X + size.Width > clientBound.Right)
            {
                // Puts the right edge on the work area's right edge.
                position.X = clientBound.Right - size.Width;
            }
            // The same shift applies to the bottom edge.
            if (position.Y + size.Height > clientBound.Bottom)
            {
                // Puts the bottom edge on the work area's bottom edge.
                position.Y = clientBound.Bottom - size.Height;
            }
            // The edge layouts override one coordinate after clamping. Auto and any other value
            // keep the clamped position.
            var layout = (KeyboardAutoLayout)KeyboardLayoutSettingManager.Instance.KeyboardAutoLayout;
            // Applies the rule for the current layout to the clamped position.
            switch (layout)
            {
                case KeyboardAutoLayout.WorkAreaTop:
                    // The top layout always sits on the work area's top edge.
                    position.Y = clientBound.Top;
                    break;

                case KeyboardAutoLayout.WorkAreaBottom:
                    // The bottom layout's Y is derived from the clamped height.
                    position.Y = clientBound.Bottom - size.Height;
                    break;

                case KeyboardAutoLayout.WorkAreaLeft:
                    // The left layout always sits on the work area's left edge.
                    position.X = clientBound.Left;
                    break;

                case KeyboardAutoLayout.WorkAreaRight:
                    // The right layout's X is derived from the clamped width.
                    position.X = clientBound.Right - size.Width;
                    break;
            }

            // 設定情報に追加
            KeyboardLayoutSettingManager.Instance.KeyboardPos = position;
            // The clamped size is saved alongside the position.
            KeyboardLayoutSettingManager.Instance.KeyboardSize = size;
            // The position is applied before the size.
            this.Left = position.X;
            // Top follows Left.
            this.Top = position.Y;
            // The width is applied after the position.
            this.Width = size.Width;
            // The height is applied last.
            this.Height = size.Height;
        }

        /// <summary>
        /// クリック モードを提供します。
        /// </summary>
        /// <param name="button">マウスボタン。</param>
        /// <param name="clickMode">クリック モード。</param>
        /// <param name="point">クリック対象位置。</param>
        public void OverrideClickMode(ref MouseButtons button, ref ClickModes clickMode, Point point)
        {
            // Changes the button and mode only for points this keyboard accepts. Otherwise the ref
            // values pass through unchanged.
            if (CanInvokeClick(point, false))
            {
                // Without a visible move panel, gaze input becomes a plain left click.
                if (m_moveModePanel == null || m_moveModePanel.Visibility != Visibility.Visible)
                {
                    // The plain click uses the left button.
                    button = MouseButtons.Left;
                    // Clicks go to InvokeClick on the keyboard's buttons.
                    clickMode = ClickModes.Click;
                }
                else
                {
                    // In move mode the left button is still used.
                    button = MouseButtons.Left;
                    // The drag gives the panel the mouse-down, mouse-move and mouse-up sequence
                    // that the MoveModePanel_* handlers expect.
                    clickMode = ClickModes.Drag;
                }
            }
        }

        /// <summary>
        /// 何らかのクリック アクションに対応するかどうかを返します。
        /// </summary>
        /// <param name="point">クリック対象位置。</param>
        /// <param name="isScrollMode">スクロール モードかどうか。</param>
        /// <returns>何らかのクリック アクションに対応する場合 true、それ以外は false。</returns>
        public bool CanInvokeClick(Point point, bool isScrollMode)
        {
            // Routes to its own virtual, so a derived keyboard can treat "can invoke" differently
            // from "can click". The default makes the two the same.
            return InternalCanInvokeClick(point, isScrollMode);
        }

        /// <summary>
        /// 何らかのクリック アクションに対応するかどうかを返します。
        /// </summary>
        /// <param name="point">クリック対象位置。</param>
        /// <param name="isScrollMode">スクロール モードかどうか。</param>
        /// <returns>何らかのクリック アクションに対応する場合 true、それ以外は false。</returns>
        protected virtual bool InternalCanInvokeClick(Point point, bool isScrollMode)
        {
            // By default a point that can be clicked can also be invoked.
            return InternalCanClick(point, isScrollMode);
        }

        /// <summary>
        /// 何らかのクリック アクションに対応するかどうかを返します。
        /// </summary>
        /// <param name="point">クリック対象位置。</param>
        /// <param name="isScrollMode">スクロール モードかどうか。</param>
        /// <returns>何らかのクリック アクションに対応する場合 true、それ以外は false。</returns>
        public bool CanClick(Point point, bool isScrollMode)
        {
            // Routes to the same check that InternalCanInvokeClick uses by default.
            return InternalCanClick(point, isScrollMode);
        }

        /// <summary>
        /// 何らかのクリック アクションに対応するかどうかを返します。
        /// </summary>
        /// <param name="point">クリック対象位置。</param>
        /// <param name="isScrollMode">スクロール モードかどうか。</param>
        /// <returns>何らかのクリック アクションに対応する場合 true、それ以外は false。</returns>
        protected virtual bool InternalCanClick(Point point, bool isScrollMode)
        {
            // A keyboard shown only for settings never accepts gaze clicks here, because only the
            // normal-use flag is checked.
            if (IsKeyboardVisible)
            {
                // Points that miss this window are rejected before any coordinates are converted,
                // as are all points while eye input is off.
                if (!MiscHelper.HitTest(this, point)
                    || (!EyeGazeClient.Instance.IsEyeInputEnabled))
                {
                    // Rejects the point.
                    return false;
                }
                // Converts the screen point to window coordinates for the bounds check.
                var client = this.PointFromScreen(point);
                // The bounds are half-open: a point exactly on the right or bottom edge is
                // outside.
                if (0 <= client.X && client.X < this.ActualWidth
                    && 0 <= client.Y && client.Y < this.ActualHeight)
                {
                    // The point lies inside the window.
                    return true;
                }
            }
            // Also reached when the keyboard is not in normal use.
            return false;
        }

        /// <summary>
        /// フォーカスを適応する要素を取得します。
        /// </summary>
        /// <param name="point">クリック対象位置。</param>
        /// <returns>フォーカスを適応する要素。</returns>
        public IEyeGazeFocusableControl GetFocusableControl(Point point)
        {
            // Routes to the virtual version.
            return InternalGetFocusableControl(point);
        }

        /// <summary>
        /// フォーカスを適応する要素を取得します。
        /// </summary>
        /// <param name="point">クリック対象位置。</param>
        /// <returns>フォーカスを適応する要素。</returns>
        protected virtual IEyeGazeFocusableControl InternalGetFocusableControl(Point point)
        {
            // Returns null for points off the window or while eye input is off.
            if (!MiscHelper.HitTest(this, point)
                || (!EyeGazeClient.Instance.IsEyeInputEnabled))
            {
                // No focusable control for this point.
                return null;
            }
            // The hit test needs window coordinates.
            var client = this.PointFromScreen(point);
            FrameworkElement hitElement = null;
            // The filter skips hidden or collapsed elements together with their children, so keys
            // of an inactive layer are never hit. Non-UI visuals are walked through.
            VisualTreeHelper.HitTest(
                this,
                visual => (!(visual is UIElement))
                           || (((UIElement)visual).Visibility == Visibility.Visible)
                           ? HitTestFilterBehavior.Continue
                           : HitTestFilterBehavior.ContinueSkipSelfAndChildren,
                result =>
                {
                    // A hit on any part of a key's template is walked up to the nearest
                    // ButtonBase, and the first match stops the test.
                    var target = MiscHelper.FindVisualParent<ButtonBase>(result.VisualHit);
                    if (target != null)
                    {
                        hitElement = target;
                        return HitTestResultBehavior.Stop;
                    }
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(client));
            // The found button is returned only if it implements IEyeGazeFocusableControl;
            // otherwise the result is null.
            return hitElement as IEyeGazeFocusableControl;
        }

        /// <summary>
        /// クリック動作を行います。
        /// </summary>
        /// <param name="button">マウスボタン。</param>
        /// <param name="clickMode">クリック モード。</param>
        /// <param name="point">クリック対象位置。</param>
        public void InvokeClick(MouseButtons button, ClickModes clickMode, Point point)
        {
            // No visibility or eye-input check is made here; callers are expected to have asked
            // CanInvokeClick first.
            var client = this.PointFromScreen(point);
            FrameworkElement hitElement = null;
            // Finds the topmost visible ButtonBase under the point, in the same way as
            // InternalGetFocusableControl.
            VisualTreeHelper.HitTest(
                this,
                visual => (!(visual is UIElement))
                           || (((UIElement)visual).Visibility == Visibility.Visible)
                           ? HitTestFilterBehavior.Continue
                           : HitTestFilterBehavior.ContinueSkipSelfAndChildren,
                result =>
                {
                    // Walks up from the hit visual to the nearest ButtonBase.
                    var target = MiscHelper.FindVisualParent<ButtonBase>(result.VisualHit);
                    if (target != null)
                    {
                        hitElement = target;
                        return HitTestResultBehavior.Stop;
                    }
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(client));
            // hitElement may be null when no key is under the point. The overload below then does
            // nothing, because null matches neither type test.
            InvokeClick(hitElement);
        }

        /// <summary>
        /// クリック動作を行います。
        /// </summary>
        /// <param name="clickElement">クリック対象の要素。</param>
        protected virtual void InvokeClick(FrameworkElement clickElement)
        {
            // Only Button and CheckBox react. Other ButtonBase types, such as RadioButton, are
            // found by the hit test but not clicked.
            if (clickElement is Button)
            {
                // Raises the routed Click event on the button, so handlers attached to Click run.
                clickElement.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                // Eye-gaze buttons also get their own notification after the routed event.
                if (clickElement is EyeGazeButton)
                {
                    ((EyeGazeButton)clickElement).OnEyeGezeClick();
                }
            }
            else if (clickElement is CheckBox)
            {
                // The check box's state is changed directly instead of through a click event.
                var checkBox = (CheckBox)clickElement;
                // The cycle is true → null on a three-state box (false otherwise), false → true,
                // and null → false.
                if (checkBox.IsChecked != null)
                {
                    // The box is currently checked.
                    if (checkBox.IsChecked.Value)
                    {
                        // A three-state box moves from checked to indeterminate.
                        if (checkBox.IsThreeState)
                        {
                            // Sets the indeterminate state.
                            checkBox.IsChecked = null;
                        }
                        else
                        {
                            // A two-state box moves from checked to unchecked.
                            checkBox.IsChecked = false;
                        }
                    }
                    else
                    {
                        // An unchecked box becomes checked.
                        checkBox.IsChecked = true;
                    }
                }
                else
                {
                    // An indeterminate box becomes unchecked.
                    checkBox.IsChecked = false;
                }
                // The eye-gaze notification follows the state change.
                if (clickElement is EyeGazeCheckBox)
                {
                    ((EyeGazeCheckBox)clickElement).OnEyeGezeClick();
                }
            }
        }

        /// <summary>
        /// 拡大ビューの表示指示を受けるかどうかを返します。
        /// </summary>
        /// <param name="point">クリック対象位置。</param>
        /// <returns>拡大ビューの表示指示を受ける場合 true、それ以外は false。</returns>
        public virtual bool CanExpand(Point point)
        {
            // Needs both the expand setting and a hit on this window. Unlike InternalCanClick,
            // neither the visibility flags nor the eye-input state are checked.
            return Settings.Default.ExpandKeyboard
                   && MiscHelper.HitTest(this, point);
        }

        /// <summary>
        /// 拡大データを取得します。
        /// </summary>
        protected ExpandData ExpandData { get; private set; }

        /// <summary>
        /// 拡大データを取得します。
        /// </summary>
        /// <param name="point">クリック対象位置。</param>
        /// <returns>拡大データ。</returns>
        public virtual ExpandData ProvideExpandData(Point point)
        {
            // Any exception while building the view is logged and turned into a null result.
            try
            {
                // Stays null when the point lies inside the window's hit area but outside its
                // bounds, or when no key is under it.
                ExpandData result = null;
                // Returning here skips the assignment below, so ExpandData keeps its previous
                // value for points off the window.
                if (!MiscHelper.HitTest(this, point))
                {
                    // Returns null for a point off the window.
                    return result;
                }

                // Window coordinates for the bounds check and the hit test.
                var client = this.PointFromScreen(point);
                // Uses the same half-open bounds check as InternalCanClick.
                if (0 <= client.X && client.X < this.ActualWidth
                    && 0 <= client.Y && client.Y < this.ActualHeight)
                {
                    FrameworkElement hitElement = null;
                    // Finds the topmost visible ButtonBase under the point, with the same filter
                    // as the other hit tests.
                    VisualTreeHelper.HitTest(
                        this,
                        visual => (!(visual is UIElement))
                                   || (((UIElement)visual).Visibility == Visibility.Visible)
                                   ? HitTestFilterBehavior.Continue
                                   : HitTestFilterBehavior.ContinueSkipSelfAndChildren,
                        hitResult =>
                        {
                            // Walks up from the hit visual to the nearest ButtonBase.
                            var target = MiscHelper.FindVisualParent<ButtonBase>(hitResult.VisualHit);
                            if (target != null)
                            {
                                hitElement = target;
                                return HitTestResultBehavior.Stop;
                            }
                            return HitTestResultBehavior.Continue;
                        },
                        new PointHitTestParameters(client));
                    // With no key under the point, result stays null and is stored as null.
                    if (hitElement != null)
                    {
                        // A derived keyboard can mark keys that dismiss the expand view. The
                        // returned Cancel data is not stored in ExpandData.
                        if (IsExpandCancelElement(hitElement))
                        {
                            // The cancel data carries no view.
                            result = new ExpandData()
                            {
                                Cancel = true,
                            };
                            return result;
                        }

                        // Gets the group of keys to magnify together; falls back to the hit key
                        // alone.
                        var expandElements = GetExpandElementsCore(hitElement);
                        // Maps each clone back to its original key, so actions in the expand view
                        // can be sent to the real key.
                        var elementDictionary = new Dictionary<FrameworkElement, FrameworkElement>();
                        // Starts empty and becomes the union of the group's screen rectangles, in
                        // device pixels.
                        var rect = System.Windows.Rect.Empty;
                        // Starts at the hit key's own origin and only moves toward negative
                        // values. It ends as the top-left of the group relative to the hit key.
                        var topLeftPoint = new Point(0, 0);
                        // Holds the clones at their positions relative to the hit key.
                        var expandPanel = new Canvas();
                        // Each key in the group gets its own clone on the panel.
                        foreach (var element in expandElements)
                        {
                            // Keys hidden themselves, or inside a hidden ancestor, get no clone
                            // and do not widen the rectangle.
                            if (!IsElementVisible(element))
                            {
                                // Skips the hidden key.
                                continue;
                            }
                            // Bounds of the key relative to the hit key. A key to the left of or
                            // above the hit key gets negative coordinates.
                            var transformedBounds = element.TransformToVisual(hitElement).TransformBounds(new System.Windows.Rect(new Point(0, 0), element.RenderSize));
                            // Tracks the leftmost offset within the group.
                            topLeftPoint.X = Math.Min(topLeftPoint.X, transformedBounds.X);
                            // Tracks the topmost offset within the group.
                            topLeftPoint.Y = Math.Min(topLeftPoint.Y, transformedBounds.Y);
                            // The key's top-left in screen device pixels.
                            var screenPosition = element.PointToScreen(new Point(0, 0));
                            // The key's size in device pixels, so that it matches the screen
                            // position when the union is built.
                            var deviceSize = MiscHelper.TransformToDevice(new Point(element.ActualWidth, element.ActualHeight));
                            // Rect.Empty holds infinite coordinates, so the first visible key has
                            // to start the union instead of being merged into it.
                            if (rect == System.Windows.Rect.Empty)
                            {
                                // The first visible key's own rectangle starts the union.
                                rect = new System.Windows.Rect(screenPosition, new System.Windows.Size(deviceSize.X, deviceSize.Y));
                            }
                            else
                            {
                                // Grows the union to the left and up, and then to the right and
                                // down. For example, a union at X 100, width 50 and a key at X 80,
                                // width 40 becomes X 80, width 70; the right edge stays at 150.
                                if (screenPosition.X < rect.X)
                                {
                                    // The width grows by the distance the left edge moves, which
                                    // keeps the right edge in place.
                                    rect.Width += rect.X - screenPosition.X;
                                    // Moves the left edge to the key's left edge.
                                    rect.X = screenPosition.X;
                                }
                                // Extends the union upward in the same way.
                                if (screenPosition.Y < rect.Y)
                                {
                                    // The height grows by the distance the top edge moves.
                                    rect.Height += rect.Y - screenPosition.Y;
                                    // Moves the top edge to the key's top edge.
                                    rect.Y = screenPosition.Y;
                                }
                                // Moves the right edge out to the key's right edge.
                                if (screenPosition.X + deviceSize.X > rect.Right)
                                {
                                    // The width is measured from the union's left edge to the
                                    // key's right edge.
                                    rect.Width = screenPosition.X + deviceSize.X - rect.X;
                                }
                                // Moves the bottom edge down to the key's bottom edge.
                                if (screenPosition.Y + deviceSize.Y > rect.Bottom)
                                {
                                    // The height is measured from the union's top edge to the
                                    // key's bottom edge.
                                    rect.Height = screenPosition.Y + deviceSize.Y - rect.Y;
                                }
                            }
                            // The eye-gaze types are tested before the plain ones, so an element
                            // matching both takes the eye-gaze branch.
                            FrameworkElement clonedElement = null;
                            if (element is EyeGazeButton)
                            {
                                // Eye-gaze buttons keep their background through the overridable
                                // background getter.
                                var target = (EyeGazeButton)element;
                                // The clone gets a copy of the content and the chosen background.
                                clonedElement = new EyeGazeButton()
                                {
                                    Content = CloneContent(target.Content),
                                    Background = this.GetExpandKeyElementBackground(target)
                                };
                            }
                            else if (element is Button)
                            {
                                // Plain buttons copy only their content.
                                var target = (Button)element;
                                // The clone gets a copy of the content.
                                clonedElement = new Button()
                                {
                                    Content = CloneContent(target.Content)
                                };
                            }
                            else if (element is EyeGazeRadioButton)
                            {
                                // Radio buttons copy their checked state, including indeterminate.
                                var target = (EyeGazeRadioButton)element;
                                // The clone gets the state and a copy of the content.
                                clonedElement = new EyeGazeRadioButton()
                                {
                                    IsChecked = target.IsChecked,
                                    IsThreeState = target.IsThreeState,
                                    Content = CloneContent(target.Content)
                                };
                            }
                            else if (element is RadioButton)
                            {
                                // Plain radio buttons copy the same state.
                                var target = (RadioButton)element;
                                // The clone gets the state and a copy of the content.
                                clonedElement = new RadioButton()
                                {
                                    IsChecked = target.IsChecked,
                                    IsThreeState = target.IsThreeState,
                                    Content = CloneContent(target.Content)
                                };
                            }
                            else if (element is EyeGazeCheckBox)
                            {
                                // Eye-gaze check boxes copy their state and also their background.
                                var target = (EyeGazeCheckBox)element;
                                // The clone gets the state, the background and a copy of the
                                // content.
                                clonedElement = new EyeGazeCheckBox()
                                {
                                    IsChecked = target.IsChecked,
                                    IsThreeState = target.IsThreeState,
                                    Background = this.GetExpandKeyElementBackground(target),
                                    Content = CloneContent(target.Content)
                                };
                            }
                            else if (element is CheckBox)
                            {
                                // Plain check boxes copy their state only.
                                var target = (CheckBox)element;
                                // The clone gets the state and a copy of the content.
                                clonedElement = new CheckBox()
                                {
                                    IsChecked = target.IsChecked,
                                    IsThreeState = target.IsThreeState,
                                    Content = CloneContent(target.Content)
                                };
                            }
                            // An element of any other type leaves clonedElement null. This line
                            // then throws, and the catch below logs the error and returns null.
                            clonedElement.DataContext = element.DataContext;
                            // Uses the overridable style lookup; by default this is the original
                            // key's style.
                            clonedElement.Style = this.GetExpandKeyElementStyle(element);
                            // The clone is fixed to the key's rendered size, not its declared
                            // size.
                            clonedElement.Width = element.ActualWidth;
                            clonedElement.Height = element.ActualHeight;
                            // Keeps the original's text alignment on the clone.
                            TextBlock.SetTextAlignment(clonedElement, TextBlock.GetTextAlignment(element));
                            // Places the clone at its offset from the hit key. The panel's own
                            // offset below shifts negative offsets into view.
                            Canvas.SetLeft(clonedElement, transformedBounds.Left);
                            // The vertical offset is applied the same way.
                            Canvas.SetTop(clonedElement, transformedBounds.Top);
                            // A derived keyboard can attach handlers here; DisposeExpandData
                            // removes them again.
                            this.SetExpandElementEventHandler(clonedElement);
                            // Adds the clone to the panel.
                            expandPanel.Children.Add(clonedElement);
                            // Records which real key each clone stands for.
                            elementDictionary[clonedElement] = element;
                        }
                        // The union is converted back to WPF units to size the canvases.
                        var expandSize = MiscHelper.TransformFromDevice(new Point(rect.Width, rect.Height));
                        // Shifting by minus the group's top-left moves the leftmost and topmost
                        // clones to zero.
                        Canvas.SetLeft(expandPanel, -topLeftPoint.X);
                        // The vertical shift follows the same rule.
                        Canvas.SetTop(expandPanel, -topLeftPoint.Y);
                        // The panel takes the group's width in WPF units.
                        expandPanel.Width = expandSize.X;
                        // The panel takes the group's height in WPF units.
                        expandPanel.Height = expandSize.Y;
                        // The nesting is Viewbox, then canvas, then expandPanel. DisposeExpandData
                        // relies on exactly this shape.
                        var canvas = new Canvas();
                        // The outer canvas holds the panel.
                        canvas.Children.Add(expandPanel);
                        // The outer canvas has the same size as the panel.
                        canvas.Width = expandSize.X;
                        canvas.Height = expandSize.Y;
                        // The Viewbox scales the fixed-size canvas to whatever size the expand
                        // view is given.
                        var expandView = new Viewbox();
                        // The canvas becomes the Viewbox's only child.
                        expandView.Child = canvas;
                        // Builds the data returned to the gaze client.
                        result = new ExpandData();
                        // The magnification comes from the gaze client's own rate.
                        result.Rate = EyeGazeClient.Instance.ExpandRate;
                        // Screen bounds in device pixels, covering every visible key in the group.
                        result.ScreenBounds = rect;
                        // The view the gaze client displays.
                        result.ExpandViewElement = expandView;
                        // The zoom centers on the middle of the hit key, in screen coordinates.
                        result.ExpandCenter = hitElement.PointToScreen(new Point(hitElement.ActualWidth / 2d, hitElement.ActualHeight / 2d));
                        // Marks the data as holding controls that can take gaze focus.
                        result.IsEyeGazeFocusableData = true;
                        // Lets the client map clones back to the real keys.
                        result.ExpandElementDictionary = elementDictionary;
                        // Names this window as the source, so the data can be handed back for
                        // disposal.
                        result.Provider = this;
                    }
                }
                // Stored for derived classes, including a null result for a point inside the hit
                // area with no key under it.
                this.ExpandData = result;
                // Returns the new expand data, or null.
                return result;
            }
            catch (Exception ex)
            {
                // The exception is logged as a warning only; ExpandData is left as it was.
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }
            // Reached only after an exception has been logged.
            return null;
        }

        /// <summary>
        /// 拡大データを破棄します。
        /// </summary>
        /// <param name="data">拡大データ。</param>
        public virtual void DisposeExpandData(ExpandData data)
        {
            // Assumes the Viewbox, canvas and expandPanel nesting built in ProvideExpandData; data
            // of any other shape makes this cast throw.
            var canvas = (Canvas)((Canvas)((Viewbox)data.ExpandViewElement).Child).Children[0];
            // Each clone on the panel has its handlers removed.
            foreach (var expandElement in canvas.Children)
            {
                // Skips children that are not FrameworkElements.
                if (expandElement is FrameworkElement)
                {
                    // Undoes what SetExpandElementEventHandler attached.
                    RemoveExpandElementEventHandler((FrameworkElement)expandElement);
                }
            }
            // Cleared whatever data was passed in, even if it is not the stored instance.
            this.ExpandData = null;
        }

        /// <summary>
        /// 拡大キー要素にイベントハンドラを登録します。
        /// </summary>
        /// <param name="expandElement">拡大キー要素。</param>
        protected virtual void SetExpandElementEventHandler(FrameworkElement expandElement)
        {
        }

        /// <summary>
        /// 拡大キー要素からイベントハンドラを削除します。
        /// </summary>
        /// <param name="expandElement">拡大キー要素。</param>
        protected virtual void RemoveExpandElementEventHandler(FrameworkElement expandElement)
        {
        }

        /// <summary>
        /// 拡大キー要素の背景の塗り分けを取得します。
        /// </summary>
        /// <param name="buttonBase">拡大キー要素。</param>
        /// <returns>背景の塗り分け</returns>
        protected virtual System.Windows.Media.Brush GetExpandKeyElementBackground(ButtonBase buttonBase)
        {
            // By default the clone shows the same brush object as the original key.
            return buttonBase.Background;
        }

        /// <summary>
        /// 拡大キー要素のスタイルを取得します。
        /// </summary>
        /// <param name="buttonElement">拡大キー要素。</param>
        /// <returns>拡大キー要素のスタイル。</returns>
        protected virtual Style GetExpandKeyElementStyle(FrameworkElement buttonElement)
        {
            // By default the clone uses the same Style object as the original.
            return buttonElement.Style;
        }

        /// <summary>
        /// コンテンツをクローンします。
        /// </summary>
        /// <param name="content">クローン元のコンテンツ。</param>
        /// <returns>クローンしたコンテンツ。</returns>
        private object CloneContent(object content)
        {
            // Non-visual content such as a string is returned as is and shared with the original.
            // A UIElement can have only one parent, so visual content must be rebuilt.
            if (!(content is UIElement))
            {
                // Returns the shared content unchanged.
                return content;
            }
            // Stays null for any UIElement type not listed below.
            object newContent = null;
            if (content is Image)
            {
                // Images share their Source with the original and copy its visibility.
                var image = (Image)content;
                // Builds the new Image.
                newContent = new Image()
                {
                    Source = image.Source,
                    Visibility = image.Visibility
                };
            }
            else if (content is TextBlock)
            {
                // Text blocks copy their text and a fixed set of appearance properties.
                var target = (TextBlock)content;
                // Builds the new TextBlock; other properties of the original are not carried over.
                newContent = new TextBlock()
                {
                    Text = target.Text,
                    Foreground = target.Foreground,
                    FontWeight = target.FontWeight,
                    Effect = target.Effect,
                    Visibility = target.Visibility
                };
            }
            else if (content is Grid)
            {
                // Only the children are copied; row and column definitions are not.
                var target = (Grid)content;
                // A new, empty Grid receives the copies.
                var clonedPanel = new Grid();
                // Each child is cloned recursively.
                foreach (var child in target.Children)
                {
                    // Recursion rebuilds the nested visuals.
                    clonedPanel.Children.Add((UIElement)CloneContent(child));
                }
                // Returns the rebuilt Grid.
                newContent = clonedPanel;
            }
            else if (content is Canvas)
            {
                // Canvases copy their declared size as well as their children.
                var target = (Canvas)content;
                // Builds the new Canvas with the original's declared size.
                var clonedPanel = new Canvas()
                {
                    Width = target.Width,
                    Height = target.Height
                };
                // Each child is cloned recursively.
                foreach (var child in target.Children)
                {
                    // Recursion rebuilds the nested visuals.
                    clonedPanel.Children.Add((UIElement)CloneContent(child));
                }
                // Returns the rebuilt Canvas.
                newContent = clonedPanel;
            }
            else if (content is Rectangle)
            {
                // Rectangles copy their size, stroke and fill.
                var source = (Rectangle)content;
                // Builds the new Rectangle.
                var rectangle = new Rectangle()
                {
                    Width = source.Width,
                    Height = source.Height,
                    StrokeThickness = source.StrokeThickness,
                    Stroke = source.Stroke,
                    Fill = source.Fill
                };
                // Copies the Canvas.Left position so the shape keeps its place when its parent is
                // a Canvas.
                Canvas.SetLeft(rectangle, Canvas.GetLeft(source));
                // Copies the Canvas.Top position in the same way.
                Canvas.SetTop(rectangle, Canvas.GetTop(source));
                // Returns the new Rectangle.
                newContent = rectangle;
            }
            else if (content is Path)
            {
                // Paths share their geometry with the original.
                var source = (Path)content;
                // Builds the new Path.
                var path = new Path()
                {
                    Data = source.Data,
                    StrokeThickness = source.StrokeThickness,
                    Stroke = source.Stroke,
                    Fill = source.Fill
                };
                // Copies the Canvas.Left position in the same way as for rectangles.
                Canvas.SetLeft(path, Canvas.GetLeft(source));
                // Copies the Canvas.Top position.
                Canvas.SetTop(path, Canvas.GetTop(source));
                // Returns the new Path.
                newContent = path;
            }
            // Null for a UIElement of any other type.
            return newContent;
        }

        /// <summary>
        /// 拡大ビューの表示指示を解除させる要素かどうかを返します。
        /// </summary>
        /// <param name="element">UI要素。</param>
        /// <returns>拡大ビューの表示指示を解除させる要素の場合 true、それ以外は false。</returns>
        protected virtual bool IsExpandCancelElement(FrameworkElement element)
        {
            // By default no key cancels the expand view.
            return false;
        }

        /// <summary>
        /// 拡大する要素を返します。
        /// </summary>
        /// <param name="element">拡大する要素。</param>
        private FrameworkElement[] GetExpandElementsCore(FrameworkElement element)
        {
            // Lets a derived keyboard name the group of keys to magnify around the hit key.
            FrameworkElement[] result = this.GetExpandElements(element);
            // Null or empty falls back to the hit key alone, so the expand view is never built
            // from an empty group.
            if (result == null || result.Length <= 0)
            {
                // The hit key alone becomes the group.
                result = new FrameworkElement[] { element };
            }
            // Returns a group with at least one key.
            return result;
        }

        /// <summary>
        /// 拡大する要素を返します。
        /// </summary>
        /// <param name="element">拡大する要素。</param>
        protected virtual FrameworkElement[] GetExpandElements(FrameworkElement element)
        {
            // By default only the hit key is magnified.
            return new FrameworkElement[] { element };
        }

        /// <summary>
        /// 可視かどうかを返します。
        /// </summary>
        /// <param name="element">UI要素。</param>
        /// <returns>可視 : true、それ以外 : false。</returns>
        private bool IsElementVisible(FrameworkElement element)
        {
            // Walks from the element up its visual parents.
            DependencyObject target = element;
            // The walk ends at the root, whose parent is null.
            while (target != null)
            {
                // Parents that are not UIElements are passed over.
                var uiElement = target as UIElement;
                // Only UIElements carry a Visibility to check.
                if (uiElement != null)
                {
                    // Any Hidden or Collapsed level makes the element count as invisible, even if
                    // its own Visibility is Visible.
                    if (uiElement.Visibility != Visibility.Visible)
                    {
                        // A hidden level was found.
                        return false;
                    }
                }
                // Moves one level up the visual tree.
                target = VisualTreeHelper.GetParent(target);
            }
            // Every level was Visible.
            return true;
        }

        /// <summary>
        /// 日本語の１文字の入力に対して必要なキーストロークを保持するディクショナリオです。
        /// </summary>
        protected Dictionary<string, Tuple<Key[], Key[]>> JapaneseCharKeyDictionary
        {
            get
            {
                // Returns the shared static table, so changes through this property affect every
                // keyboard. Item1 is the romaji sequence (か is K, A; ん is N, N). Item2 is the
                // kana-layout sequence, where small kana add a leading RightShift, voiced kana add
                // Oem3 and semi-voiced kana add Oem4. For "！" and "？", Item2 wraps the shifted key
                // in OemEnlw presses.
                return s_japaneseCharKeyDictionary;
            }
        }

        /// <summary>
        /// スキャン開始前の準備処理を行う
        /// </summary>
        internal void InitializeScan()
        {
            // 現在押下済みの要素を破棄
            m_scanKeyElement = null;
        }

        /// <summary>
        /// スキャナが、キーの列の移動を通知するメソッドです。
        /// </summary>
        /// <param name="scanX">「左右移動」する「横方向」の絶対位置。</param>
        internal void OnScanKeyColumn(double scanX)
        {
        }

        /// <summary>
        /// スキャナが、キーの[上下左右移動]を通知するメソッドです。
        /// </summary>
        /// <param name="scanPoint">「上下左右」に移動したカーソルの絶対位置。</param>
        internal void OnScanKey(Point scanPoint)
        {
        }

        /// <summary>
        /// 長押しスキャンのモードを取得します。
        /// </summary>
        /// <param name="scanPoint">スキャン位置。</param>
        /// <returns>長押しスキャンのモード。</returns>
        internal ScanRepeatInputModes GetKeyScanRepeatInputMode(Point scanPoint)
        {
            // Routes to the virtual that a derived keyboard can override.
            return GetKeyScanRepeatInputModeCore(scanPoint);
        }

        /// <summary>
        /// キーボードのみが知る長押しスキャンのモードを取得します。
        /// </summary>
        /// <param name="scanPoint">スキャン位置。</param>
        /// <returns>長押しスキャンのモード。</returns>
        protected virtual ScanRepeatInputModes GetKeyScanRepeatInputModeCore(Point scanPoint)
        {
            // By default the keyboard reports the Executing repeat mode for every scan position.
            return ScanRepeatInputModes.Executing;
        }

        /// <summary>ネガティブスキャンで最終行に移動する指示をキーボードが受領して良いかどうか</summary>
        /// <remarks>ネガティブスキャンに対するキーボードの同意ともいえる</remarks>
        internal bool GetKeysCanAutoRestartScanValueAt(Point scanPoint)
        {
            // Routes to the overridable check.
            return GetKeysCanAutoRestartScanValueAtCore(scanPoint);
        }

        /// <summary>
        /// ネガティブスキャンに対するキーボードの同意メソッド
        ///
        /// ※ 5キーで検索中やメニューが表示後などに
        ///    キーの入力を受け付けてはいけないが
        ///    スキャンして最初にもどってしまうことが起こるため用意
        /// </summary>
        protected virtual bool GetKeysCanAutoRestartScanValueAtCore(Point scanPoint)
        {
            // By default the keyboard refuses the move to the last row.
            return false;
        }

        /// <summary>
        /// 指定位置のKeyElementを返す
        /// </summary>
        /// <param name="x">横方向の絶対位置。</param>
        /// <returns>キー要素。</returns>
        private FrameworkElement GetKeyElement(double x)
        {
            // A derived keyboard supplies the panel; without one, no key can be found by column.
            var keyLayoutPanel = this.GetKeyLayoutPanel();
            if (keyLayoutPanel == null)
                return null;

            // Takes the panel's top-left corner in screen coordinates and replaces only X, so the
            // probe lands on the panel's top edge at the given column.
            var currPos = keyLayoutPanel.PointToScreen(new Point(0, 0));
            // The column's screen X replaces the panel's left edge.
            currPos.X = x;

            // Looks up the key at the probe point.
            var target = this.GetKeyElement(currPos);
            // Returns the key found, or falls through to null.
            if (target != null)
                return target;
            return null;
        }

        /// <summary>
        /// 指定位置のKeyElementを返す
        /// </summary>
        /// <param name="point">絶対位置。</param>
        /// <returns>キー要素。</returns>
        protected FrameworkElement GetKeyElement(Point point)
        {
            // No visibility, bounds or eye-input check is made; only the hit test below decides.
            var client = this.PointFromScreen(point);
            FrameworkElement hitElement = null;
            // Same filter and ButtonBase walk-up as the other hit tests; the topmost visible key
            // wins.
            VisualTreeHelper.HitTest(
                this,
                visual => (!(visual is UIElement)) || (((UIElement)visual).Visibility == Visibility.Visible) ?
                    HitTestFilterBehavior.Continue : HitTestFilterBehavior.ContinueSkipSelfAndChildren,
                result =>
                {
                    // Walks up from the hit visual to the nearest ButtonBase.
                    var target = MiscHelper.FindVisualParent<ButtonBase>(result.VisualHit);
                    if (target != null)
                    {
                        hitElement = target;
                        return HitTestResultBehavior.Stop;
                    }
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(client));
            // Null when no ButtonBase lies under the point.
            return hitElement;
        }

        /// <summary>
        /// The base keyboard has no key layout panel, so column lookups through
        /// GetKeyElement(double) return null unless a derived class overrides this.
        /// </summary>
        protected virtual FrameworkElement GetKeyLayoutPanel()
        {
            return null;
        }

        /// <summary>
        /// 1つのキー要素に対して音声読み上げを行う
        /// </summary>
        /// <param name="keyElement">キー要素。</param>
        internal virtual void SpeakKey(FrameworkElement keyElement)
        {
        }
    }
}
