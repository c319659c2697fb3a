/*
 * Takes the command from the first argument. Import and export run their dialogs and report
 * failures through Report. Colors and combos load the keyboard, edit it in memory and save it back
 * to the same path only when something changed. Exit codes are 0 for success or no change, 1 for a
 * refused password or failed dialog, and 2 for bad usage. Every command except import asks for the
 * password of a locked keyboard first.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Bririvia.Data.Keyboard;
using Bririvia.Ipc;

namespace Bririvia.KeyboardEditor.Example
{
    /// <summary>
    /// キーボード編集ダイアログの使用例です。コマンドラインのキーボードファイルに対してダイアログを開き、
    /// 変更があれば保存して、保存またはインポートしたキーボードを起動中のキーボードアプリに知らせます。
    /// </summary>
    internal static class Program
    {
        private const string Usage =
            "usage: KeyboardEditorExample colors <file.keyboard>\n" +
            "       KeyboardEditorExample combos <file.keyboard>\n" +
            "       KeyboardEditorExample export <file.keyboard> <package.zip>\n" +
            "       KeyboardEditorExample import [<package.zip>]";

        [STAThread]
        private static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : null;
            if (command == "import")
            {
                var importWindow = new ImportWindow(args.Length > 1 ? Path.GetFullPath(args[1]) : null);
                if (importWindow.ShowDialog() != true)
                {
                    return Report(importWindow.Exception, importWindow.BackupDataRecoverErrorOccurred, importWindow.BackupFilePath);
                }
                NotifyKeyboardSaved(importWindow.ImportedFilePath);
                return 0;
            }
            // Import is handled above, so this covers the rest: export needs three arguments, the
            // others two. Example: "export a.keyboard" has length 2 and prints the usage.
            if (args.Length < (command == "export" ? 3 : 2))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            // ファイル名だけならキーボードアプリのキーボードフォルダーのファイル（アプリに知らせるのはファイル名だけ）
            string path = Path.GetFullPath(Path.GetFileName(args[1]) == args[1] ? Path.Combine(CustomKeyboard.GetFolderPath(), args[1]) : args[1]);
            // An unknown command is rejected only after this load and the password check, in the
            // default branch below.
            CustomKeyboard keyboard = CustomKeyboard.Load(path);

            // 編集画面に入るためのロックパスワード
            if (!string.IsNullOrWhiteSpace(keyboard.LockPassword) &&
                new PasswordConfirmationWindow(keyboard.LockPassword, "This keyboard is locked. Enter its password to edit it.", null).ShowDialog() != true)
            {
                return 1;
            }

            bool changed;
            switch (command)
            {
                case "colors":
                    var colorSets = new ObservableCollection<KeyButtonColorSet>(keyboard.ColorSets);
                    var colorSetWindow = new ColorSetWindow(keyboard.KeyLayouts, colorSets);
                    changed = colorSetWindow.ShowDialog() == true && colorSetWindow.IsChanged;
                    // The edited list is written back even when nothing changed; only changed
                    // decides whether the file is saved.
                    keyboard.ColorSets = colorSets.ToList();
                    break;
                case "combos":
                    changed = EditCombos(keyboard);
                    break;
                case "export":
                    // Export returns directly, so the save below never runs for it.
                    var exportWindow = new ExportWindow(Path.GetFullPath(args[2]), keyboard);
                    return exportWindow.ShowDialog() == true ? 0 :
                        Report(exportWindow.Exception, exportWindow.BackupDataRecoverErrorOccurred, exportWindow.BackupFilePath);
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }

            if (changed)
            {
                CustomKeyboard.Save(path, keyboard);
                NotifyKeyboardSaved(path);
            }
            return 0;
        }

        /// <summary>
        /// レイアウトとキーのコンボ文字列プロパティ（[GameComboStringProperty]）を一つずつ編集します。
        /// </summary>
        private static bool EditCombos(CustomKeyboard keyboard)
        {
            // Layouts are visited before any keys. Each property with the attribute opens its own
            // dialog in turn, and cancelling one leaves that property unchanged but moves on to
            // the next.
            bool changed = false;
            foreach (object target in keyboard.KeyLayouts.Cast<object>().Concat(keyboard.KeyLayouts.SelectMany(layout => layout.Keys)))
            {
                foreach (PropertyInfo property in target.GetType().GetProperties())
                {
                    var attribute = (GameComboStringPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(GameComboStringPropertyAttribute));
                    if (attribute != null)
                    {
                        // The value is cast to string, so a marked property of another type throws
                        // InvalidCastException.
                        var comboWindow = new GameComboInputsWindow(attribute.ControllerElementType, (string)property.GetValue(target));
                        // Uses the key's text for IImageTextKey targets and the layout's name for
                        // KeyLayout targets; otherwise the part before " - " is empty. Example:
                        // key text A and property P give "A - P".
                        comboWindow.Title = ((target as IImageTextKey)?.Text ?? (target as KeyLayout)?.Name) + " - " + property.Name;
                        if (comboWindow.ShowDialog() == true)
                        {
                            property.SetValue(target, comboWindow.ComboInputsString);
                            changed = true;
                        }
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Returns 1 in every case so callers can use it as the exit code; both messages can be
        /// printed together.
        /// </summary>
        private static int Report(Exception exception, bool backupDataRecoverErrorOccurred, string backupFilePath)
        {
            if (exception != null)
            {
                Console.Error.WriteLine(exception.Message);
            }
            if (backupDataRecoverErrorOccurred)
            {
                Console.Error.WriteLine("The earlier file could not be put back; it stays at " + backupFilePath);
            }
            return 1;
        }

        /// <summary>
        /// 起動中のキーボードアプリに、キーボード（ファイル名）が保存されたことを知らせます。
        /// </summary>
        private static void NotifyKeyboardSaved(string path)
        {
            try
            {
                // Any exception from the IPC call is caught and printed, so the exit code still
                // reflects only the save.
                new ApplicationIpcClient().NotifyKeyboardSaved(Path.GetFileName(path));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("The keyboard app was not told: " + ex.Message);
            }
        }
    }
}
