/*
 * Compares the entry with the expected password ordinally, so case and every character must match.
 * On a mismatch it clears the box and shows the wrong-password text, leaving the dialog open for
 * another try.
 */
using System;
using System.Windows;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// キーボードのロックパスワードを確認するダイアログです。
    /// 入力がパスワードと一致したときだけ DialogResult が true になります。
    /// </summary>
    public partial class PasswordConfirmationWindow : Window
    {
        private string m_password;

        public PasswordConfirmationWindow(string password, string helpText, string title)
        {
            InitializeComponent();

            m_password = password;
            HelpTextBlock.Text = helpText;
            // A null title falls back to the application name.
            Title = title ?? Properties.Resources.ApplicationName;
            PasswordBox.Focus();
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.Compare(PasswordBox.Password, m_password, StringComparison.Ordinal) == 0)
            {
                DialogResult = true;
            }
            else
            {
                PasswordBox.Clear();
                WrongPasswordTextBlock.Visibility = Visibility.Visible;
            }
            e.Handled = true;
        }
    }
}
