/*
 * Asks how to import a keyboard whose name already exists: overwrite it, or import under another
 * name. The constructor proposes the first free name of the form name(2), name(3) in the file's
 * folder and preselects overwrite. When overwriting a keyboard whose file carries a lock password,
 * the user must first pass PasswordConfirmationWindow. After a true DialogResult the caller reads
 * OverWrite, KeyboardName and KeyboardFile.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Bririvia.Keyboard;

namespace Bririvia.KeyboardEditor
{
	public partial class ImportExistingKeyboardWindow : Window
	{
		private bool m_isKeyboard;

		public ImportExistingKeyboardWindow(string keyboardName, string keyboardFile, bool isKeyboard)
		{
			this.InitializeComponent();

			m_isKeyboard = isKeyboard;

			ImportingKeyboardRun.Text = Bririvia.KeyboardEditor.Properties.Resources.ImportingKeyboardRunText;
			OtherImportNameLabel.Content = Bririvia.KeyboardEditor.Properties.Resources.OtherImportNameLabelText;

			this.KeyboardNameLabel.Text = keyboardName;
			this.KeyboardName = keyboardName;
			this.KeyboardFile = keyboardFile;

			string keyboardDir = Path.GetDirectoryName(keyboardFile);
			string extention = Path.GetExtension(keyboardFile);
			int postfixNumber = 2;

			string newKeyboardName;
			// Numbers start at 2 and rise until no file with that name and the original extension
			// exists beside the original. Example: if name(2) exists, the suggestion is name(3).
			do
			{
				newKeyboardName = keyboardName + "(" + postfixNumber.ToString() + ")";
				postfixNumber++;
			} while (File.Exists(Path.Combine(keyboardDir, newKeyboardName + extention)));

			this.KeyboardNameTextBox.Text = newKeyboardName;

			this.OverWriteImportRadioButton.IsChecked = true;
		}

		public string KeyboardName
		{
			get;
			private set;
		}

		public string KeyboardFile
		{
			get;
			private set;
		}

		public Boolean OverWrite
		{
			get;
			private set;
		}

		private void ImportTypeRadioButton_Checked(Object sender, RoutedEventArgs e)
		{
			this.UpdateAcceptButtonEnabled();
			e.Handled = true;
		}

		private void KeyboardNameTextBox_TextChanged(Object sender, TextChangedEventArgs e)
		{
			this.UpdateAcceptButtonEnabled();
			e.Handled = true;
		}

		/// <summary>
		/// Overwrite needs no name, so accept is enabled. Otherwise the new name must not be empty
		/// or whitespace.
		/// </summary>
		private void UpdateAcceptButtonEnabled()
		{
			Boolean isEnable = false;

			if (this.OverWriteImportRadioButton.IsChecked == true)
			{
				isEnable = true;
			}
			else
			{
				if (!String.IsNullOrWhiteSpace(this.KeyboardNameTextBox.Text))
				{
					isEnable = true;
				}
			}

			this.AcceptButton.IsEnabled = isEnable;
		}

		private void AcceptButton_Click(Object sender, RoutedEventArgs e)
		{
			if (this.OverWriteImportRadioButton.IsChecked == true)
			{
				// OverWrite判定
				try
				{
					String password = null;
					String helpText = null;

					// Only keyboards are loaded to read a lock password. In any other case
					// password stays null and no prompt appears.
					if (m_isKeyboard)
					{
						password = Data.Keyboard.CustomKeyboard.Load(this.KeyboardFile).LockPassword;
						helpText = Bririvia.KeyboardEditor.Properties.Resources.PasswordLockMessageForOverwrite;
					}

					if (!String.IsNullOrWhiteSpace(password))
					{
						PasswordConfirmationWindow passwordWindow = new PasswordConfirmationWindow(password, helpText, null);
						passwordWindow.Owner = this;

						// Cancelling the password dialog returns without setting DialogResult, so
						// this window stays open.
						if (passwordWindow.ShowDialog() != true)
						{
							e.Handled = true;
							return;
						}
					}
				}
				catch (System.Exception ex)
				{
					// A failure while loading or prompting is only traced, and the overwrite still
					// goes ahead.
					ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.ToString());
				}

				this.OverWrite = true;
			}
			else
			{
				this.OverWrite = false;
				// KeyboardFile keeps the original path; a renamed import changes only the name.
				this.KeyboardName = this.KeyboardNameTextBox.Text;
			}

			this.DialogResult = true;
			e.Handled = true;
		}

		private void CancelButton_Click(Object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			e.Handled = true;
		}
	}
}
