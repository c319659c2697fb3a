/*
 * Imports a zipped keyboard definition package in a worker thread while the window shows progress.
 * The worker extracts the zip to a temporary folder and finds its one definition file. If that
 * name already exists, it asks on the UI thread whether to overwrite or rename. It rewrites
 * image-key resource paths while copying those files into a randomly named staging folder, saves
 * the definition to a staging file, moves any existing definition and resource folder aside as
 * backups, and then moves the staged items into place. Cancellation goes through m_canceled and is
 * checked between steps. Afterwards the worker removes temporary data, deletes backups on success
 * or restores them on failure, and posts the results and DialogResult back to the UI thread.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Threading;
using System.ComponentModel;
using System.Resources;

using Microsoft.Win32;

using Bririvia.Data.Keyboard;
using Bririvia.KeyboardEditor.Properties;
using Bririvia.Keyboard;

using DefinitionConstant = Bririvia.Data.Keyboard.CustomKeyboard;

namespace Bririvia.KeyboardEditor
{
	/// <summary>
	/// ImportWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class ImportWindow : Window
	{
		/// <summary>
		/// The flags are bytes because Thread.VolatileRead and VolatileWrite take a byte by
		/// reference and have no bool overload.
		/// </summary>
		private const byte FALSE	= 0;
		private const byte TRUE		= 1;

		/// <summary>
		/// Non-null from the import click until the worker's final posted callback clears it, and
		/// OnClosing uses it to tell whether an import is running.
		/// </summary>
		private Thread m_thread;
		/// <summary>
		/// Written on the UI thread (close request, declined name dialog) and read by the worker
		/// between steps, always through volatile calls.
		/// </summary>
		private byte m_canceled;

		/// <summary>
		/// A non-blank path pre-fills the box and enables Import; otherwise Import stays disabled
		/// until a file is picked.
		/// </summary>
		public ImportWindow(string importFilePath)
		{
			InitializeComponent();

			// タイトル設定
			this.Title = Properties.Resources.ImportWindowTitle;

			// インポートファイルパスの設定
			if(!string.IsNullOrWhiteSpace(importFilePath))
			{
				this.FileTextBox.Text		= importFilePath;
				this.ImportButton.IsEnabled	= true;
			}
		}

		/// <summary>
		/// While the worker runs, closing only requests cancellation and keeps the window open; the
		/// worker's final callback then sets DialogResult, which closes it.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if(m_thread != null)
			{
				Thread.VolatileWrite(ref m_canceled, TRUE);
				this.CancelButton.IsEnabled	= false;
				e.Cancel					= true;
			}

			base.OnClosing(e);
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();

			e.Handled	= true;
		}

		/// <summary>
		/// These are read by the caller after the dialog ends, and the worker's final callback sets
		/// all of them together.
		/// </summary>
		public Exception Exception { get; private set; }
		public bool BackupDataRecoverErrorOccurred { get; private set; }

		public string ImportedFilePath	{ get; private set; }
		public string BackupFilePath	{ get; private set; }
		public string BackupFolderPath	{ get; private set; }

		/// <summary>
		/// Opens in the last import folder if it still exists, else the user's Documents folder,
		/// and saves the chosen folder for next time.
		/// </summary>
		private void SelectFileButton_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = Properties.Resources.ImportFileFilter;

			// カスタムキーボードフォルダ設定
			if(!string.IsNullOrWhiteSpace(Properties.Settings.Default.ImportFolder) && Directory.Exists(Properties.Settings.Default.ImportFolder))
			{
				dialog.InitialDirectory	= Properties.Settings.Default.ImportFolder;
			}else{
				dialog.InitialDirectory	= Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}

			// 初期ファイル設定
			if(!string.IsNullOrWhiteSpace(FileTextBox.Text))
			{
				dialog.FileName	= FileTextBox.Text;
			}

			if(dialog.ShowDialog(this) == true)
			{
				Settings.Default.ImportFolder	= Path.GetDirectoryName(dialog.FileName);
				Properties.Settings.Default.Save();

				FileTextBox.Text			= dialog.FileName;
				this.ImportButton.IsEnabled	= true;
			}

			e.Handled = true;
		}

		/// <summary>
		/// Switches the window to its progress view and starts the worker with the path in the text
		/// box.
		/// </summary>
		private void ImportButton_Click(object sender, RoutedEventArgs e)
		{
			ImportingMessage.Text				= Properties.Resources.ImportingMessage;
			FileSelectGrid.Visibility			= Visibility.Hidden;
			ImportingGrid.Visibility			= Visibility.Visible;
			ImportProgress.IsIndeterminate		= true;

			m_thread = new Thread(new ParameterizedThreadStart(ThreadProc));

			// Loaded priority is below Render, so the progress view is drawn before the worker
			// starts.
			Dispatcher.BeginInvoke((Action)(() => {
				m_thread.Start(FileTextBox.Text);
			}), DispatcherPriority.Loaded);

			e.Handled = true;
		}

		/// <summary>
		/// Runs on the worker thread; param is the zip path, and every outcome, including cancel
		/// and exceptions, reaches the cleanup and the final UI callback below.
		/// </summary>
		private void ThreadProc(object param)
		{
			bool completed = false;

			string tmpFolder				= null;
			Exception exception				= null;
			bool backupDataRecoverErrorOccurred		= false;

			string targetDefinitionFile		= null;
			string targetResourceFolder		= null;
			string importingDefinitionFile	= null;
			string importingResourceFolder	= null;
			string targetBackupPath			= null;
			string targetResourceFolderBackupPath	= null;

			string srcDefinitionFile		= (string)param;

			// A cancel that arrives before the worker starts skips all work, so completed stays
			// false and nothing is touched.
			if(Thread.VolatileRead(ref m_canceled) == FALSE)
			{
				try
				{
					// The do/while(false) lets any break jump straight to cleanup with completed
					// still false, which triggers the restore path.
					do
					{
						// テンポラリフォルダを作る
						do
						{
							// Random names are retried until neither a file nor a folder has that
							// name.
							tmpFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
						}while(Directory.Exists(tmpFolder) || File.Exists(tmpFolder));
						Directory.CreateDirectory(tmpFolder);

						if(Thread.VolatileRead(ref m_canceled) != FALSE)
						{
							break;
						}

						// zipファイルを展開する
						ZipFile.ExtractToDirectory(srcDefinitionFile, tmpFolder);

						if(Thread.VolatileRead(ref m_canceled) != FALSE)
						{
							break;
						}

						// 定義ファイルを特定する
						bool isKeyboard			= true;
						string definitionFolder = DefinitionConstant.GetFolderPath();
						string definitionExtension = DefinitionConstant.FileExtension;
						// The search covers only the top level of the extracted package, and it
						// must hold exactly one definition file; zero or two throw.
						string[] files = Directory.GetFiles(tmpFolder, "*" + definitionExtension);
						if(files.Length != 1)
						{
							throw new InvalidDataException("Definition file's count is wrong.");
						}

						string definitionName = Path.GetFileNameWithoutExtension(files[0]);
						string definitionPath = Path.Combine(definitionFolder, definitionName + definitionExtension);

						if(File.Exists(definitionPath))
						{
							// Invoke blocks until the dialog finishes, so the worker sees the
							// chosen name or the captured exception before going on.
							this.Dispatcher.Invoke((Action)(() => {
								try
								{
									definitionName = ConfirmExistingDefinitionImportName(definitionName, definitionPath, isKeyboard);
									if(definitionName == null){
										Thread.VolatileWrite(ref m_canceled, TRUE);
									}
								}catch(Exception e){
									exception = e;
								}
							}), DispatcherPriority.Normal);

							if(exception != null)
							{
								break;
							}
						}

						// This also catches a declined name dialog, which sets the flag above.
						if(Thread.VolatileRead(ref m_canceled) != FALSE)
						{
							break;
						}

						// The resource folder shares the definition's base name, e.g. Foo.ext
						// pairs with the folder Foo.
						targetDefinitionFile	= Path.Combine(definitionFolder, definitionName + definitionExtension);
						targetResourceFolder	= Path.Combine(definitionFolder, definitionName);

						do
						{
							// The new definition and resources are staged under random names in
							// the same folder, so the final File.Move and Directory.Move are
							// renames within one folder.
							importingDefinitionFile	= Path.Combine(definitionFolder, Path.GetRandomFileName());
						}while(File.Exists(importingDefinitionFile) || Directory.Exists(importingDefinitionFile));

						do
						{
							importingResourceFolder	= Path.Combine(definitionFolder, Path.GetRandomFileName());
						}while(File.Exists(importingResourceFolder) || Directory.Exists(importingResourceFolder));

						// 定義ファイルを修正する
						object definition = null;
						List<KeyLayout> keyLayouts = null;
						if(isKeyboard)
						{
							// The stored name is set to the chosen name, so a renamed import saves
							// under its new name.
							CustomKeyboard keyboard = CustomKeyboard.Load(files[0]);
							keyLayouts	= keyboard.KeyLayouts;
							keyboard.Name	= definitionName;
							definition	= keyboard;
						}

						if(Thread.VolatileRead(ref m_canceled) != FALSE)
						{
							break;
						}

						// False means cancel, which breaks to cleanup.
						if(!CopyResourceFiles(keyLayouts, tmpFolder, importingResourceFolder, targetResourceFolder))
						{
							break;
						}

						// 定義ファイルを保存
						if(isKeyboard)
						{
							CustomKeyboard.Save(importingDefinitionFile, (CustomKeyboard)definition);
						}

						if(Thread.VolatileRead(ref m_canceled) != FALSE)
						{
							break;
						}

						// 既存の定義ファイルをバックアップする
						if(File.Exists(targetDefinitionFile))
						{
							// The first backup name is the definition name plus the backup suffix;
							// if a file or folder with that name or its definition path exists, 2,
							// 3, … are appended, e.g. Foo+suffix, then Foo+suffix+"2".
							string targetBackupResourceFolderPath = Path.Combine(definitionFolder, definitionName + Properties.Resources.BackupDataSuffix);
							string destBackDefinitionFilePath = targetBackupResourceFolderPath + definitionExtension;

							int index = 2;
							while(File.Exists(destBackDefinitionFilePath) || Directory.Exists(destBackDefinitionFilePath) || File.Exists(targetBackupResourceFolderPath) || Directory.Exists(targetBackupResourceFolderPath))
							{
								targetBackupResourceFolderPath = Path.Combine(definitionFolder, definitionName + Properties.Resources.BackupDataSuffix + index);
								destBackDefinitionFilePath = targetBackupResourceFolderPath + definitionExtension;
								index++;
							}

							targetBackupPath					= destBackDefinitionFilePath;
							targetResourceFolderBackupPath		= targetBackupResourceFolderPath;

							// The backup paths are recorded before the moves, so a failure from
							// here on can be rolled back by the restore branch.
							File.Move(targetDefinitionFile, targetBackupPath);
							if(Directory.Exists(targetResourceFolder))
							{
								Directory.Move(targetResourceFolder, targetResourceFolderBackupPath);
							}
						}

						// インポートしたファイルを正式配置
						File.Move(importingDefinitionFile, targetDefinitionFile);
						// The staging folder exists only if at least one resource was copied.
						if(Directory.Exists(importingResourceFolder))
						{
							Directory.Move(importingResourceFolder, targetResourceFolder);
						}

						// Set only after both moves succeed; anything short of this is treated as
						// failure.
						completed	= true;
					}while(false);
				}catch(Exception e){
					exception	= e;
				}
			}

			// テンポラリを開放する
			if(tmpFolder != null && Directory.Exists(tmpFolder))
			{
				// Cleanup failures are logged as warnings and do not change the result.
				try
				{
					Directory.Delete(tmpFolder, true);
				}catch(Exception e){
					ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, e.ToString());
				}
			}

			// After a successful import the staged items have been moved away, so these deletes
			// only act after a failure or cancel.
			if(importingDefinitionFile != null && File.Exists(importingDefinitionFile))
			{
				try
				{
					File.Delete(importingDefinitionFile);
				}catch(Exception e){
					ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, e.ToString());
				}
			}
			if(importingResourceFolder != null && Directory.Exists(importingResourceFolder))
			{
				try
				{
					Directory.Delete(importingResourceFolder, true);
				}catch(Exception e){
					ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, e.ToString());
				}
			}

			// 完了したらバックファイルを削除、中止したら元に戻す
			if(completed)
			{
				// On success the backups are no longer needed.
				if(!string.IsNullOrWhiteSpace(targetBackupPath) && File.Exists(targetBackupPath))
				{
					try
					{
						File.Delete(targetBackupPath);
					}catch(Exception e){
						ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, e.ToString());
					}
				}
				if(!string.IsNullOrWhiteSpace(targetResourceFolderBackupPath) && Directory.Exists(targetResourceFolderBackupPath))
				{
					try
					{
						Directory.Delete(targetResourceFolderBackupPath, true);
					}catch(Exception e){
						ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, e.ToString());
					}
				}
			}else{
				// On failure, any newly placed definition or resource folder is deleted and the
				// backup is moved back; a failed restore is reported through
				// BackupDataRecoverErrorOccurred.
				if(targetBackupPath != null && File.Exists(targetBackupPath))
				{
					try
					{
						if(File.Exists(targetDefinitionFile))
						{
							File.Delete(targetDefinitionFile);
						}
						File.Move(targetBackupPath, targetDefinitionFile);
					}catch(Exception e){
						ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, e.ToString());
						backupDataRecoverErrorOccurred	= true;
					}
				}
				if(targetResourceFolderBackupPath != null && Directory.Exists(targetResourceFolderBackupPath))
				{
					try
					{
						if(Directory.Exists(targetResourceFolder))
						{
							Directory.Delete(targetResourceFolder, true);
						}
						Directory.Move(targetResourceFolderBackupPath, targetResourceFolder);
					}catch(Exception e){
						ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, e.ToString());
						backupDataRecoverErrorOccurred	= true;
					}
				}
			}

			// m_thread must be cleared before DialogResult is set, otherwise the close it triggers
			// would reach OnClosing, which would cancel it again.
			this.Dispatcher.BeginInvoke((Action)(() => {
				this.ImportedFilePath	= targetDefinitionFile;
				this.BackupDataRecoverErrorOccurred	= backupDataRecoverErrorOccurred;
				this.BackupFilePath		= targetBackupPath;
				this.BackupFolderPath	= targetResourceFolderBackupPath;
				this.Exception			= exception;
				m_thread = null;

				this.DialogResult		= completed;
			}), DispatcherPriority.Normal);
		}

		/// <summary>
		/// Walks every key of every layout and points image-text resource paths at the final
		/// resource folder, copying each file into staging; returns false on cancel, which is
		/// checked after each key.
		/// </summary>
		private bool CopyResourceFiles(List<KeyLayout> keyLayouts, string tmpFolder, string importingResourceFolder, string targetResourceFolder)
		{
			foreach(KeyLayout keyLayout in keyLayouts)
			{
				foreach(KeyButton key in keyLayout.Keys)
				{
					if(key is IImageTextKey)
					{
						IImageTextKey imageTextKey = (IImageTextKey)key; 
						// Paths already starting with the resource prefix are left unchanged.
						if(!string.IsNullOrWhiteSpace(imageTextKey.DisplayFile) && !imageTextKey.DisplayFile.StartsWith(DefinitionConstant.ResFilePrefix))
						{
							// リソースファイルをインポート用一時フォルダにコピー
							imageTextKey.DisplayFile = CopyResouceFileToImportTmpFolder(imageTextKey.DisplayFile, tmpFolder, importingResourceFolder, targetResourceFolder);
						}
					}

					if(Thread.VolatileRead(ref m_canceled) != FALSE){ return false; }
				}
			}

			return true;
		}

		/// <summary>
		/// Copies one packaged resource into the staging folder and returns the path it will have
		/// once staging is renamed to the final folder.
		/// </summary>
		private string CopyResouceFileToImportTmpFolder(string resourceRelativePath, string extractFolder, string importTmpFolder, string importFolder)
		{
			// The trailing separator stops a sibling such as …\x2 from passing as inside …\x.
			string extractFullPath	= Path.GetFullPath(extractFolder);
			if(!extractFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				extractFullPath	+= Path.DirectorySeparatorChar;
			}
			string srcFilePath	= Path.GetFullPath(Path.Combine(extractFolder, resourceRelativePath));
			// GetFullPath resolves ".." and rooted paths, e.g. extract folder C:\T\x with
			// "..\y.png" becomes C:\T\y.png, which fails the prefix test and throws.
			if(!srcFilePath.StartsWith(extractFullPath, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidDataException("Resource file path is outside of the package.");
			}

			// The staging folder is created on the first copy, so an import with no resources
			// never creates it.
			if(!Directory.Exists(importTmpFolder))
			{
				Directory.CreateDirectory(importTmpFolder);
			}

			string fileName		= Path.GetFileName(resourceRelativePath);
			string destFilePath	= Path.Combine(importTmpFolder, fileName);
			// Subfolders are flattened to the file name; the first file with a given name is
			// copied, and later keys naming the same file name reuse that copy.
			if(!File.Exists(destFilePath))
			{
				File.Copy(srcFilePath, destFilePath);
			}

			return Path.Combine(importFolder, fileName);
		}

		/// <summary>
		/// Returns null if the user cancels, the same name to overwrite, or a new name.
		/// </summary>
		private string ConfirmExistingDefinitionImportName(string definitionName, string definitionFile, bool isKeyboard)
		{
			ImportExistingKeyboardWindow dlg	= new ImportExistingKeyboardWindow(definitionName, definitionFile, isKeyboard);
			dlg.Owner							= this;
			if(dlg.ShowDialog() != true)
			{
				// キャンセル
				return null;
			}

			if(dlg.OverWrite)
			{
				// 上書き
				return definitionName;
			}

			// 別名保存
			definitionName		= dlg.KeyboardName;
			// A new name that also exists asks again recursively, until a free name, overwrite or
			// cancel is chosen.
			definitionFile		= Path.Combine(Path.GetDirectoryName(definitionFile), definitionName + Path.GetExtension(definitionFile));
			return File.Exists(definitionFile) ? ConfirmExistingDefinitionImportName(definitionName, definitionFile, isKeyboard) : definitionName;
		}
	}
}
