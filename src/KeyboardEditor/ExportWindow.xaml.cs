/*
 * Exports a custom keyboard to a zip file on a worker thread while a modal window shows progress
 * and offers a Cancel button. ThreadProc copies every local image used by the keys into a
 * temporary folder, rewrites the key paths to point at those copies, saves the keyboard file
 * beside them, zips the folder and moves the zip onto the target path. An existing target is
 * renamed to a backup first, then deleted on success or moved back on failure. The outcome is
 * posted back to the UI thread, which closes the window by setting DialogResult. The two template
 * selectors pick XAML data templates by item value or type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using Bririvia.Data.Keyboard;
using Bririvia.Keyboard;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Diagnostics;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// Interaction logic for ExportWindow.xaml
    /// </summary>
    public partial class ExportWindow : Window
    {
        public ExportWindow(string path, object exportData)
        {
            this.InitializeComponent();

            this.Title = Properties.Resources.ExportWindowTitle;
            this.ExportingMessage.Text = Properties.Resources.ExportingMessage;

            // The worker gets path and exportData as one Tuple because a ParameterizedThreadStart
            // passes a single object.
            this.m_thread = new Thread(this.ThreadProc);

            // Starting at Loaded priority lets the window appear and render its message before the
            // export work begins.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.m_thread.Start(new Tuple<string, object>(path, exportData));
                }),
                DispatcherPriority.Loaded,
                null);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }

        /// <summary>
        /// While the worker runs, closing only raises the cancel flag and is refused. The worker's
        /// final UI callback clears m_thread and sets DialogResult, which closes the window again,
        /// and this time the close goes through.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.m_thread != null)
            {
                Thread.VolatileWrite(ref this.m_canceled, 1);
                this.CancelButton.IsEnabled = false;
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Exception, BackupFilePath and BackupDataRecoverErrorOccurred are set on the UI thread
        /// just before DialogResult, so the caller can read them once the dialog returns.
        /// </summary>
        public Exception Exception { get; private set; }
        public string BackupFilePath { get; private set; }
        public bool BackupDataRecoverErrorOccurred { get; private set; }

        private Thread m_thread;
        /// <summary>
        /// The cancel flag is 0 or 1. The UI thread writes it and the worker reads it, both through
        /// Thread.VolatileWrite and VolatileRead.
        /// </summary>
        private byte m_canceled;

        /// <summary>
        /// Each cancel check jumps to CHECK_CANCEL, leaving completed false, so the cleanup below
        /// treats a cancel like a failure.
        /// </summary>
        private void ThreadProc(object param)
        {
            var completed = false;
            string tempResourceFolder = null;
            Exception exception = null;
            var tuple = (Tuple<string, object>)param;
            var path = tuple.Item1;
            var exportData = tuple.Item2;
            string tempZipFile = null;
            string zipBackPath = null;
            var backupDataRecoverErrorOccurred = false;

            CustomKeyboard customKeyboard = null;
            string folderName = null;
            List<KeyLayout> keyLayouts = null;

            if (Thread.VolatileRead(ref this.m_canceled) == 0)
            {
                try
                {
                    // 一時リソースフォルダを作る
                    var baseTempResourceFolder = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(path));
                    tempResourceFolder = baseTempResourceFolder;
                    var folderNumber = 2;
                    while (Directory.Exists(tempResourceFolder) || File.Exists(tempResourceFolder))
                    {
                        tempResourceFolder = baseTempResourceFolder + "(" + folderNumber + ")";
                        ++folderNumber;
                    }

                    Directory.CreateDirectory(tempResourceFolder);

                    if (exportData is CustomKeyboard)
                    {
                        customKeyboard = ((CustomKeyboard)exportData).Clone();
                        folderName = customKeyboard.Name;
                        keyLayouts = customKeyboard.KeyLayouts;
                    }
                    // The images go into a subfolder named after the keyboard. The keyboard file
                    // is saved next to that subfolder, so the zip holds both at its root.
                    var resourceFolder = Path.Combine(tempResourceFolder, folderName);

                    if (Thread.VolatileRead(ref this.m_canceled) != 0)
                    {
                        goto CHECK_CANCEL;
                    }

                    // Maps each source image path to its new path, relative to the zip root. Keys
                    // compare case-insensitively, so one file used by several keys is copied once.
                    var resourcePathDictionary = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

                    // 実際にパスを変更する
                    foreach (var keyLayout in keyLayouts)
                    {
                        foreach (var key in keyLayout.Keys)
                        {
                            if (key is IImageTextKey)
                            {
                                var imageTextKey = (IImageTextKey)key;
                                // Paths that start with ResFilePrefix are left unchanged, and so
                                // are empty ones. Only other paths are copied and rewritten.
                                if (!string.IsNullOrEmpty(imageTextKey.DisplayFile) &&
                                !imageTextKey.DisplayFile.StartsWith(CustomKeyboard.ResFilePrefix))
                                {
                                    if (File.Exists(imageTextKey.DisplayFile))
                                    {
                                        CopyResourceFileToResourceFolder(imageTextKey.DisplayFile, resourceFolder, folderName, resourcePathDictionary);
                                        imageTextKey.DisplayFile = resourcePathDictionary[imageTextKey.DisplayFile];
                                    }
                                    else
                                    {
                                        // A referenced image that no longer exists on disk is
                                        // dropped from the key rather than failing the export.
                                        imageTextKey.DisplayFile = null;
                                    }
                                }
                            }

                            if (Thread.VolatileRead(ref this.m_canceled) != 0)
                            {
                                goto CHECK_CANCEL;
                            }
                        }
                    }

                    // コアファイルを保存
                    if (customKeyboard != null)
                    {
                        // The lock password is cleared on the keyboard being written, so the
                        // exported file carries none.
                        customKeyboard.LockPassword = null;
                        // For example, with a name of "MyBoard" the file is saved at
                        // "<temp>\MyBoard" plus FileExtension, next to the "MyBoard" image
                        // subfolder.
                        CustomKeyboard.Save(resourceFolder + CustomKeyboard.FileExtension, customKeyboard);
                    }

                    if (Thread.VolatileRead(ref this.m_canceled) != 0)
                    {
                        goto CHECK_CANCEL;
                    }

                    var exportFolder = Path.GetDirectoryName(path);
                    // テンポラリファイルのパスを決める
                    do
                    {
                        // The zip is first built under a random unused name in the target's own
                        // folder. That way an existing file at path is only touched once the
                        // archive exists.
                        tempZipFile = Path.Combine(exportFolder, Path.GetRandomFileName());
                    } while (File.Exists(tempZipFile) || Directory.Exists(tempZipFile));

                    // 圧縮する
                    ZipFile.CreateFromDirectory(tempResourceFolder, tempZipFile);

                    // ファイルが存在したら、バックアップする
                    if (File.Exists(path))
                    {
                        var pathWOExt = Path.GetFileNameWithoutExtension(path);
                        var ext = Path.GetExtension(path);
                        // An existing "MyBoard.zip" is renamed to "MyBoard" + BackupDataSuffix +
                        // ".zip". If that name is taken, a number is added after the suffix,
                        // starting at 2.
                        zipBackPath = Path.Combine(exportFolder, pathWOExt + Properties.Resources.BackupDataSuffix + ext);
                        var backupNumber = 2;
                        while (File.Exists(zipBackPath) || Directory.Exists(zipBackPath))
                        {
                            zipBackPath = Path.Combine(exportFolder, pathWOExt + Properties.Resources.BackupDataSuffix + backupNumber + ext);
                            ++backupNumber;
                        }
                        File.Move(path, zipBackPath);
                    }

                    // ファイルを移動する
                    File.Move(tempZipFile, path);

                    // Waits two seconds on the worker before success is recorded.
                    Thread.Sleep(2000);

                    completed = true;
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }

        // Cleanup runs after success, cancel and exception alike, so every step below checks that
        // its file or folder actually exists.
        CHECK_CANCEL:
            if (tempZipFile != null && File.Exists(tempZipFile))
            {
                try
                {
                    // A temporary zip left here means the move onto path did not happen.
                    File.Delete(tempZipFile);
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
            }

            if (zipBackPath != null && File.Exists(zipBackPath))
            {
                if (completed)
                {
                    try
                    {
                        // On success the backup is no longer needed. A delete failure is only
                        // logged, and the export still counts as completed.
                        File.Delete(zipBackPath);
                    }
                    catch (Exception ex)
                    {
                        ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                    }
                }
                else
                {
                    try
                    {
                        // On failure a partly written or moved file at path is removed first, so
                        // the backup can be moved back under the original name.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        File.Move(zipBackPath, path);
                    }
                    catch (Exception ex)
                    {
                        ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                        // Tells the caller that the original file may now exist only under
                        // BackupFilePath.
                        backupDataRecoverErrorOccurred = true;
                    }
                }
            }

            if (tempResourceFolder != null && Directory.Exists(tempResourceFolder))
            {
                try
                {
                    Directory.Delete(tempResourceFolder, true);
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
            }
            
            // Results are handed to the UI thread because the window's properties and DialogResult
            // may only be set there. Setting DialogResult is also what ends the dialog.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.Exception = exception;
                    this.BackupDataRecoverErrorOccurred = backupDataRecoverErrorOccurred;
                    this.BackupFilePath = zipBackPath;
                    this.m_thread = null;
                    this.DialogResult = completed;
                }),
                DispatcherPriority.Normal,
                null);
        }

        /// <summary>
        /// Copies resourceFile into resourceFolder once and records its zip-relative path in
        /// resourcePathDictionary. Later calls for the same source path return at once.
        /// </summary>
        private void CopyResourceFileToResourceFolder(string resourceFile, string resourceFolder, string resourceFolderName, Dictionary<string, string> resourcePathDictionary)
        {
            if (!resourcePathDictionary.ContainsKey(resourceFile))
            {
                // リソースフォルダがなければ作る
                if (!Directory.Exists(resourceFolder))
                {
                    // The subfolder is created only when the first image is copied. A keyboard
                    // with no images never gets one.
                    Directory.CreateDirectory(resourceFolder);
                }

                var fileNameWOE = Path.GetFileNameWithoutExtension(resourceFile);
                var ext = Path.GetExtension(resourceFile);
                var candidate = 2;
                var destPath = Path.Combine(resourceFolder, fileNameWOE + ext);
                // Two different sources named "a.png" become "a.png" and "a(2).png", so neither
                // overwrites the other.
                while (File.Exists(destPath))
                {
                    destPath = Path.Combine(resourceFolder, fileNameWOE + "(" + candidate + ")" + ext);
                    ++candidate;
                }

                File.Copy(resourceFile, destPath);
                var attrs = File.GetAttributes(destPath);
                if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Clearing ReadOnly on the copy keeps the recursive delete of the temporary
                    // folder from failing on it.
                    File.SetAttributes(destPath, attrs & ~FileAttributes.ReadOnly);
                }
                // Stores a path such as "MyBoard\a(2).png", relative to the folder that is zipped,
                // not the absolute temporary path.
                resourcePathDictionary[resourceFile] = Path.Combine(resourceFolderName, Path.GetFileName(destPath));
            }
        }
    }

    /// <summary>
    /// Picks the data template for an EyeConFunctionToggleKeyTypes value by looking up a Resources
    /// key that matches the enum member's name.
    /// </summary>
    public class EyeConFunctionTemplateSelector : DataTemplateSelector
    {
        
        /// <summary>
        /// Starts empty. Templates must be added under the keys used in SelectTemplate, or the
        /// lookup yields nothing.
        /// </summary>
        public ResourceDictionary Resources { get; set; }

        public EyeConFunctionTemplateSelector() : base()
        {
            this.Resources = new ResourceDictionary();

        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = null;

            if (item is EyeConFunctionToggleKeyTypes)
            {
                switch ((EyeConFunctionToggleKeyTypes)(item))
                {
                    case EyeConFunctionToggleKeyTypes.LeftClick:
                        template = (DataTemplate)Resources["LeftClick"];
                        break;

                    case EyeConFunctionToggleKeyTypes.RightClick:
                        template = (DataTemplate)Resources["RightClick"];
                        break;

                    case EyeConFunctionToggleKeyTypes.DoubleClick:
                        template = (DataTemplate)Resources["DoubleClick"];
                        break;

                    case EyeConFunctionToggleKeyTypes.Drag:
                        template = (DataTemplate)Resources["Drag"];
                        break;

                    case EyeConFunctionToggleKeyTypes.Scroll:
                        template = (DataTemplate)Resources["Scroll"];
                        break;

                    case EyeConFunctionToggleKeyTypes.EyeInputSwitch:
                        template = (DataTemplate)Resources["EyeInputSwitch"];
                        break;

                    case EyeConFunctionToggleKeyTypes.ExtendedFunction:
                        template = (DataTemplate)Resources["ExtendedFunction"];
                        break;

                    case EyeConFunctionToggleKeyTypes.MagnifyingGlass:
                        template = (DataTemplate)Resources["MagnifyingGlass"];
                        break;
                }
            }

            // Null is returned for items that are not EyeConFunctionToggleKeyTypes and for enum
            // values that have no case above.
            return template;
        }
    }

    /// <summary>
    /// Picks a combo-input template by the item's runtime type: wait times, or element values for
    /// each supported game controller.
    /// </summary>
    class GameComboInputDataTemplateSelector : DataTemplateSelector
    {
        public ResourceDictionary Resources { get; set; }

        public GameComboInputDataTemplateSelector() : base()
        {
            this.Resources = new ResourceDictionary();
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = null;

            if (item is WaitTimeData)
            {
                template = (DataTemplate)Resources["WaitTimeDataTemplate"];
            }
            else if (item is GameControllerElementValue<NintendoSwitchElements>)
            {
                template = (DataTemplate)Resources["NintendoSwitchComboInputDataTemplate"];
            }
            else if (item is GameControllerElementValue <PlayStation3Elements>)
            {
                template = (DataTemplate)Resources["PlayStation3ComboInputDataTemplate"];
            }
            else if (item is GameControllerElementValue<PlayStation4Elements>)
            {
                template = (DataTemplate)Resources["PlayStation4ComboInputDataTemplate"];
            }
            else if (item is GameControllerElementValue<XBox360Elements>)
            {
                template = (DataTemplate)Resources["XBox360ComboInputDataTemplate"];
            }
            else if (item is GameControllerElementValue<XBoxOneElements>)
            {
                template = (DataTemplate)Resources["XBoxOneComboInputDataTemplate"];
            }

            // Any other item type gets null.
            return template;
        }
    }
}
