/*
 * Runs the custom keyboard window's non-layout setup and teardown, and the helpers for switching
 * layouts and loading key images. InitializeExtension creates a 50 ms switch and game pad timer,
 * starts the eye gaze and shortcut services, routes click and toggle events from the layout grid,
 * and subscribes to editor saves. Loaded shows the saved keyboard, and Closing releases everything
 * and saves settings. Key images arrive on a loader thread and are marshalled to the dispatcher.
 * m_imageKeyButtonDictionary lists the keys that share each file, so one load serves them all, and
 * m_imageDictionary caches the finished images.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Bririvia.Common;
using Bririvia.Data;
using Bririvia.Data.Keyboard;
using Bririvia.Game;
using Bririvia.Keyboard.Ipc;
using Bririvia.Keyboard.Properties;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// キーボード表示の補助と、ウィンドウの開始・終了処理
    /// </summary>
    public partial class CustomKeyboardWindow
    {
        /// <summary>
        /// 外部スイッチとゲームパッドの確認間隔 (ミリ秒)
        /// </summary>
        private const double OuterSwitchCheckInterval = 50;

        /// <summary>
        /// キーボード以外の機能を開始し、閉じるときの終了処理を登録します。
        /// </summary>
        private void InitializeExtension()
        {
            // The timer is created but not started here, and with no SynchronizingObject its
            // Elapsed handler runs on a thread-pool thread.
            m_outerSwitchCheckTimer = new System.Timers.Timer(OuterSwitchCheckInterval);
            m_outerSwitchCheckTimer.Elapsed += OuterSwitchCheckTimer_Elapsed;
            // USB IO ボードを開き、確認タイマーの状態を決める
            OnDeviceChanged();

            // Closing undoes these in reverse order: shortcut keys first, then the recorder, then
            // the client.
            InitializeEyeGazeClient();
            InitializeEyeGazeRecorder();
            RegisterShortcutKey();
            SetWindowMoveModePanel(MoveModePanel);
            // 設定・最小化・校正・レイアウト切り替えキーと、クリックで再生する動画キー
            KeyLayoutGrid.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(KeyButton_Click));
            // Checked and Unchecked bubble from every toggle key inside the grid to one shared
            // handler, so keys built later need no handler of their own.
            KeyLayoutGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(LayoutChangeToggleButton_CheckedChanged));
            KeyLayoutGrid.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(LayoutChangeToggleButton_CheckedChanged));

            // Raised with the name of the keyboard the editor saved; the handler reloads only when
            // that name is the one shown.
            ApplicationIpcService.Instance.KeyboardSaved += ApplicationIpcService_KeyboardSaved;
            // Showing the keyboard waits for Loaded, after the window's visual tree exists.
            Loaded += CustomKeyboardWindow_Loaded;
            Closing += CustomKeyboardWindow_Closing;
        }

        private void CustomKeyboardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 保存された配置でキーボードを表示する
            UpdateToCurrentSetting();
            ShowKeyboard();
        }

        private void CustomKeyboardWindow_Closing(object sender, CancelEventArgs e)
        {
            // Set before any teardown, so code that checks m_closing treats the window as closing
            // while services are released.
            m_closing = true;
            // Stopping the timer first keeps new ticks from polling the USB board after it is
            // closed below.
            m_outerSwitchCheckTimer.Stop();
            UnregisterShortcutKey();
            UninitializeEyeGazeRecorder();
            UninitializeEyeGazeClient();
            UnregisterRepeatCombos();
            UninitializeGameClient();
            // Null when no USB IO board was opened.
            if (m_usbIoClient != null)
            {
                m_usbIoClient.Close();
                m_usbIoClient = null;
            }
            m_imageLoader.Dispose();
            m_movieImageLoader.Dispose();

            // Layout and application settings are saved last, after every service has been
            // released.
            KeyboardLayoutSettingManager.Instance.Save();
            Settings.Default.Save();
        }

        /// <summary>
        /// エディターが表示中のキーボードを保存した場合、読み込み直します。
        /// </summary>
        private void ApplicationIpcService_KeyboardSaved(string name)
        {
            // Case is ignored under the current culture, so a saved "pad1" matches a selected
            // "Pad1" and triggers a reload.
            if (string.Compare(name, Settings.Default.SelectedGamePad, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                ChangeKeyboard(Settings.Default.SelectedGamePad);
            }
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// 共有状態の Shift / Ctrl / Alt / Win から修飾キーの状態を作ります。
        /// </summary>
        private ModifierKeyStates GetModifierKeyStates()
        {
            // Each held key ORs in its mask; for example, Shift plus Ctrl gives ShiftMask |
            // CtrlMask, and nothing held gives None.
            var states = CustomKeyboardStates.Instance;
            var modifierKeyStates = ModifierKeyStates.None;
            if (states.ShiftKeyState)
            {
                modifierKeyStates |= ModifierKeyStates.ShiftMask;
            }
            if (states.CtrlKeyState)
            {
                modifierKeyStates |= ModifierKeyStates.CtrlMask;
            }
            if (states.AltKeyState)
            {
                modifierKeyStates |= ModifierKeyStates.AltMask;
            }
            if (states.WinKeyState)
            {
                modifierKeyStates |= ModifierKeyStates.WinMask;
            }
            return modifierKeyStates;
        }

        /// <summary>
        /// 読み込みスレッドから呼ばれます。画像をその画像を使うキーに設定します。
        /// </summary>
        private void ImageLoader_ImageLoaded(object sender, ImageLoadedEventArgs e)
        {
            // BeginInvoke queues the work without blocking the loader thread, so the dictionaries
            // and key images are changed on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                List<KeyButton> keys;
                // 別のキーボードを読み込んだ後に届いた画像は使わない
                if (e.Image != null && m_imageKeyButtonDictionary.TryGetValue(e.Path, out keys))
                {
                    // Caching lets keys added later for the same path get the image at once in
                    // LoadKeyButtonImageAsync.
                    m_imageDictionary[e.Path] = e.Image;
                    foreach (var key in keys)
                    {
                        ((IImageTextKey)key).Image = e.Image;
                    }
                }
            }));
        }

        /// <summary>
        /// キーの画像を読み込みます。読み込み済みの画像はそのまま使います。
        /// </summary>
        private void LoadKeyButtonImageAsync(string displayFile, KeyButton key, Size size)
        {
            List<KeyButton> keys;
            // Only the first request for a file starts a load, sized for that key; later keys with
            // the same file join the list. Three keys showing one file cause one load, and all
            // three get the image when it arrives.
            if (!m_imageKeyButtonDictionary.TryGetValue(displayFile, out keys))
            {
                keys = new List<KeyButton>();
                m_imageKeyButtonDictionary[displayFile] = keys;
                LoadKeyImageAsync((IImageTextKey)key, size);
            }
            keys.Add(key);

            // An already cached image is set at once instead of waiting for a load.
            BitmapSource image;
            if (m_imageDictionary.TryGetValue(displayFile, out image))
            {
                ((IImageTextKey)key).Image = image;
            }
        }

        /// <summary>
        /// 画像は ImageLoader で、動画はその最初の画面を MovieImageLoader で読み込みます。
        /// </summary>
        private void LoadKeyImageAsync(IImageTextKey key, Size size)
        {
            // Any type other than Image goes to the movie loader, which yields the movie's first
            // frame.
            if (key.DisplayFileType == FileTypes.Image)
            {
                m_imageLoader.LoadImageAsync(key.DisplayFile, size);
            }
            else
            {
                m_movieImageLoader.LoadImageAsync(key.DisplayFile, size);
            }
        }

        /// <summary>
        /// 表示するキーレイアウトを切り替えます。
        /// </summary>
        private void ChangeKeyLayout(KeyLayout keyLayout)
        {
            if (m_currentAnalogStick != null)
            {
                // 隠れるレイアウトのスティックは中立に戻す
                m_currentAnalogStick.IsChecked = false;
            }
            if (m_currentKeyLayout != null)
            {
                // Every layout has a prebuilt grid keyed by name, so switching only changes
                // visibility; the size handler is detached so the hidden grid no longer reloads
                // images.
                var currentGrid = m_keyLayoutDictionary[m_currentKeyLayout.Name];
                currentGrid.SizeChanged -= CurrentKeyLayoutGrid_SizeChanged;
                currentGrid.Visibility = Visibility.Hidden;
                CloseKeyMovieInCurrentKeyLayout();
            }
            m_currentKeyLayout = keyLayout;

            // キー領域の幅と高さの使用率。余白は左右、上下に半分ずつ
            var spaceWidth = new GridLength(keyLayout.GridSpaceWidth.Value / 2, GridUnitType.Star);
            var spaceHeight = new GridLength(keyLayout.GridSpaceHeight.Value / 2, GridUnitType.Star);
            KeyLayoutGrid.ColumnDefinitions[0].Width = spaceWidth;
            KeyLayoutGrid.ColumnDefinitions[1].Width = keyLayout.GridWidth;
            KeyLayoutGrid.ColumnDefinitions[2].Width = spaceWidth;
            KeyLayoutGrid.RowDefinitions[0].Height = spaceHeight;
            KeyLayoutGrid.RowDefinitions[1].Height = keyLayout.GridHeight;
            KeyLayoutGrid.RowDefinitions[2].Height = spaceHeight;

            var grid = m_keyLayoutDictionary[keyLayout.Name];
            grid.Visibility = Visibility.Visible;
            grid.SizeChanged += CurrentKeyLayoutGrid_SizeChanged;

            // このレイアウトに切り替えるトグルキーだけをチェック状態にする
            m_updatingLayoutChangeToggleButtonState = true;
            foreach (var buttons in m_sameLayoutChangeToggleButtonDictionary.Values.Concat(m_layoutChangeToggleButtonGroupDictionary.Values))
            {
                // Null entries in the groups are skipped.
                foreach (var button in buttons.Where(item => item != null))
                {
                    button.IsChecked = ((LayoutChangeToggleKey)button.DataContext).CheckedKeyLayout == keyLayout;
                }
            }
            m_updatingLayoutChangeToggleButtonState = false;

            PlayKeyMoviesImmediately(keyLayout);
        }

        /// <summary>
        /// 表示中のレイアウトの大きさが決まったら、画像をキーの実際の大きさで読み込み直します。
        /// </summary>
        private void CurrentKeyLayoutGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: a grid 800 px wide with 10 columns gives a key spanning 2 columns 800 / 10
            // * 2 = 160 px. Only keys whose file is already registered for loading are reloaded.
            foreach (var keyButton in m_currentKeyLayout.Keys)
            {
                var imageTextKey = keyButton as IImageTextKey;
                if (imageTextKey != null && imageTextKey.DisplayFile != null && m_imageKeyButtonDictionary.ContainsKey(imageTextKey.DisplayFile))
                {
                    LoadKeyImageAsync(imageTextKey, new Size(
                        e.NewSize.Width / m_currentKeyLayout.Columns * keyButton.ColumnSpan,
                        e.NewSize.Height / m_currentKeyLayout.Rows * keyButton.RowSpan));
                }
            }
        }

        /// <summary>
        /// 再生中の動画を停止して閉じます。
        /// </summary>
        private void CloseKeyMovieInCurrentKeyLayout()
        {
            // The list may be null before any movie has played. It is cleared so the next layout
            // starts with none, and the exclusive movie is closed as well.
            if (m_moviePlayerList != null)
            {
                foreach (var moviePlayer in m_moviePlayerList)
                {
                    CloseKeyMovie(moviePlayer);
                }
                m_moviePlayerList.Clear();
            }
            CloseExclusiveKeyMovie();
        }

        /// <summary>
        /// ゲーム操作キーを、ゲーム操作が有効なときだけ表示します。
        /// </summary>
        private void UpdateKeyButtonVisibility(bool isGameControlEnabled)
        {
            // Every layout is updated, not only the visible one, so hidden layouts are already
            // right when shown. Hidden keeps each key's space in the grid.
            foreach (var keyLayoutGrid in m_keyLayoutDictionary.Values)
            {
                foreach (var element in keyLayoutGrid.Children.OfType<FrameworkElement>())
                {
                    var key = element.DataContext;
                    // These five key types are the ones that send input to the game.
                    if (key is GameElementKey || key is GameElementToggleKey || key is GameComboKey || key is GameComboRepeatKey || key is AnalogStickKey)
                    {
                        element.Visibility = isGameControlEnabled ? Visibility.Visible : Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// キーが操作するゲーム要素をまとめて返します。
        /// </summary>
        private GameControllerElements GetOperateGameControllerElements(KeyButton keyButton)
        {
            // 要素の型はゲーム機ごとに異なるため dynamic で読む
            dynamic key = keyButton;
            // ORs every listed element together; elements A and B give A | B, and null
            // OperateElementValues gives None.
            var elements = GameControllerElements.None;
            if (key.OperateElementValues != null)
            {
                for (int i = 0; i < key.OperateElementValues.Length; i++)
                {
                    elements |= (GameControllerElements)key.OperateElementValues[i].Element;
                }
            }
            return elements;
        }
    }
}
