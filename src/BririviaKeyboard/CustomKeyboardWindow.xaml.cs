/*
 * Loads a gamepad keyboard from a saved selection and keeps a combined modifier-key state up to
 * date. The saved selection is either one of a fixed list of packaged presets or a file name in
 * the keyboard folder, and a leading '/' tells the two apart. The constructor first hooks up the
 * shared state-change handler and both image loaders. It then checks the saved selection, turns it
 * into a URI, loads that keyboard and finishes with extension setup. When the shared key-state
 * singleton reports a change to Shift, Ctrl, Alt, Win or CapsLock, the combined state is
 * recomputed into the static ModifierKeyState on the base class, unless an update flag here says
 * not to.
 */
namespace Bririvia.Keyboard
{
    using Bririvia.Common;
    using Bririvia.Data.Keyboard;
    using Bririvia.Game;
    using Bririvia.Keyboard.Common;
    using Bririvia.Keyboard.Common.EyeGaze;
    using Bririvia.Keyboard.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Timers;
    using System.ServiceModel.Channels;

    /// <summary>
    /// CustomKeyboardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomKeyboardWindow : KeyboardWindowBase, INotifyPropertyChanged, IEyeGazePointListener
    {
        /// <summary>
        /// 現在のアナログスティック
        /// </summary>
        private EyeGazeAnalogStick m_currentAnalogStick;

        /// <summary>
        /// ショートカットキーフックを設定します。
        /// </summary>
        /// <param name="keyCallback">ショートカットキーコールバック関数</param>
        /// <param name="extendedKey">拡張キー</param>
        /// <returns>成功したかどうか</returns>
        [DllImport("hook.dll")]
        private static extern bool SetShortcutKeyHook(ShortcutKeyCallback keyCallback, byte extendedKey);

        /// <summary>
        /// ショートカットキーフックを解除します。
        /// </summary>
        /// <returns>成功したかどうか</returns>
        [DllImport("hook.dll")]
        private static extern bool ReleaseShortcutKeyHook();

        /// <summary>
        /// ゲームサービスクライアント
        /// </summary>
        private LansaRiaClient m_gameServiceClient;

        /// <summary>
        /// コンボデータ辞書
        /// </summary>
        private Dictionary<GameComboKey, ComboData[]> m_comboDictionary;

        /// <summary>
        /// リピートコンボデータ辞書
        /// </summary>
        private Dictionary<GameComboRepeatKey, uint> m_repeatComboDictionary;

        /// <summary>
        /// ショートカットComboデータ辞書
        /// </summary>
        private Dictionary<KeyLayout, ComboData[][]> m_shortcutComboDictionary;

        /// <summary>
        /// ゲームパッドボタンの状態
        /// </summary>
        private uint m_gamePadButtonState;

        /// <summary>
        /// フォーカスを持つゲーム操作要素
        /// </summary>
        private FrameworkElement m_focusedGameElement;

        /// <summary>
        /// ゲーム切替ターゲット要素
        /// </summary>
        private FrameworkElement m_gameSwitchTargetElement;

        /// <summary>
        /// キー境界線非表示の場合に、キーを保存しておく辞書
        /// </summary>
        private Dictionary<KeyButton, KeyButton> m_originalKeyDictionary;

        /// <summary>
        /// 動画プレイヤーのリスト
        /// </summary>
        private List<MediaElement> m_moviePlayerList;

        /// <summary>
        /// 動画プレイヤー
        /// </summary>
        private MediaElement m_exclusiveMoviePlayer;

        /// <summary>
        /// キーの状態をリセット中かを表すフラグ
        /// </summary>
        private bool m_resettingToggleKeyState;

        /// <summary>
        /// カナ修飾キー状態のリピートボタン選択完了時にリセットするかを表すフラグ
        /// </summary>
        private bool m_resetKanaModifierKeyStateOnRepeatSelectionCompleted;

        /// <summary>
        /// 修飾キー状態のリピートボタン選択完了時にリセットするかを表すフラグ
        /// </summary>
        private bool m_resetModifierKeyStateOnRepeatSelectionCompleted;

        /// <summary>
        /// レイアウトボタン状態のリピートボタン選択完了時にリセットするかを表すフラグ
        /// </summary>
        private bool m_resetLayoutChangeToggleKeyStateOnRepeatSelectionCompleted;

        /// <summary>
        /// リピートボタン選択完了時に、修飾キー情報に応じてキーレイアウトを自動で戻せるかを表すフラグ
        /// </summary>
        private bool m_canAutoReturnKeyLayoutOnRepeatSelectionCompleted;

        /// <summary>
        /// 修飾キー状態を更新するかを表すフラグ
        /// </summary>
        private bool m_updatingModifireKeyState;

        /// <summary>
        /// キークリック音プレイヤー
        /// </summary>
        private MediaPlayer m_soundPlayer;

        /// <summary>
        /// 再生中のキー
        /// </summary>
        private KeyButton m_playingSoundKey;

        /// <summary>
        /// イメージのデータ辞書
        /// </summary>
        Dictionary<string, BitmapSource> m_imageDictionary;

        /// <summary>
        /// イメージに対応したボタン辞書
        /// </summary>
        Dictionary<string, List<KeyButton>> m_imageKeyButtonDictionary;

        /// <summary>
        /// 画像ローダー
        /// </summary>
        private ImageLoader m_imageLoader;

        /// <summary>
        /// プロパティ変更イベントハンドラー
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// キーレイアウト辞書
        /// </summary>
        Dictionary<string, Grid> m_keyLayoutDictionary;

        /// <summary>
        /// キーボード
        /// </summary>
        private CustomKeyboard m_keyboard;

        /// <summary>
        /// キーボードのURI
        /// </summary>
        private Uri m_keyboardUri;

        /// <summary>
        /// 現在のキーレイアウト
        /// </summary>
        private KeyLayout m_currentKeyLayout;

        /// <summary>
        /// カナモディファイアーを更新中かどうか
        /// </summary>
        private bool m_updatingKanaModifier;

        /// <summary>
        ///  全体レイアウトを切り替えるトグルボタン辞書。
        /// </summary>
        Dictionary<string, List<System.Windows.Controls.Primitives.ToggleButton>> m_sameLayoutChangeToggleButtonDictionary;

        /// <summary>
        /// 全体レイアウトを切り替えるトグルボタングループ辞書
        /// </summary>
        Dictionary<string, List<System.Windows.Controls.Primitives.ToggleButton>> m_layoutChangeToggleButtonGroupDictionary;

        /// <summary>
        /// レイアウト切り替えトグルボタンの状態を更新中かどうか
        /// </summary>
        private bool m_updatingLayoutChangeToggleButtonState;

        /// <summary>
        ///  外部スイッチのToggleCheckBoxがクリックされているか（更新処理かどうか）。
        /// </summary>
        private bool m_updatingOuterSwitchToggleState;

        /// <summary>
        /// 視線デバイスの操作パネルの参照チェックボックス辞書
        /// </summary>
        private Dictionary<EyeConFunctionToggleKeyTypes, EyeGazeCheckBox> m_operationPanelBindingSourceCheckBoxes;

        /// <summary>
        /// 閉じているかを表すフラグ
        /// </summary>
        private bool m_closing;

        /// <summary>
        ///  USBIO 通信用インスタンス。
        /// </summary>
        private UsbIoClient m_usbIoClient;

        /// <summary>
        /// USB I/O入力確認用タイマー
        /// </summary>
        private System.Timers.Timer m_outerSwitchCheckTimer;

        /// <summary>
        /// 外部スイッチの使用が有効かどうか。
        /// </summary>
        private bool m_isSwitchInputEnabled;

        /// <summary>
        /// 外部スイッチの確認処理が実行中かどうか。
        /// </summary>
        private int m_outerSwitchChecking = 0;

        /// <summary>
        /// USB I/Oスイッチが押されているかを表すフラグ
        /// </summary>
        private bool m_usbIoSwitchPressed;

        /// <summary>
        /// ジョイパッドボタンが押されているかを表すフラグ
        /// </summary>
        private bool m_joypadButtonPressed;

        /// <summary>
        /// ショートカットキー処理の参照変数
        /// </summary>
        private ShortcutKeyCallback m_shortcutKeyCallback;

        /// <summary>
        /// 設定ウィンドウ
        /// </summary>
        SettingWindow m_settingWindow;

        /// <summary>
        /// 操作が無効になる前の視線入力の有効状態
        /// </summary>
        private bool m_isEyeInputEnabledBeforeOperationDisabled;

        /// <summary>
        /// 最小化ウィンドウ。
        /// </summary>
        MinimizeWindow m_minimizeWindow;

        /// <summary>
        /// 最小化中かどうか。
        /// </summary>
        private bool m_minimized;

        /// <summary>
        /// 表示しているウィンドウ（本ウィンドウに重ねられる子ウィンドウ）のオーナーウィンドウ辞書。
        /// </summary>
        private Dictionary<Window, Window> m_ownerWindowDictionary;

        /// <summary>
        /// プリセットキーボード
        /// </summary>
        public static PresetKeyboard[] PresetKeyboards = new PresetKeyboard[] 
        { 
            new PresetKeyboard()
            {
                // Entry 0 is the fallback. CheckKeyboardSelection writes its ResourceUri into the
                // saved setting when that setting is blank or names a file that is not on disk.
                // Every ResourceUri here starts with '/', so GetKeyboardFileUri turns it into a
                // relative URI instead of a path under the keyboard folder.
                DisplayName = Properties.Resources.PresetKeyboardName1,
                ResourceUri = "/GamePad/SwitchPad.keyboard"
            },
            new PresetKeyboard()
            {
                DisplayName = Properties.Resources.PresetKeyboardName2,
                ResourceUri = "/GamePad/PS3Pad.keyboard"
            },
            new PresetKeyboard()
            {
                DisplayName = Properties.Resources.PresetKeyboardName3,
                ResourceUri = "/GamePad/PS4Pad.keyboard"
            },
            new PresetKeyboard()
            {
                DisplayName = Properties.Resources.PresetKeyboardName4,
                ResourceUri = "/GamePad/X360Pad.keyboard"
            },
            new PresetKeyboard()
            {
                DisplayName = Properties.Resources.PresetKeyboardName5,
                ResourceUri = "/GamePad/XOnePad.keyboard"
            }
        };

        /// <summary>
        /// Initializes a new instance of the CustomKeyboardWindow class
        /// </summary>
        public CustomKeyboardWindow()
        {
            // This runs first so the elements named in the markup, such as MoviePreviewElement,
            // exist before the movie loader below is given one of them.
            InitializeComponent();

            // The handler reacts only to the five modifier property names it checks. Any other
            // property change from the shared states object passes through it with no effect.
            CustomKeyboardStates.Instance.PropertyChanged += new PropertyChangedEventHandler(CustomKeyboardStates_PropertyChanged);

            m_imageLoader = new ImageLoader();
            // The image loader and the movie loader below both report to ImageLoader_ImageLoaded.
            // Still pictures and movie first frames therefore reach the keys by the same path.
            m_imageLoader.ImageLoaded += new EventHandler<ImageLoadedEventArgs>(ImageLoader_ImageLoaded);
            // Movie keys show the movie's first frame, made by this loader and handled like an image.
            m_movieImageLoader = new MovieImageLoader(MoviePreviewElement);
            m_movieImageLoader.ImageLoaded += new EventHandler<ImageLoadedEventArgs>(ImageLoader_ImageLoaded);
            // Both dictionaries compare keys ignoring case under the current culture. For example,
            // "Jump.png" and "JUMP.PNG" share one cached bitmap and one list of buttons that show
            // it.
            m_imageDictionary = new Dictionary<string, BitmapSource>(StringComparer.CurrentCultureIgnoreCase);
            m_imageKeyButtonDictionary = new Dictionary<string, List<KeyButton>>(StringComparer.CurrentCultureIgnoreCase);

            // This must run before the setting is read on the next lines. GetKeyboardFileUri reads
            // the first character, which throws on an empty string, and this check replaces a
            // blank setting first.
            CheckKeyboardSelection();

            m_originalKeyDictionary = new Dictionary<KeyButton, KeyButton>();

            // Example: "/GamePad/PS4Pad.keyboard" becomes a relative URI. "MyPad.keyboard" becomes
            // an absolute URI for MyPad.keyboard inside CustomKeyboard.GetFolderPath().
            Uri uri = GetKeyboardFileUri(Settings.Default.SelectedGamePad);

            InitializeKeyboard(uri);

            // This runs after the keyboard has been loaded from the URI above.
            InitializeExtension();
        }

        /// <summary>
        /// キーボード選択のチェックを行います。
        /// </summary>
        public static void CheckKeyboardSelection()
        {
            // IsNullOrWhiteSpace is true for null, for "" and for a value made only of spaces. All
            // three are replaced by the first preset, so the character read below always has a
            // first character to index.
            if (string.IsNullOrWhiteSpace(Settings.Default.SelectedGamePad))
            {
                Settings.Default.SelectedGamePad = PresetKeyboards[0].ResourceUri;
            }

            // A leading '/' marks a packaged resource path, and this method does not look for it
            // on disk. Any other value is taken as a file name in the keyboard folder, and only
            // those are checked for existence.
            if (Settings.Default.SelectedGamePad[0] != '/')
            {
                string filePath = GetKeyboardFilePath(Settings.Default.SelectedGamePad);

                if (!File.Exists(filePath))
                {
                    // A file that is missing is replaced by the first preset, the same value used
                    // for a blank setting.
                    Settings.Default.SelectedGamePad = PresetKeyboards[0].ResourceUri;
                }
            }
        }

        /// <summary>
        /// キーボードのファイルURIを取得します。
        /// </summary>
        /// <param name="keyboardFile">キーボードファイル</param>
        /// <returns>URI</returns>
        private Uri GetKeyboardFileUri(string keyboardFile)
        {
            // This uses the same '/' rule as CheckKeyboardSelection. The argument must not be
            // empty, because reading index 0 of "" throws IndexOutOfRangeException.
            if (keyboardFile[0] == '/')
            {
                return new Uri(keyboardFile, UriKind.Relative);
            }

            // Path.Combine returns the second argument unchanged when it is already rooted. A full
            // path stored in the setting is therefore used as it is, not joined to the keyboard
            // folder.
            return new Uri(GetKeyboardFilePath(keyboardFile), UriKind.Absolute);
        }

        /// <summary>
        /// キーボード ファイルパスを取得します。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ファイルパス</returns>
        private static string GetKeyboardFilePath(string fileName)
        {
            // The method is static so that the static CheckKeyboardSelection can use it before any
            // window exists.
            return System.IO.Path.Combine(CustomKeyboard.GetFolderPath(), fileName);
        }

        /// <summary>
        /// カスタムキーボードのステートのプロパティ変更したときに実行するイベント関数
        /// </summary>
        /// <param name="sender">CustomKeyboardState</param>
        /// <param name="e">イベント引数</param>
        private void CustomKeyboardStates_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Modifierキーの変化
            if (string.Compare(e.PropertyName, "ShiftKeyState", StringComparison.InvariantCulture) == 0 ||
                string.Compare(e.PropertyName, "CtrlKeyState", StringComparison.InvariantCulture) == 0 ||
                string.Compare(e.PropertyName, "AltKeyState", StringComparison.InvariantCulture) == 0 ||
                string.Compare(e.PropertyName, "WinKeyState", StringComparison.InvariantCulture) == 0 ||
                string.Compare(e.PropertyName, "CapsLockState", StringComparison.InvariantCulture) == 0)
            {
                // While m_updatingModifireKeyState is set, modifier notifications are ignored.
                // Code that changes several key states under that flag can then skip one recompute
                // for each property it raises. The name comparisons above are case-sensitive, so
                // "shiftKeyState" would not match.
                if (!m_updatingModifireKeyState)
                {
                    // GetModifierKeyStates builds the combined value, and it is written to the
                    // static KeyboardWindowBase.ModifierKeyState. The result is held on the base
                    // type, not on this window.
                    KeyboardWindowBase.ModifierKeyState = GetModifierKeyStates();
                }
            }
        }
    }
}
