/*
 * Lets the user edit a keyboard's list of key color sets on working copies and apply the result
 * only when the dialog is accepted. The constructor clones every source set and records which
 * clone came from which original. Add, import, remove and color-picking change only the working
 * list. Accept checks the list, removes deleted originals, copies each edited clone back onto its
 * original, renames the references held by keys, and appends new sets. Cancel leaves the source
 * list and its objects untouched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Bririvia.Data.Keyboard;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// ColorSetWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorSetWindow : Window
    {
        /// <summary>
        /// Every key in these layouts is searched to find the keys that point at a color set, both
        /// when a set is removed and when it is renamed.
        /// </summary>
        private IEnumerable<KeyLayout> m_keyLayoutCollection;
        /// <summary>
        /// The caller's list; it is changed only in AcceptButton_Click, by removals and additions,
        /// while existing entries are updated in place.
        /// </summary>
        private ObservableCollection<KeyButtonColorSet> m_sourceColorSetList;
        /// <summary>
        /// Working list shown in the list box; holds clones of source sets plus any sets added or
        /// imported during this session.
        /// </summary>
        private ObservableCollection<KeyButtonColorSet> m_colorSetList;
        /// <summary>
        /// Maps each clone to the source object it was copied from. Sets that were added or
        /// imported have no entry, which is how AcceptButton_Click tells them apart and appends
        /// them instead of updating an original.
        /// </summary>
        private Dictionary<KeyButtonColorSet, KeyButtonColorSet> m_colorSetDictionary;
        /// <summary>
        /// Originals whose clones were removed; they are taken out of the source list only when the
        /// dialog is accepted.
        /// </summary>
        private List<KeyButtonColorSet> m_deletedColorSetList;

        /// <summary>
        /// Set to true by add, remove, import, color picking and renames found on accept; nothing
        /// in this class sets it back to false.
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        ///  パレットとして使えそうなカラーデフォルト値です
        /// </summary>
        public static KeyButtonColorSet[] DefaultColorSets
        {
            // Builds a new array of new objects on each read, so a caller that changes one of the
            // returned sets does not affect later reads.
            get
            {
                return new KeyButtonColorSet[]{
                    new KeyButtonColorSet()
                    {
                        Name = "青", 

                        BackgroundColor = Colors.Blue,
                        ForegroundColor = Colors.White,
                        BorderColor = Colors.Transparent,
                        GazeFocusColor = Colors.Red,
                        GazeFocusFillColor = Colors.Red,
                        GazeFocusForegroundColor = Colors.White,
                        MouseOverFrameColor = Colors.White,
                        PointGradientColor1 = Color.FromArgb(102, 255, 255, 255),
                        PointGradientColor2 = Color.FromArgb(0, 255, 255, 255),
                        CheckedBackgroundColor = Color.FromArgb(255, 0, 140, 255),
                        UncheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        UncheckedMarkColor = Colors.Gray,
                        CheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        CheckedMarkColor = Colors.Red
                    },

                    new KeyButtonColorSet()
                    {
                        Name = "赤", 
                        
                        BackgroundColor = Colors.Red,
                        ForegroundColor = Colors.White,
                        BorderColor = Colors.Transparent,
                        GazeFocusColor = Colors.Blue,
                        GazeFocusFillColor = Colors.Blue,
                        GazeFocusForegroundColor = Colors.White,
                        MouseOverFrameColor = Colors.White,
                        PointGradientColor1 = Color.FromArgb(102, 255, 255, 255),
                        PointGradientColor2 = Color.FromArgb(0, 255, 255, 255),
                        CheckedBackgroundColor = Color.FromArgb(255, 255, 0, 255),
                        UncheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        UncheckedMarkColor = Colors.Gray,
                        CheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        CheckedMarkColor = Colors.Red
                    },

                    new KeyButtonColorSet()
                    {
                        Name = "緑",

                        BackgroundColor = Color.FromArgb(255, 24, 77, 9),
                        ForegroundColor = Colors.White,
                        BorderColor = Colors.Transparent,
                        GazeFocusColor = Colors.Red,
                        GazeFocusFillColor = Colors.Red,
                        GazeFocusForegroundColor = Colors.White,
                        MouseOverFrameColor = Colors.White,
                        PointGradientColor1 = Color.FromArgb(102, 255, 255, 255),
                        PointGradientColor2 = Color.FromArgb(0, 255, 255, 255),
                        CheckedBackgroundColor = Color.FromArgb(255, 46, 147, 17),
                        UncheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        UncheckedMarkColor = Colors.Gray,
                        CheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        CheckedMarkColor = Colors.Red
                    },

                    new KeyButtonColorSet()
                    {
                        Name = "紫",

                        BackgroundColor = Color.FromArgb(255, 42, 22, 73),
                        ForegroundColor = Colors.White,
                        BorderColor = Colors.Transparent,
                        GazeFocusColor = Colors.Red,
                        GazeFocusFillColor = Colors.Red,
                        GazeFocusForegroundColor = Colors.White,
                        MouseOverFrameColor = Colors.White,
                        PointGradientColor1 = Color.FromArgb(102, 255, 255, 255),
                        PointGradientColor2 = Color.FromArgb(0, 255, 255, 255),
                        CheckedBackgroundColor = Color.FromArgb(255, 82, 43, 143),
                        UncheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        UncheckedMarkColor = Colors.Gray,
                        CheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        CheckedMarkColor = Colors.Red
                    },

                    new KeyButtonColorSet()
                    {
                        Name = "黒",
                        
                        BackgroundColor = Colors.Black,
                        ForegroundColor = Colors.White,
                        BorderColor = Colors.Transparent,
                        GazeFocusColor = Colors.White,
                        GazeFocusFillColor = Colors.White,
                        GazeFocusForegroundColor = Colors.Black,
                        MouseOverFrameColor = Colors.White,
                        PointGradientColor1 = Color.FromArgb(102, 255, 255, 255),
                        PointGradientColor2 = Color.FromArgb(0, 255, 255, 255),
                        CheckedBackgroundColor = Colors.Black,
                        UncheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        UncheckedMarkColor = Colors.Gray,
                        CheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        CheckedMarkColor = Colors.Red
                    },

                    new KeyButtonColorSet()
                    {
                        Name = "EyeCon",

                        BackgroundColor = Color.FromArgb(255, 15, 70, 110),
                        ForegroundColor = Colors.White,
                        BorderColor = Colors.Transparent,
                        GazeFocusColor = Colors.Red,
                        GazeFocusFillColor = Colors.Red,
                        GazeFocusForegroundColor = Colors.White,
                        MouseOverFrameColor = Colors.White,
                        PointGradientColor1 = Color.FromArgb(102, 255, 255, 255),
                        PointGradientColor2 = Color.FromArgb(0, 255, 255, 255),
                        CheckedBackgroundColor = Color.FromArgb(255, 15, 70, 110),
                        UncheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        UncheckedMarkColor = Colors.Gray,
                        CheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                        CheckedMarkColor = Colors.Red
                    }
                };
            }
        }

        public ColorSetWindow(IEnumerable<KeyLayout> keyLayoutCollection, ObservableCollection<KeyButtonColorSet> sourceColorSet)
        {
            // The list box binding comes last, after the working list has been filled, so the box
            // opens showing every cloned set.
            InitializeComponent();

            m_keyLayoutCollection = keyLayoutCollection;

            m_sourceColorSetList = sourceColorSet;
            m_colorSetList = new ObservableCollection<KeyButtonColorSet>();

            m_colorSetDictionary = new Dictionary<KeyButtonColorSet, KeyButtonColorSet>();

            m_deletedColorSetList = new List<KeyButtonColorSet>();

            foreach (KeyButtonColorSet item in m_sourceColorSetList)
            {
                // The clone is what the user edits, while the key in the dictionary keeps the
                // original, so an edit stays off the source until Accept.
                KeyButtonColorSet colorSet = item.Clone();
                m_colorSetList.Add(colorSet);
                m_colorSetDictionary[colorSet] = item;
            }

            ColorListBox.ItemsSource = this.m_colorSetList;
        }

        private void AddColorButton_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonColorSet colorSet = new KeyButtonColorSet()
            {
                Name = GetUniqueColorName(Properties.Resources.NewColorName),

                BackgroundColor = Colors.Blue,
                ForegroundColor = Colors.White,
                BorderColor = Colors.Transparent,
                GazeFocusColor = Colors.Red,
                GazeFocusFillColor = Colors.Red,
                GazeFocusForegroundColor = Colors.White,
                MouseOverFrameColor = Colors.White,
                PointGradientColor1 = Color.FromArgb(102, 255, 255, 255),
                PointGradientColor2 = Color.FromArgb(0, 255, 255, 255),
                CheckedBackgroundColor = Color.FromArgb(255, 0, 140, 255),
                UncheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                UncheckedMarkColor = Colors.Gray,
                CheckedMarkBorderColor = Color.FromArgb(255, 64, 64, 64),
                CheckedMarkColor = Colors.Red
            };
            // The new set is selected at once, which raises SelectionChanged and puts it into the
            // edit grid.
            this.m_colorSetList.Add(colorSet);
            this.ColorListBox.SelectedItem = colorSet;
            this.ColorListBox.ScrollIntoView(colorSet);

            this.IsChanged = true;
            e.Handled = true;
        }
        // 同じ名前の色セットがあったら連番を付ける パレットのような使い方のために重複は許す
        private string GetUniqueColorName(string name)
        {
            // On the first pass nameAppend is 1, so the bare name is tried first; later passes add
            // the suffix from 2 upward. For example, if "X" and X with suffix 2 already exist, the
            // loop checks "X", then suffix 2, then suffix 3, and returns the third.
            string uniqueName = name;
            var nameAppend = 1;

            do
            {
                if (nameAppend > 1)
                {
                    uniqueName = name + string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.NumberSuffixFormat, nameAppend);
                }
                nameAppend++;
            } while (this.m_colorSetList.Count(colorSet => string.Compare(colorSet.Name, uniqueName, StringComparison.CurrentCulture) == 0) > 0);

            return uniqueName;
        }
        private void RemoveColorButton_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonColorSet selectedColorSet = this.ColorListBox.SelectedItem as KeyButtonColorSet;
            if (selectedColorSet != null)
            {
                // Only sets that came from the source list can be referenced by keys, so the
                // reference check and the deletion record apply to them alone; a set added or
                // imported during this session is just dropped from the list.
                if (m_colorSetDictionary.ContainsKey(selectedColorSet))
                {
                    // The search uses the original object, because keys refer to the source set
                    // and not to its clone.
                    KeyButtonColorSet searchColorSet = m_colorSetDictionary[selectedColorSet];

                    // このセットを参照してるキーが残っていたら削除できない
                    if (this.m_keyLayoutCollection.SelectMany(layout => layout.Keys, (layout, key) => new { layout, key }).Where(a => a.key.ColorSet == searchColorSet).Select(a => a.key).Count() > 0)
                    {
                        MessageBox.Show(this, Properties.Resources.UsedColorCanNotDeleteMessage, Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    m_deletedColorSetList.Add(searchColorSet);
                    // With its mapping gone, the clone can no longer be copied back onto the
                    // original on Accept, even if it were somehow returned to the list.
                    m_colorSetDictionary.Remove(selectedColorSet);
                }

                // The index is read before removal so the selection can stay at the same position
                // afterwards.
                int selectedIndex = this.ColorListBox.SelectedIndex;
                this.m_colorSetList.Remove(selectedColorSet);

                if (this.m_colorSetList.Count > 0)
                {
                    // When the last item was removed, the old index is now past the end and moves
                    // back by one; with three items and index 2 selected, two items remain and
                    // index 1 is selected.
                    if (this.m_colorSetList.Count <= selectedIndex)
                    {
                        selectedIndex--;
                    }
                    this.ColorListBox.SelectedIndex = selectedIndex;
                }

                this.IsChanged = true;
            }
            e.Handled = true;
        }

        private void ImportColorButton_Click(object sender, RoutedEventArgs e)
        {
            // 他のファイルを開いて色設定を足し込む
            OpenCustomKeyboardWindow openKeyboardWindow = new OpenCustomKeyboardWindow();
            openKeyboardWindow.Owner = this;
            if (openKeyboardWindow.ShowDialog() == true)
            {
                // Imported sets are added as they come, without cloning and without a dictionary
                // entry, so Accept appends them to the source list as new sets.
                foreach (KeyButtonColorSet colorSet in openKeyboardWindow.Keyboard.ColorSets)
                {
                    // Each imported name is checked against the list as it grows, so two imported
                    // sets that share a name also end up with different names.
                    colorSet.Name = GetUniqueColorName(colorSet.Name);
                    m_colorSetList.Add(colorSet);
                }
                this.IsChanged = true;
            }

            e.Handled = true;
        }

        private void ColorListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            KeyButtonColorSet selectedColorSet = this.ColorListBox.SelectedItem as KeyButtonColorSet;

            // The edit grid works directly on the selected clone, so its edits stay in the working
            // copy; with nothing selected the grid gets null and the remove button is disabled.
            EditGrid.DataContext = selectedColorSet;
            RemoveColorButton.IsEnabled = selectedColorSet != null;
        }

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Content != null)
            {
                // The button's Content is taken to be the Color to edit and is passed to the
                // picker as its starting value; a button whose Content is null is ignored.
                ColorPickerWindow colorPicker = new ColorPickerWindow((Color)button.Content);
                colorPicker.Owner = this;
                if (colorPicker.ShowDialog() == true)
                {
                    // The chosen color goes back into the button's Content; a cancelled picker
                    // changes nothing and does not set IsChanged.
                    button.Content = colorPicker.SelectedColor;
                    this.IsChanged = true;
                }
            }
            e.Handled = true;
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // An empty list is refused before anything is written, so the source list always keeps
            // at least one set after an accepted edit.
            if (m_colorSetList.Count <= 0)
            {
                MessageBox.Show(this, Properties.Resources.ColorSetCanNotEmptyMessage, Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 色名が重複してないかチェックする
            foreach (var colorSetGroup in this.m_colorSetList.GroupBy(colorSet => colorSet.Name))
            {
                if (colorSetGroup.Count() > 1)
                {
                    string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.ColorNameErrorMessageFormat, colorSetGroup.Key);
                    MessageBox.Show(this, message, Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // 削除した色を削除
            foreach (KeyButtonColorSet deletedKeyButtonColorSet in this.m_deletedColorSetList)
            {
                this.m_sourceColorSetList.Remove(deletedKeyButtonColorSet);
            }

            foreach (KeyButtonColorSet colorSet in this.m_colorSetList)
            {
                if (this.m_colorSetDictionary.ContainsKey(colorSet))
                {
                    KeyButtonColorSet sourceColorSet = this.m_colorSetDictionary[colorSet];

                    // ネームが変わったから置き換え
                    if (string.Compare(sourceColorSet.Name, colorSet.Name, StringComparison.CurrentCulture) != 0)
                    {
                        this.IsChanged = true;

                        // Keys that point at the original object get the new name written into
                        // ColorSetName; the keys keep their reference to the same object, which
                        // UpdateFrom then updates in place.
                        foreach (KeyButton key in this.m_keyLayoutCollection.SelectMany(layout => layout.Keys, (layout, key) => new { layout, key }).Where(a => a.key.ColorSet == sourceColorSet).Select(a => a.key))
                        {
                            key.ColorSetName = colorSet.Name;
                        }
                    }

                    // Copying into the original, rather than swapping in the clone, keeps the
                    // object that keys and the source list already refer to.
                    sourceColorSet.UpdateFrom(colorSet);
                }
                else
                {
                    // Sets with no dictionary entry, whether added or imported, become new members
                    // of the source list as they are.
                    this.m_sourceColorSetList.Add(colorSet);
                }
            }
            // Setting DialogResult to true closes the dialog.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false closes the dialog. Only the clones were edited, so the
            // source list and its sets stay as they were.
            this.DialogResult = false;
            e.Handled = true;
        }
    }
}
