/*
 * Overlays key movies on the keyboard according to the current layout's play mode. Gaze focus and
 * mouse enter or leave drive the mouse-over path, clicks drive the toggle path, and
 * PlayKeyMoviesImmediately starts every movie key of a layout. The mouse-over and click paths
 * share one player field, so at most one such movie plays at a time. That player's Tag holds its
 * key element, which lets leave and click events tell whether the running movie belongs to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Bririvia.Common;
using Bririvia.Data.Keyboard;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// 動画キー: キーには動画の最初の画面を静止画で表示し (MovieImageLoader)、レイアウトの MovieKeyPlayMode に従って動画を重ねて再生します。
    /// Immediately: レイアウトを表示したらすべて再生する。ShowPreview: 静止画だけを表示する。
    /// PlayByMouseOver: 視線フォーカスかマウスがある間、そのキーで再生する。
    /// Click / ClickInCurrentKeyLayout / ClickInKeyboard: クリックで、キー / レイアウト全体 / キーボード全体に再生する (もう一度クリックで止める)。
    /// </summary>
    public partial class CustomKeyboardWindow
    {
        /// <summary>
        /// 動画の静止画を作るローダー
        /// </summary>
        private MovieImageLoader m_movieImageLoader;

        private void MovieKeyButton_GotEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            // Gaze focus and the mouse take the same path, so either input starts a mouse-over
            // movie.
            PlayKeyMovieByMouseOver((FrameworkElement)sender);
        }

        private void MovieKeyButton_LostEyeGazeFocus(object sender, RoutedEventArgs e)
        {
            // This closes only when the running movie belongs to this key, so a late leave from an
            // earlier key does not stop the movie that a newer key started.
            CloseKeyMovieByMouseOver(sender);
        }

        private void MovieKeyButton_MouseEnter(object sender, MouseEventArgs e)
        {
            PlayKeyMovieByMouseOver((FrameworkElement)sender);
        }

        private void MovieKeyButton_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseKeyMovieByMouseOver(sender);
        }

        private void PlayKeyMovieByMouseOver(FrameworkElement keyElement)
        {
            if (m_currentKeyLayout.MovieKeyPlayMode == MovieKeyPlayModes.PlayByMouseOver)
            {
                CloseExclusiveKeyMovie();
                m_exclusiveMoviePlayer = PlayKeyMovie(keyElement, MovieKeyPlayModes.PlayByMouseOver);
            }
        }

        private void CloseKeyMovieByMouseOver(object keyElement)
        {
            if (m_exclusiveMoviePlayer != null && m_exclusiveMoviePlayer.Tag == keyElement)
            {
                CloseExclusiveKeyMovie();
            }
        }

        /// <summary>
        /// クリックで再生するレイアウトの動画キーなら、再生を始めるか止めます。
        /// </summary>
        private void PlayKeyMovieByClick(FrameworkElement keyElement)
        {
            var playMode = m_currentKeyLayout.MovieKeyPlayMode;
            if (IsMovieKey(keyElement.DataContext)
                && (playMode == MovieKeyPlayModes.Click || playMode == MovieKeyPlayModes.ClickInCurrentKeyLayout || playMode == MovieKeyPlayModes.ClickInKeyboard))
            {
                // This is read before CloseExclusiveKeyMovie clears the field. Example: with key A
                // playing, clicking A gives true, so A stops and nothing restarts; clicking B
                // gives false, so A stops and B starts.
                var playing = m_exclusiveMoviePlayer != null && m_exclusiveMoviePlayer.Tag == keyElement;
                CloseExclusiveKeyMovie();
                if (!playing)
                {
                    m_exclusiveMoviePlayer = PlayKeyMovie(keyElement, playMode);
                }
            }
        }

        /// <summary>
        /// Immediately のレイアウトなら、その動画キーをすべて再生します。
        /// </summary>
        private void PlayKeyMoviesImmediately(KeyLayout keyLayout)
        {
            if (keyLayout.MovieKeyPlayMode == MovieKeyPlayModes.Immediately)
            {
                if (m_moviePlayerList == null)
                {
                    m_moviePlayerList = new List<MediaElement>();
                }
                // 再生する MediaElement をレイアウトに足すので、先にキーを集めておく
                var keyElements = m_keyLayoutDictionary[keyLayout.Name].Children.OfType<ButtonBase>().Where(item => IsMovieKey(item.DataContext)).ToList();
                foreach (var keyElement in keyElements)
                {
                    // These players go into the list rather than the exclusive field, so the
                    // mouse-over and click paths never close them.
                    m_moviePlayerList.Add(PlayKeyMovie(keyElement, MovieKeyPlayModes.Immediately));
                }
            }
        }

        /// <summary>
        /// 動画を表示するキー (InitializeKeyboard が動画キーとして扱うもの) かどうか
        /// </summary>
        private static bool IsMovieKey(object key)
        {
            var imageTextKey = key as IImageTextKey;
            // A key counts as a movie when it has a non-blank display file, is not shown as text
            // only, and has any file type other than Image.
            return imageTextKey != null
                && !string.IsNullOrWhiteSpace(imageTextKey.DisplayFile)
                && imageTextKey.DisplayMode != ImageTextKeyDisplayModes.Text
                && imageTextKey.DisplayFileType != FileTypes.Image;
        }

        /// <summary>
        /// キーの動画を、キーの上 (ClickInCurrentKeyLayout ではレイアウト全体、ClickInKeyboard ではキーボード全体) に重ねて繰り返し再生します。
        /// </summary>
        private MediaElement PlayKeyMovie(FrameworkElement keyElement, MovieKeyPlayModes playMode)
        {
            // The Manual loaded behavior lets the Play call below start playback, and the Tag
            // links the player back to its key.
            var moviePlayer = new MediaElement
            {
                Source = new Uri(((IImageTextKey)keyElement.DataContext).DisplayFile, UriKind.RelativeOrAbsolute),
                LoadedBehavior = MediaState.Manual,
                // 下のキーをそのまま操作できるようにする
                IsHitTestVisible = false,
                Tag = keyElement,
            };
            // The key must be a direct child of its layout grid. The cast also runs in
            // ClickInKeyboard mode, where the grid is then not used.
            var keyLayoutGrid = (Grid)keyElement.Parent;
            if (playMode == MovieKeyPlayModes.ClickInKeyboard)
            {
                ContentGrid.Children.Add(moviePlayer);
            }
            else
            {
                if (playMode == MovieKeyPlayModes.ClickInCurrentKeyLayout)
                {
                    // No row or column is set, so the player starts at cell (0, 0) and spans every
                    // cell. On a 4 by 3 layout it covers columns 0 to 3 and rows 0 to 2.
                    Grid.SetColumnSpan(moviePlayer, keyLayoutGrid.ColumnDefinitions.Count);
                    Grid.SetRowSpan(moviePlayer, keyLayoutGrid.RowDefinitions.Count);
                }
                else
                {
                    Grid.SetColumn(moviePlayer, Grid.GetColumn(keyElement));
                    Grid.SetRow(moviePlayer, Grid.GetRow(keyElement));
                    Grid.SetColumnSpan(moviePlayer, Grid.GetColumnSpan(keyElement));
                    Grid.SetRowSpan(moviePlayer, Grid.GetRowSpan(keyElement));
                    // Binding the key's Margin keeps the player inset exactly like the key, even
                    // if that margin changes later.
                    moviePlayer.SetBinding(MarginProperty, new Binding("Margin") { Source = keyElement });
                }
                // The player is added after the keys, so with equal ZIndex it draws on top of
                // them.
                keyLayoutGrid.Children.Add(moviePlayer);
            }
            // Resetting the position at each end makes the movie loop until it is closed.
            moviePlayer.MediaEnded += (sender, e) => moviePlayer.Position = TimeSpan.Zero;
            moviePlayer.Play();
            return moviePlayer;
        }

        /// <summary>
        /// 動画を止めて閉じ、表示から外します。
        /// </summary>
        private static void CloseKeyMovie(MediaElement moviePlayer)
        {
            // The parent is cast to Panel because the player may sit in ContentGrid or in a layout
            // grid.
            moviePlayer.Stop();
            moviePlayer.Close();
            ((Panel)moviePlayer.Parent).Children.Remove(moviePlayer);
        }

        private void CloseExclusiveKeyMovie()
        {
            if (m_exclusiveMoviePlayer != null)
            {
                CloseKeyMovie(m_exclusiveMoviePlayer);
                m_exclusiveMoviePlayer = null;
            }
        }
    }
}
