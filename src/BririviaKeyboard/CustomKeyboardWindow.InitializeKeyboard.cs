/*
 * Builds the on-screen custom keyboard from a keyboard definition given by URI: an absolute URI is
 * read as a file path and a relative one as an application resource stream. A load failure is
 * traced and shown as an error panel, and the method returns before any layout is built. On
 * success each key layout becomes a star-sized Grid, stacked hidden inside KeyLayoutGrid. Each key
 * becomes an eye-gaze control whose type, style, bindings and handlers follow the key's data
 * class. While walking the keys, the method fills the shared dictionaries for layout grids, named
 * toggle buttons, combos and shortcut combos, and notes whether game or switch keys exist. It then
 * sets the switch and shortcut flags, starts the game client only when game keys exist, shows the
 * default or first layout, and records the URI last.
 */
using System.Linq;

namespace Bririvia.Keyboard
{
    public partial class CustomKeyboardWindow : KeyboardWindowBase, System.ComponentModel.INotifyPropertyChanged, Common.EyeGaze.IEyeGazePointListener
    {
        /// <summary>
        /// カスタムキーボードを初期化する。
        /// </summary>
        private void InitializeKeyboard(System.Uri uri)
        {
            // Runs before either load path, so the previous keyboard is closed even when the new
            // one then fails to load.
            CloseKeyboard();
            // The window's place and size are kept per keyboard, under the SelectedGamePad name.
            Bririvia.Data.KeyboardLayoutSettingManager.Instance.KeyboardNameForGaze = uri.IsAbsoluteUri ? System.IO.Path.GetFileName(uri.LocalPath) : uri.OriginalString;

            // まずファイルをロードしてみる。
            try
            {
                // Absolute URIs are read from disk through LocalPath, and relative ones are opened
                // as WPF application resources. Both branches assign m_keyboard, and an exception
                // from either one lands in the catch below.
                if (uri.IsAbsoluteUri)
                {
                    m_keyboard = Data.Keyboard.CustomKeyboard.Load(uri.LocalPath);
                }
                else
                {
                    // The using block disposes the resource stream as soon as Load returns, so
                    // Load has to finish reading it before then.
                    using (var resource = System.Windows.Application.GetResourceStream(uri).Stream)
                    {
                        m_keyboard = Data.Keyboard.CustomKeyboard.Load(resource);
                    }
                }
            }
            catch (System.Exception exception)
            {
                // The full exception text, stack trace included, goes to the trace source at Error
                // level before the UI switches to the error panel.
                ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, exception.ToString());

                // エラーメッセージだけ表示して帰る。
                KeyLayoutGrid.Visibility = System.Windows.Visibility.Hidden;
                // With the layout grid and the keyboard-change grid hidden, the error grid is the
                // only one of the three shown. The success path below sets the opposite state for
                // the layout and error grids.
                KeyboardChangeGrid.Visibility = System.Windows.Visibility.Hidden;
                KeyboardLoadErrorGrid.Visibility = System.Windows.Visibility.Visible;

                // This display name differs from KeyboardNameForGaze: for a file the extension is
                // dropped, and for a resource it is the matching preset's DisplayName rather than
                // the raw URI text.
                var keyboardName = "";
                if (uri.IsAbsoluteUri)
                {
                    keyboardName = System.IO.Path.GetFileNameWithoutExtension(uri.LocalPath);
                }
                else
                {
                    // Presets are matched on ResourceUri against the URI text, ignoring case under
                    // the current culture. With no match, keyboardName is left as initialised and
                    // the message is formatted with it as is.
                    var preset = PresetKeyboards.FirstOrDefault(item => string.Compare(item.ResourceUri, uri.OriginalString, System.StringComparison.CurrentCultureIgnoreCase) == 0);
                    if (preset != null)
                    {
                        keyboardName = preset.DisplayName;
                    }
                }
                // The resource string is the format template, keyboardName is its single argument,
                // and the current UI culture does the formatting.
                KeyboardLoadErrorMessageLabel.Content = System.String.Format(System.Globalization.CultureInfo.CurrentUICulture, Properties.Resources.KeyboardLoadErrorMessage, keyboardName);
                // On this path m_keyboard, the layout dictionaries and m_keyboardUri are not
                // assigned anywhere in this method.
                return;
            }

