/*
 * Lists the keyboard files in the custom keyboard folder by name without extension, in sorted
 * order. Accept is enabled only while one is selected; accepting loads that file into Keyboard and
 * closes with DialogResult true.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Bririvia.Data.Keyboard;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// 共有キーボードフォルダのキーボードを選んで読み込むダイアログです。
    /// </summary>
    public partial class OpenCustomKeyboardWindow : Window
    {
        public OpenCustomKeyboardWindow()
        {
            InitializeComponent();

            string folder = CustomKeyboard.GetFolderPath();
            // With no folder, ItemsSource stays unset and the list shows nothing.
            if (Directory.Exists(folder))
            {
                KeyboardListBox.ItemsSource = Directory.GetFiles(folder, "*" + CustomKeyboard.FileExtension)
                    .Select(Path.GetFileNameWithoutExtension).OrderBy(name => name).ToList();
            }
        }

        public CustomKeyboard Keyboard { get; private set; }

        private void KeyboardListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AcceptButton.IsEnabled = KeyboardListBox.SelectedItem != null;
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            string name = KeyboardListBox.SelectedItem as string;
            if (name != null)
            {
                // The path is rebuilt from the name plus FileExtension. An exception from Load
                // leaves DialogResult unset and propagates out of the handler.
                Keyboard = CustomKeyboard.Load(Path.Combine(CustomKeyboard.GetFolderPath(), name + CustomKeyboard.FileExtension));
                DialogResult = true;
            }
            e.Handled = true;
        }
    }
}
