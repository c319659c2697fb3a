/*
 * Tears down the keyboard window's loaded layout and manages the game service client and key hover
 * handlers that go with it. CloseKeyboard stops key movies, detaches the layout's size-change
 * handler, then walks every key control in every layout grid, clearing bindings and removing gaze,
 * mouse and movie hover handlers, before it empties combo and image state, stops repeat combos,
 * shuts down the game client and finally clears the grid. The handler walk must come before
 * KeyLayoutGrid.Children.Clear, because it needs the grids still present to reach their keys.
 * SetFontFamily resolves a font name against installed system fonts, and the GameButton handlers
 * route gaze and mouse enter and leave to the game key operator.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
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
        #region Window
        #region CloseKeyboard
        /// <summary>
        /// ウィンドウを閉じます
        /// </summary>
        private void CloseKeyboard()
        {
			/// 動画を一旦閉じる
			this.CloseKeyMovieInCurrentKeyLayout();

			/// 配列のサイズ変更イベントをOFF
			if ((m_currentKeyLayout != null) && m_keyLayoutDictionary.ContainsKey(m_currentKeyLayout.Name))
			{
				// The ContainsKey guard is needed because the dictionary indexer throws
				// KeyNotFoundException for a name it lacks.
				m_keyLayoutDictionary[m_currentKeyLayout.Name].SizeChanged -= CurrentKeyLayoutGrid_SizeChanged;
			}

			/// 配列ボタン
            foreach (Grid keyLayoutGrid in KeyLayoutGrid.Children.OfType<Grid>())
            {
                // OfType skips any non-Grid child of KeyLayoutGrid, so only layout grids are
                // scanned.
                foreach (var dependencyObject in keyLayoutGrid.Children)
                {
					// Bindings are cleared before the DataContext filter below, so every child
					// loses its bindings, including children that are not keys.
					if (dependencyObject is DependencyObject)
					{
						BindingOperations.ClearAllBindings((DependencyObject)dependencyObject);
					}

                    var frameworkElement = dependencyObject as FrameworkElement;
					// Children without a KeyButton context are skipped, so the game key and movie
					// key steps below only see key controls.
					if (frameworkElement == null || frameworkElement.DataContext == null || !(frameworkElement.DataContext is KeyButton))
					{
						continue;
					}
					
					/// ゲーム鍵関連のイベントを削除する
					if (frameworkElement.DataContext is GameElementKey)
					{
						GameElementKey key = (GameElementKey)frameworkElement.DataContext;
						// The cast assumes a GameElementKey context sits on an EyeGazeButton; any
						// other control type throws InvalidCastException here.
						EyeGazeButton gazeButton = (EyeGazeButton)frameworkElement;
						// The flags decide which handler pairs are removed; removing a delegate
						// that was never added to a C# event is a no-op, so a mismatch does not
						// throw.
						if (key.EnableGazeOperation)
						{
							gazeButton.GotEyeGazeFocus -= GameButton_GotEyeGazeFocus;
							gazeButton.LostEyeGazeFocus -= GameButton_LostEyeGazeFocus;
						}
						if (key.EnableMouseOperation)
						{
							gazeButton.MouseEnter -= GameButton_MouseEnter;
							gazeButton.MouseLeave -= GameButton_MouseLeave;
						}
					}
					else if (frameworkElement.DataContext is GameElementToggleKey)
					{
						GameElementToggleKey key = (GameElementToggleKey)frameworkElement.DataContext;
						EyeGazeCheckBox gazeButton = (EyeGazeCheckBox)frameworkElement;
						if (key.EnableGazeOperation)
						{
							gazeButton.GotEyeGazeFocus -= GameToggleButton_GotEyeGazeFocus;
							gazeButton.LostEyeGazeFocus -= GameToggleButton_LostEyeGazeFocus;
						}
						if (key.EnableMouseOperation)
						{
							gazeButton.MouseEnter -= GameToggleButton_MouseEnter;
							gazeButton.MouseLeave -= GameToggleButton_MouseLeave;
						}
					}
					else if (frameworkElement.DataContext is GameComboKey)
					{
						GameComboKey key = (GameComboKey)frameworkElement.DataContext;
						EyeGazeButton gazeButton = (EyeGazeButton)frameworkElement;
						if (key.EnableGazeOperation)
						{
							gazeButton.GotEyeGazeFocus -= GameComboButton_GotEyeGazeFocus;
							gazeButton.LostEyeGazeFocus -= GameComboButton_LostEyeGazeFocus;
						}
						if (key.EnableMouseOperation)
						{
							gazeButton.MouseEnter -= GameComboButton_MouseEnter;
							gazeButton.MouseLeave -= GameComboButton_MouseLeave;
						}
					}
					else if (frameworkElement.DataContext is GameComboRepeatKey)
					{
						GameComboRepeatKey key = (GameComboRepeatKey)frameworkElement.DataContext;
						EyeGazeCheckBox gazeButton = (EyeGazeCheckBox)frameworkElement;
						if (key.EnableGazeOperation)
						{
							gazeButton.GotEyeGazeFocus -= GameComboRepeatButton_GotEyeGazeFocus;
							gazeButton.LostEyeGazeFocus -= GameComboRepeatButton_LostEyeGazeFocus;
						}
						if (key.EnableMouseOperation)
						{
							gazeButton.MouseEnter -= GameComboRepeatButton_MouseEnter;
							gazeButton.MouseLeave -= GameComboRepeatButton_MouseLeave;
						}
					}
					else if (frameworkElement.DataContext is AnalogStickKey)
					{
						AnalogStickKey key = (AnalogStickKey)frameworkElement.DataContext;
						EyeGazeAnalogStick gazeButton = (EyeGazeAnalogStick)frameworkElement;
						// Analog stick keys have no mouse handlers to remove here, and gaze
						// handlers are removed only when UseSwitch is set.
						if (key.UseSwitch)
						{
							gazeButton.GotEyeGazeFocus -= AnalogStickButton_GotEyeGazeFocus;
							gazeButton.LostEyeGazeFocus -= AnalogStickButton_LostEyeGazeFocus;
						}
					}

					// 画像と文字の共用キーの場合
					if (frameworkElement.DataContext is IImageTextKey)
					{
						// Only keys that show a non-image file (a movie) in a non-text mode carry
						// the movie hover handlers, and only in the play modes listed below, the
						// ones InitializeKeyboard attaches them for; other play modes remove nothing.
						if (IsMovieKey(frameworkElement.DataContext))
						{
							// The grid's Tag must hold the KeyLayout it was built from; any other
							// Tag makes this cast throw.
							var moviePlayMode = ((KeyLayout)keyLayoutGrid.Tag).MovieKeyPlayMode;
							switch (moviePlayMode)
							{
								case MovieKeyPlayModes.Immediately:
								case MovieKeyPlayModes.ShowPreview:
								case MovieKeyPlayModes.PlayByMouseOver:
									// The three control types are checked in turn, and a movie key
									// on any other control keeps its handlers.
									if (dependencyObject is EyeGazeButton)
									{
										var gazeButton = (EyeGazeButton)dependencyObject;
										gazeButton.GotEyeGazeFocus -= MovieKeyButton_GotEyeGazeFocus;
										gazeButton.LostEyeGazeFocus -= MovieKeyButton_LostEyeGazeFocus;
										gazeButton.MouseEnter -= MovieKeyButton_MouseEnter;
										gazeButton.MouseLeave -= MovieKeyButton_MouseLeave;
									}
									else if (dependencyObject is EyeGazeCheckBox)
									{
										var gazeButton = (EyeGazeCheckBox)dependencyObject;
										gazeButton.GotEyeGazeFocus -= MovieKeyButton_GotEyeGazeFocus;
										gazeButton.LostEyeGazeFocus -= MovieKeyButton_LostEyeGazeFocus;
										gazeButton.MouseEnter -= MovieKeyButton_MouseEnter;
										gazeButton.MouseLeave -= MovieKeyButton_MouseLeave;
									}
									else if (dependencyObject is EyeGazeRadioButton)
									{
										var gazeButton = (EyeGazeRadioButton)dependencyObject;
										gazeButton.GotEyeGazeFocus -= MovieKeyButton_GotEyeGazeFocus;
										gazeButton.LostEyeGazeFocus -= MovieKeyButton_LostEyeGazeFocus;
										gazeButton.MouseEnter -= MovieKeyButton_MouseEnter;
										gazeButton.MouseLeave -= MovieKeyButton_MouseLeave;
									}
									break;
							}
						}
					}
                }
            }

			/// ゲーム鍵関連のオブジェクトを削除
			if (m_comboDictionary != null)
			{
				// The dictionaries are cleared rather than set to null, so they stay usable when
				// the next keyboard is loaded.
				m_comboDictionary.Clear();
			}
			if (m_shortcutComboDictionary != null)
			{
				m_shortcutComboDictionary.Clear();
			}
			if (m_currentAnalogStick != null)
			{
				m_currentAnalogStick.IsChecked = false;
			}

			/// 繰り返しを停止
			this.UnregisterRepeatCombos();

			/// ゲームキー操作を終了
			this.UninitializeGameClient();
			
			/// キーボードの情報をクリア
			m_currentKeyLayout = null;
			// With both the layout and the URI reset, the window holds no loaded keyboard until
			// one is loaded again.
			m_keyboardUri = null;
			m_imageDictionary.Clear();
			m_imageKeyButtonDictionary.Clear();
			m_imageLoader.ClearLoadingQueue();
			m_movieImageLoader.ClearLoadingQueue();
			// Removing the layout grids last keeps them reachable for the handler loop above.
			KeyLayoutGrid.Children.Clear();
			m_keyboard = null;
        }
        #endregion
		#endregion

		#region Methods
		#region SetFontFamily
		/// <summary>
		/// フォントを設定する
		/// </summary>
		private void SetFontFamily(DependencyObject target, string fontName)
		{
			// Passing UnsetValue to SetValue clears the local font value, so a blank or unknown
			// name leaves the target with its inherited or default font.
			object fontFamily = DependencyProperty.UnsetValue;
			if (!string.IsNullOrWhiteSpace(fontName))
			{
				// Each system family is matched against all of its FamilyNames, so a font is found
				// by any of its localized names, not only its default one.
				FontFamily matchingFamily = Fonts.SystemFontFamilies.FirstOrDefault(item =>
				{
					foreach (var family in item.FamilyNames)
					{
						// The CurrentCulture comparison is case-sensitive, so a name that differs
						// only in letter case finds no match and falls back to UnsetValue.
						if (string.Compare(family.Value, fontName, StringComparison.CurrentCulture) == 0)
						{
							return true;
						}
					}
					return false;
				});
				if (matchingFamily != null)
				{
					fontFamily = matchingFamily;
				}
			}
			target.SetValue(TextElement.FontFamilyProperty, fontFamily);
		}
		#endregion
		#endregion

		#region Properties
		/// <summary>ゲームのコンボショートカットキーが存在するかどうか</summary>
		public bool IsGameComboShortcutExisting { get; private set; }

		/// <summary>ゲームのスイッチキーが存在するかどうか</summary>
		public bool IsGameSwitchKeyExisting { get; private set; }
		#endregion

		#region GameClient
		/// <summary>
		/// ゲームキー操作を初期化
		/// </summary>
		private void InitializeGameClient()
		{
			// A client is created only when none exists, so repeated calls reuse the running one.
			if (m_gameServiceClient == null)
			{
				try
				{
					var gameServiceClient = new LansaRiaClient();
					gameServiceClient.Initialize();
					// The field is assigned only after Initialize succeeds; if it throws, the
					// warning is traced, the field stays null and a later call tries again.
					m_gameServiceClient = gameServiceClient;
				}
				catch (Exception ex)
				{
					ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
				}
			}
		}

		/// <summary>
		/// ゲームキー操作を終了
		/// </summary>
		internal void UninitializeGameClient()
		{
			if (m_gameServiceClient != null)
			{
				try
				{
					m_gameServiceClient.Uninitialize();
				}
				catch (Exception ex)
				{
					ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
				}
				// The field is nulled even when Uninitialize throws, so the next
				// InitializeGameClient builds a fresh client.
				m_gameServiceClient = null;
			}
		}
		#endregion

		#region Game Key Events
		private void GameButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
		{
			EyeGazeButton button = (EyeGazeButton)sender;
			GameElementKey key = (GameElementKey)button.DataContext;
			// A switch key only records the gazed button in m_focusedGameElement and sends nothing
			// to the game operator on gaze.
			if (key.UseSwitch)
			{
				m_focusedGameElement = button;
				return;
			}

			this.OnGameKeyOperatorEnter(key);
		}

		private void GameButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
		{
			EyeGazeButton button = (EyeGazeButton)sender;
			GameElementKey key = (GameElementKey)button.DataContext;
			if (key.UseSwitch)
			{
				// Leaving a switch key clears the focus without checking which element is stored.
				m_focusedGameElement = null;
				return;
			}

			this.OnGameKeyOperatorLeave(key);
		}

		/// <summary>
		/// The mouse handlers do not check UseSwitch, so a mouse entering or leaving a switch key
		/// still reaches the game operator.
		/// </summary>
		private void GameButton_MouseEnter(object sender, MouseEventArgs e)
		{
			EyeGazeButton button = (EyeGazeButton)sender;
			GameElementKey key = (GameElementKey)button.DataContext;
			this.OnGameKeyOperatorEnter(key);
		}

		private void GameButton_MouseLeave(object sender, MouseEventArgs e)
		{
			EyeGazeButton button = (EyeGazeButton)sender;
			GameElementKey key = (GameElementKey)button.DataContext;
			this.OnGameKeyOperatorLeave(key);
		}
		#endregion
	}
}