            // 表示を戻す。
            KeyLayoutGrid.Visibility = System.Windows.Visibility.Visible;
            KeyboardChangeGrid.Visibility = System.Windows.Visibility.Hidden;
            KeyboardLoadErrorGrid.Visibility = System.Windows.Visibility.Hidden;

            // 枠を表示するかどうか
            if (m_keyboard.ShowBorder)
            {
                // With a border, the content is inset by 10 on every side so it sits inside the
                // border. Without one, the content fills the window.
                BorderGrid.Visibility = System.Windows.Visibility.Visible;
                ContentGrid.Margin = new System.Windows.Thickness(10);
            }
            else
            {
                BorderGrid.Visibility = System.Windows.Visibility.Hidden;
                ContentGrid.Margin = new System.Windows.Thickness(0);
            }

            // The loaded keyboard becomes the window's DataContext. Its FontName is applied to the
            // window here, and layouts and keys apply their own FontName further down.
            DataContext = m_keyboard;
            SetFontFamily(this, m_keyboard.FontName);

            // キー表示用ディクショナリ
            m_keyLayoutDictionary = new System.Collections.Generic.Dictionary<string, System.Windows.Controls.Grid>();
            // Both toggle dictionaries are rebuilt on every load. Each maps a name to the toggle
            // controls collected under it across all layouts of this keyboard.
            m_sameLayoutChangeToggleButtonDictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton>>();
            m_layoutChangeToggleButtonGroupDictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton>>();
            // Any game key on any layout sets these flags, and they are read only after the loop.
            // One game key anywhere is therefore enough to start the game client.
            var existsGameElementButton = false;
            var existsSwitch = false;
            // Repeat combo keys are gathered here and handed over in one call after
            // InitializeGameClient.
            var comboRepeatKeys = new System.Collections.Generic.List<Data.Keyboard.GameComboRepeatKey>();
            foreach (var keyLayout in m_keyboard.KeyLayouts)
            {
                // レイアウトのベースになるグリッドを作る。
                var keyLayoutGrid = new System.Windows.Controls.Grid();
                // Every column and row gets one star, so cells share the layout evenly and a key's
                // span multiplies its share.
                for (var index = 0; index < keyLayout.Columns; ++index)
                {
                    keyLayoutGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                }
                for (var index = 0; index < keyLayout.Rows; ++index)
                {
                    keyLayoutGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                }
                // Tag keeps the source layout on the grid, so code holding only the grid can get
                // back to its layout data.
                keyLayoutGrid.Tag = keyLayout;
                keyLayoutGrid.Background = keyLayout.BackgroundBrush;
                // Every layout grid goes into the same cell (column 1, row 1) of KeyLayoutGrid and
                // starts hidden. The layouts are therefore stacked, and showing one is left to
                // layout switching, such as the ChangeKeyLayout call at the end.
                keyLayoutGrid.Visibility = System.Windows.Visibility.Hidden;
                System.Windows.Controls.Grid.SetColumn(keyLayoutGrid, 1);
                System.Windows.Controls.Grid.SetRow(keyLayoutGrid, 1);
                // The next line registers the grid under the layout's Name. Dictionary.Add throws
                // on a repeated name, and that throw is outside the try above, so it leaves this
                // method.
                KeyLayoutGrid.Children.Add(keyLayoutGrid);

                // CustomKeyboardとして作られたグリッドを列挙できるようにしておく。
                m_keyLayoutDictionary.Add(keyLayout.Name, keyLayoutGrid);
                // Fonts are applied in the order window, then layout, then key, each at its own
                // level.
                SetFontFamily(keyLayoutGrid, keyLayout.FontName);

                // キーのサイズをだいたい求める。
                var columnSpan = 1;
                var rowSpan = 1;
                // The largest ColumnSpan and RowSpan among the layout's keys are taken as the span
                // of a typical key. The result only sizes the preview images further down.
                foreach (var keyButton in keyLayout.Keys)
                {
                    columnSpan = System.Math.Max(keyButton.ColumnSpan, columnSpan);
                    rowSpan = System.Math.Max(keyButton.RowSpan, rowSpan);
                }
                // Clamping keeps the span within the layout. For example, a key spanning 5 columns
                // in a 4-column layout counts as 4, so 4/4 gives one key across the whole screen.
                columnSpan = System.Math.Min(keyLayout.Columns, columnSpan);
                rowSpan = System.Math.Min(keyLayout.Rows, rowSpan);
                // The divisor is an integer division done first. With a 1920 px wide screen, 12
                // columns and a largest span of 2, 12/2 = 6 and 1920/6 = 320. With 10 columns and
                // span 3, 10/3 = 3, so the width is 640. The size comes from the primary screen,
                // not from the window.
                var keyButtonSize = new System.Windows.Size(
                                        (int)(System.Windows.SystemParameters.PrimaryScreenWidth / (keyLayout.Columns / columnSpan))
                                        , (int)(System.Windows.SystemParameters.PrimaryScreenHeight / (keyLayout.Rows / rowSpan))
                                        );

                // Each game layout gets five shortcut combo slots parsed from Combo1 to Combo5,
                // keyed by the layout object itself.
                if (keyLayout is Data.Keyboard.GameKeyLayout)
                {
                    var gameKeyLayout = (keyLayout as Data.Keyboard.GameKeyLayout);

                    // コンボショートカット登録
                    if (m_shortcutComboDictionary == null)
                    {
                        // The shortcut dictionary is only created when it is null; CloseKeyboard
                        // clears it before each load, so it holds this keyboard's layouts only.
                        m_shortcutComboDictionary = new System.Collections.Generic.Dictionary<Data.Keyboard.KeyLayout, Bririvia.Game.ComboData[][]>();
                    }
                    // The layout decides which controller element enum ParseComboString parses the
                    // combo text against.
                    var keyCodeTypeEnum = gameKeyLayout.GetGameControllerElementEnumType();
                    // Slots 0 to 4 hold Combo1 to Combo5 in order. Assigning through the indexer
                    // replaces any entry already stored for the same layout object.
                    m_shortcutComboDictionary[gameKeyLayout] = new Bririvia.Game.ComboData[5][];
                    m_shortcutComboDictionary[gameKeyLayout][0] = ParseComboString(keyCodeTypeEnum, gameKeyLayout.Combo1);
                    m_shortcutComboDictionary[gameKeyLayout][1] = ParseComboString(keyCodeTypeEnum, gameKeyLayout.Combo2);
                    m_shortcutComboDictionary[gameKeyLayout][2] = ParseComboString(keyCodeTypeEnum, gameKeyLayout.Combo3);
                    m_shortcutComboDictionary[gameKeyLayout][3] = ParseComboString(keyCodeTypeEnum, gameKeyLayout.Combo4);
                    m_shortcutComboDictionary[gameKeyLayout][4] = ParseComboString(keyCodeTypeEnum, gameKeyLayout.Combo5);
                }

                // This is the second pass over the same keys: each key produces one control, which
                // is styled, wired by key class and added to this layout's grid.
                foreach (var keyButton in keyLayout.Keys)
                {
                    // The control type is chosen from the key class first. An AnalogStickKey gets
                    // EyeGazeAnalogStick, a Data.Keyboard.ToggleButton gets EyeGazeCheckBox, and
                    // any other key gets EyeGazeButton. The casts further down depend on this
                    // choice.
                    System.Windows.Controls.Primitives.ButtonBase uiButton = null;
                    if (keyButton is Data.Keyboard.AnalogStickKey)
                    {
                        uiButton = new Common.EyeGaze.EyeGazeAnalogStick();
                        uiButton.Style = (System.Windows.Style)Resources["AnalogStickKeyButtonStyle"];
                    }
                    // ゲーム操作に関わらないトグルボタン
                    else if (keyButton is Data.Keyboard.ToggleButton)
                    {
                        uiButton = new Common.EyeGaze.EyeGazeCheckBox();
                        uiButton.Style = (System.Windows.Style)Resources["KeyCheckBoxStyle"];
                        // Image/text toggle keys get the no-stretch style, which replaces the
                        // plain style set just above.
                        if (keyButton is Data.Keyboard.IImageTextKey)
                        {
                            uiButton.Style = (System.Windows.Style)Resources["NoStretchKeyCheckBoxStyle"];
                        }
                    }
                    else
                    {
                        uiButton = new Common.EyeGaze.EyeGazeButton();
                        uiButton.Style = (System.Windows.Style)Resources["KeyButtonStyle"];
                        if (keyButton is Data.Keyboard.IImageTextKey)
                        {
                            uiButton.Style = (System.Windows.Style)Resources["NoStretchKeyButtonStyle"];
                        }
                        else if (keyButton is Data.Keyboard.AnalogStickKey)
                        {
                            uiButton.Style = (System.Windows.Style)Resources["AnalogStickKeyButtonStyle"];
                        }
                    }

                    // レイアウト切り替え
                    if (keyButton is Data.Keyboard.LayoutChangeToggleKey)
                    {
                        // A blank or whitespace KeyName or group name is skipped, so such a key
                        // joins neither dictionary. The first key under a name creates the list
                        // and later keys append to it, so each list keeps the order in which keys
                        // were met across layouts.
                        var layoutChangeToggleButton = (keyButton as Data.Keyboard.LayoutChangeToggleKey);

                        // 同名キーを拾う
                        if (!string.IsNullOrWhiteSpace(layoutChangeToggleButton.KeyName))
                        {
                            if (!m_sameLayoutChangeToggleButtonDictionary.ContainsKey(layoutChangeToggleButton.KeyName))
                            {
                                m_sameLayoutChangeToggleButtonDictionary[layoutChangeToggleButton.KeyName] = new System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton>();
                            }
                            m_sameLayoutChangeToggleButtonDictionary[layoutChangeToggleButton.KeyName].Add(uiButton as Common.EyeGaze.EyeGazeCheckBox);
                        }

                        // 切り替えグループを拾う
                        if (!string.IsNullOrWhiteSpace(layoutChangeToggleButton.LayoutChangeGroupName))
                        {
                            if (!m_layoutChangeToggleButtonGroupDictionary.ContainsKey(layoutChangeToggleButton.LayoutChangeGroupName))
                            {
                                m_layoutChangeToggleButtonGroupDictionary[layoutChangeToggleButton.LayoutChangeGroupName] = new System.Collections.Generic.List<System.Windows.Controls.Primitives.ToggleButton>();
                            }
                            m_layoutChangeToggleButtonGroupDictionary[layoutChangeToggleButton.LayoutChangeGroupName].Add(uiButton as Common.EyeGaze.EyeGazeCheckBox);
                        }
                    }
                    // 視線入力ON/OFF用
                    else if (keyButton is Data.Keyboard.EyeConFunctionToggleKey)
                    {
                        // The TwoWay binding ties the toggle to this window's IsEyeInputEnabled.
                        // Checking or unchecking the key writes the property, and change
                        // notifications for the property update the key.
                        var binding = new System.Windows.Data.Binding("IsEyeInputEnabled");
                        binding.Source = this;
                        binding.Mode = System.Windows.Data.BindingMode.TwoWay;
                        uiButton.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);
                    }
                    else if (keyButton is Data.Keyboard.GameElementKey)
                    {
                        var gameElementButton = keyButton as Data.Keyboard.GameElementKey;

                        #region ゲーム制御ボタン
                        {
                            // A game key with UseSwitch marks the keyboard as having a switch key.
                            // Every game key, switch or not, marks that game keys exist.
                            if (gameElementButton.UseSwitch)
                            {
                                existsSwitch = true;
                            }
                            existsGameElementButton = true;

                            var gameButton = (uiButton as Common.EyeGaze.EyeGazeButton);
                            // Clicking is turned off through CanClick, and the key is driven by
                            // the handlers attached below.
                            gameButton.CanClick = false;

                            // ゲームコントローラーのエンターイベントを拾う場合。
                            if (gameElementButton.EnableGazeOperation)
                            {
                                // Gaze wiring and mouse wiring are independent: a key may take
                                // both, one or neither. With neither, it gets no game handlers at
                                // all.
                                gameButton.GotEyeGazeFocus += GameButton_GotEyeGazeFocus;
                                gameButton.LostEyeGazeFocus += GameButton_LostEyeGazeFocus;
                            }
                            // マウスの直接操作を拾う場合。
                            if (gameElementButton.EnableMouseOperation)
                            {
                                gameButton.MouseEnter += GameButton_MouseEnter;
                                gameButton.MouseLeave += GameButton_MouseLeave;
                            }
                        }
                        #endregion
                    }
                    // ゲーム制御用トグルボタン
                    else if (keyButton is Data.Keyboard.GameElementToggleKey)
                    {
                        var gameElementButton = keyButton as Data.Keyboard.GameElementToggleKey;

                        #region ゲーム制御用トグルボタン
                        {
                            if (gameElementButton.UseSwitch)
                            {
                                existsSwitch = true;
                            }
                            existsGameElementButton = true;

                            var gameToggleButton = uiButton as Common.EyeGaze.EyeGazeCheckBox;
                            // Clicking is turned off here as well; the checked state comes from
                            // the binding below.
                            gameToggleButton.CanClick = false;

                            // ゲームキーから押下状態を取得する。
                            {
                                // IsChecked follows shared state: it is bound one way to
                                // CustomKeyboardStates.Instance.OperatingGameElements. The
                                // converter receives this key's elements from
                                // GetOperateGameControllerElements and turns the bound value into
                                // a checked state.
                                var isCheckedBinding = new System.Windows.Data.Binding("OperatingGameElements");
                                isCheckedBinding.Source = CustomKeyboardStates.Instance;
                                isCheckedBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                                isCheckedBinding.Converter = (System.Windows.Data.IValueConverter)Resources["IsGameElementOperatingConverter"];
                                // The parameter is computed once, at load time, so the elements a
                                // key operates are fixed for this keyboard.
                                isCheckedBinding.ConverterParameter = GetOperateGameControllerElements(keyButton);
                                gameToggleButton.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, isCheckedBinding);
                            }
                            // ゲームコントローラーのエンターイベントを拾う場合。
                            if (gameElementButton.EnableGazeOperation)
                            {
                                // Toggle keys use their own handler set, separate from plain game
                                // keys, under the same gaze and mouse flags.
                                gameToggleButton.GotEyeGazeFocus += GameToggleButton_GotEyeGazeFocus;
                                gameToggleButton.LostEyeGazeFocus += GameToggleButton_LostEyeGazeFocus;
                            }
                            // マウスの直接操作を拾う場合。
                            if (gameElementButton.EnableMouseOperation)
                            {
                                gameToggleButton.MouseEnter += GameToggleButton_MouseEnter;
                                gameToggleButton.MouseLeave += GameToggleButton_MouseLeave;
                            }
                        }
                        #endregion
                    }
                    // ゲーム制御用コンボボタン
                    else if (keyButton is Data.Keyboard.GameComboKey)
                    {
                        var gameComboButton = (keyButton as Data.Keyboard.GameComboKey);
                        if (gameComboButton.UseSwitch)
                        {
                            existsSwitch = true;
                        }
                        existsGameElementButton = true;

                        // コンボデータを解析する。
                        if (m_comboDictionary == null)
                        {
                            // Entries are keyed by the key object, so two keys with identical
                            // InputData each keep their own parsed entry.
                            m_comboDictionary = new System.Collections.Generic.Dictionary<Data.Keyboard.GameComboKey, Bririvia.Game.ComboData[]>();
                        }
                        // The combo is parsed once at load, from InputData, with the key's own
                        // element enum. Handlers can then look it up by the key object.
                        m_comboDictionary[gameComboButton] = ParseComboString(gameComboButton.GetGameControllerElementEnumType(), gameComboButton.InputData);
                        {
                            var gameButton = (uiButton as Common.EyeGaze.EyeGazeButton);
                            gameButton.CanClick = false;

                            if (gameComboButton.EnableGazeOperation)
                            {
                                // Combo keys have their own handler set, attached under the same
                                // gaze and mouse flags as the other game keys.
                                gameButton.GotEyeGazeFocus += GameComboButton_GotEyeGazeFocus;
                                gameButton.LostEyeGazeFocus += GameComboButton_LostEyeGazeFocus;
                            }
                            if (gameComboButton.EnableMouseOperation)
                            {
                                gameButton.MouseEnter += GameComboButton_MouseEnter;
                                gameButton.MouseLeave += GameComboButton_MouseLeave;
                            }
                        }
                    }
                    // ゲーム制御用リピートボタン
                    else if (keyButton is Data.Keyboard.GameComboRepeatKey)
                    {
                        var gameComboRepeatButton = (keyButton as Data.Keyboard.GameComboRepeatKey);
                        if (gameComboRepeatButton.UseSwitch)
                        {
                            existsSwitch = true;
                        }
                        existsGameElementButton = true;

                        // Unlike plain combo keys, repeat keys are not parsed here. They are
                        // passed together to RegisterRepeatCombos after the game client is set up.
                        comboRepeatKeys.Add(gameComboRepeatButton);

                        var gameButton = (uiButton as Common.EyeGaze.EyeGazeCheckBox);
                        gameButton.CanClick = false;

                        if (gameComboRepeatButton.EnableGazeOperation)
                        {
                            gameButton.GotEyeGazeFocus += GameComboRepeatButton_GotEyeGazeFocus;
                            gameButton.LostEyeGazeFocus += GameComboRepeatButton_LostEyeGazeFocus;
                        }
                        if (gameComboRepeatButton.EnableMouseOperation)
                        {
                            gameButton.MouseEnter += GameComboRepeatButton_MouseEnter;
                            gameButton.MouseLeave += GameComboRepeatButton_MouseLeave;
                        }
                    }
                    // アナログスティックのホットスポット
                    else if (keyButton is Data.Keyboard.AnalogStickKey)
                    {
                        var analogStickKey = (keyButton as Data.Keyboard.AnalogStickKey);
                        if (analogStickKey.UseSwitch)
                        {
                            existsSwitch = true;
                        }
                        existsGameElementButton = true;

                        var analogStickButton = (uiButton as Common.EyeGaze.EyeGazeAnalogStick);
                        // An analog stick is clickable only without a switch. With a switch,
                        // clicking is off and gaze focus handlers are attached instead, so the
                        // stick gets exactly one of the two.
                        analogStickButton.CanClick = !analogStickKey.UseSwitch;
                        if (analogStickKey.UseSwitch)
                        {
                            analogStickButton.GotEyeGazeFocus += AnalogStickButton_GotEyeGazeFocus;
                            analogStickButton.LostEyeGazeFocus += AnalogStickButton_LostEyeGazeFocus;
                        }
                    }

                    // 文字や画像キーの設定。
                    if (keyButton is Data.Keyboard.IImageTextKey)
                    {
                        var imageTextKey = (keyButton as Data.Keyboard.IImageTextKey);

                        // Text-only mode or a blank DisplayFile leaves the key showing text, with
                        // no image load and no movie handlers.
                        if (!string.IsNullOrWhiteSpace(imageTextKey.DisplayFile)
                            && imageTextKey.DisplayMode != Data.Keyboard.ImageTextKeyDisplayModes.Text
                            )
                        {
                            // 画像を表示する。
                            if (imageTextKey.DisplayFileType == Bririvia.Common.FileTypes.Image)
                            {
                                // The preview size is the typical key size times this key's own
                                // span. For example, 320 x 270 with ColumnSpan 2 and RowSpan 1
                                // gives 640 x 270.
                                LoadKeyButtonImageAsync(imageTextKey.DisplayFile, keyButton, new System.Windows.Size(keyButtonSize.Width * keyButton.ColumnSpan, keyButtonSize.Height * keyButton.RowSpan));
                            }
                            // 動画や動的ワードアートのプレビュー用静止画を作る。
                            else
                            {
                                // Non-image files get a still preview from the same call. Whether
                                // playback handlers are attached then depends on the layout's
                                // MovieKeyPlayMode.
                                LoadKeyButtonImageAsync(imageTextKey.DisplayFile, keyButton, new System.Windows.Size(keyButtonSize.Width * keyButton.ColumnSpan, keyButtonSize.Height * keyButton.RowSpan));
                                // Only the Immediately, ShowPreview and PlayByMouseOver modes
                                // attach the movie handlers. Any other mode keeps the still
                                // preview with no handlers.
                                switch (keyLayout.MovieKeyPlayMode)
                                {
                                    case Data.Keyboard.MovieKeyPlayModes.Immediately:
                                    case Data.Keyboard.MovieKeyPlayModes.ShowPreview:
                                    case Data.Keyboard.MovieKeyPlayModes.PlayByMouseOver:
                                        {
                                            // The same four handlers, gaze focus plus mouse enter
                                            // and leave, are attached for whichever of the three
                                            // listed control types the key uses.
                                            if (uiButton is Common.EyeGaze.EyeGazeButton)
                                            {
                                                var eyeGazeButton = (Common.EyeGaze.EyeGazeButton)uiButton;
                                                eyeGazeButton.GotEyeGazeFocus += MovieKeyButton_GotEyeGazeFocus;
                                                eyeGazeButton.LostEyeGazeFocus += MovieKeyButton_LostEyeGazeFocus;
                                                eyeGazeButton.MouseEnter += MovieKeyButton_MouseEnter;
                                                eyeGazeButton.MouseLeave += MovieKeyButton_MouseLeave;
                                            }
                                            else if (uiButton is Common.EyeGaze.EyeGazeCheckBox)
                                            {
                                                var eyeGazeCheckBox = (Common.EyeGaze.EyeGazeCheckBox)uiButton;
                                                eyeGazeCheckBox.GotEyeGazeFocus += MovieKeyButton_GotEyeGazeFocus;
                                                eyeGazeCheckBox.LostEyeGazeFocus += MovieKeyButton_LostEyeGazeFocus;
                                                eyeGazeCheckBox.MouseEnter += MovieKeyButton_MouseEnter;
                                                eyeGazeCheckBox.MouseLeave += MovieKeyButton_MouseLeave;
                                            }
                                            else if (uiButton is Common.EyeGaze.EyeGazeRadioButton)
                                            {
                                                var eyeGazeRadioButton = (Common.EyeGaze.EyeGazeRadioButton)uiButton;
                                                eyeGazeRadioButton.GotEyeGazeFocus += MovieKeyButton_GotEyeGazeFocus;
                                                eyeGazeRadioButton.LostEyeGazeFocus += MovieKeyButton_LostEyeGazeFocus;
                                                eyeGazeRadioButton.MouseEnter += MovieKeyButton_MouseEnter;
                                                eyeGazeRadioButton.MouseLeave += MovieKeyButton_MouseLeave;
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                    }

                    // DataContext points at the key data, so bindings on the control resolve
                    // against the key. The control is added to the grid last, after all its
                    // wiring.
                    uiButton.DataContext = keyButton;
                    SetFontFamily(uiButton, keyButton.FontName);
                    // Controls are added in key order, one per key, to the grid made for this
                    // layout.
                    keyLayoutGrid.Children.Add(uiButton);
                }
            }

            // ゲーム制御用有効判定
            UpdateKeyButtonVisibility(true);

            // ゲームセレクトキーがあるかどうか
            IsGameSwitchKeyExisting = existsSwitch;

            // コンボショートカットがあるかどうか
            if ((m_shortcutComboDictionary != null) && (m_shortcutComboDictionary.Count > 0))
            {
                // CloseKeyboard cleared the shortcut dictionary before this load, so this is true
                // only when the current keyboard has a game layout.
                IsGameComboShortcutExisting = true;
            }
            else
            {
                // The flag is false when no shortcut dictionary exists or it holds no entries.
                IsGameComboShortcutExisting = false;
            }

            // "ゲームセレクトキーがあるかどうか"が確定してからコールする必要あり
            UpdateOuterSwitchCheckTimerState();

            // This runs after the visibility update and the switch flags above. The game client
            // starts only when at least one game, combo, repeat or analog stick key exists, and
            // repeat combos are registered after it, in that order.
            if (existsGameElementButton)
            {
                InitializeGameClient();

                RegisterRepeatCombos(comboRepeatKeys);
            }

            // 初期化完了
            {
                // キー配置が1つ以上あれば、最初の1つ目を表示する。
                if (m_keyboard.KeyLayouts.Count > 0)
                {
                    // The default layout is matched by Name with a case-sensitive current-culture
                    // comparison. A blank DefaultKeyLayout or no match falls back to the first
                    // layout. For example, DefaultKeyLayout "Main" does not match a layout named
                    // "main", so layout 0 is shown.
                    Data.Keyboard.KeyLayout initLayout = null;
                    if (!string.IsNullOrWhiteSpace(m_keyboard.DefaultKeyLayout))
                    {
                        initLayout = m_keyboard.KeyLayouts.FirstOrDefault(layout => (string.Compare(layout.Name, m_keyboard.DefaultKeyLayout, System.StringComparison.CurrentCulture) == 0));
                    }
                    if (initLayout == null)
                    {
                        initLayout = m_keyboard.KeyLayouts[0];
                    }
                    // With no layouts, nothing is passed to ChangeKeyLayout, yet the URI below is
                    // still recorded.
                    ChangeKeyLayout(initLayout);
                }

                // The URI is stored only on the success path, after the layout is shown; a failed
                // load returns before reaching this line.
                m_keyboardUri = uri;
            }
        }
    }
}
