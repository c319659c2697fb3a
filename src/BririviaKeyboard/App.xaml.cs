/*
 * Starts the keyboard as a single instance. Main takes a named mutex and runs the license and
 * trial check. It then makes sure the per-user settings file can be opened, shows the splash
 * screen and runs the WPF app. OnStartup upgrades settings, fills in layout entries for every
 * preset and custom keyboard on first use, picks a default keyboard and starts the IPC service.
 * OnExit closes that service and releases the mutex taken in Main. CheckLicensed keeps a positive
 * result in a static flag, and unhandled dispatcher exceptions end in a logged, forced shutdown.
 */
namespace Bririvia.Keyboard
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Windows;
    using System.Reflection;
    using Bririvia.Data;
    using Bririvia.Data.Keyboard;
    using Bririvia.Keyboard.Common;
    using Bririvia.Keyboard.Ipc;
    using Bririvia.Keyboard.Properties;
    using Bririvia.LicenseTool;
    using System.IO;
    using Microsoft.Win32;
    using System.Xml;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application
    {

        #region Fields

        /// <summary>
        /// ライセンス認証済みかどうか
        /// </summary>
        private static bool s_licensed = false;

        /// <summary>
        /// アプリケーション二重起動防止用ミューテックス
        /// </summary>
        private static Mutex s_doubleLaunchProtectionMutex;

        /// <summary>
        /// アプリケーション二重起動防止用ミューテックスが所有状態かどうか
        /// </summary>
        private bool m_isDoubleLaunchProtectionMutexOwned = false;

        #endregion

        /// <summary>
        /// Set to true just before the forced Shutdown in the unhandled-exception handler; nothing
        /// in this class resets it, and it is public static so other code can read it.
        /// </summary>
        public static bool ForceShuttingDown { get; set; }

        #region Methods

        /// <summary>
        /// アプリケーションのエントリポイント
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // 二重起動防止のために、ミューテックスでチェックする
            bool createdNew;
            // The name joins a fixed prefix with the executable's file name, so the same program
            // under another file name gets a different mutex. With initiallyOwned true, only the
            // process that creates the mutex owns it, and createdNew tells which case happened.
            s_doubleLaunchProtectionMutex = new Mutex(initiallyOwned: true, name: "Bririvia." + Path.GetFileName(Assembly.GetExecutingAssembly().Location), createdNew: out createdNew);
            // A second instance finds the mutex already there and does not own it, so it only
            // closes its handle and returns without starting any UI.
            if (!createdNew)
            {
                if (s_doubleLaunchProtectionMutex != null)
                {
                    s_doubleLaunchProtectionMutex.Close();
                    s_doubleLaunchProtectionMutex = null;
                }
                return;
            }

            // An unlicensed user may still start the app while the trial has time left; only an
            // ended trial (or a failed trial check) leads to the license tool.
            if (!CheckLicensed())
            {
                // ライセンスの認証が完了していない場合

                // 試用期間の切れているかどうか確認する
                bool trialEnded = false;
                try
                {
                    trialEnded = TrialData.Instance.TrialTimeEllapsed;
                }
                catch (Exception ex)
                {
                    // エラーが発生した場合、試用期間が再度設定される可能性を避けるため、
                    // 試用期間が切れた旨の表示を行います。
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                    trialEnded = true;
                }

                if (trialEnded)
                {
                    // ライセンス認証ツールを起動する
                    var task = LaunchLicenseExe(null, true);
                    // Blocks the main thread until the license tool process exits, so the license
                    // can be checked again right after.
                    task.Wait();

                    // CheckLicensed caches only a true result, so this second call reads the
                    // license data afresh after the tool ran.
                    if (!CheckLicensed())
                    {
                        // ライセンスの認証がされていない場合終了する
                        if (s_doubleLaunchProtectionMutex != null)
                        {
                            // createdNew is true on this path, since the not-new case returned
                            // earlier, so the mutex is owned and can be released.
                            if (createdNew)
                            {
                                s_doubleLaunchProtectionMutex.ReleaseMutex();
                            }
                            s_doubleLaunchProtectionMutex.Close();
                            s_doubleLaunchProtectionMutex = null;
                        }
                        return;
                    }
                }
            }

            //
            // 設定ファイルの読み込み確認
            //
            bool isErrorConfigFile = false;
            bool isResetConfigFileSucceed = true;
            try
            {
                // Opening the user configuration is only a probe: the result is thrown away, and
                // an exception marks the settings file as unreadable.
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (Exception)
            {
                isErrorConfigFile = true;

                try
                {
                    // 設定ファイルをリセット
                    // 
                    // 設定ファイルフォーマットエラーの場合、設定ファイルを削除する。
                    // 削除しない場合、再起動時に新たにエラー表示がされるが、最後はリセットして起動が続く。
                    string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    object[] customAttributes = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                    if (customAttributes != null && customAttributes.Length > 0) {
                       appDataPath = Path.Combine(appDataPath, ((AssemblyCompanyAttribute)customAttributes[0]).Company);
                    }
                    string asmVersion = assembly.GetName().Version.ToString();

                    string asmName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
                    // Matches the settings folders named after the executable, e.g.
                    // "App.exe_Url_…" for an executable App.exe, searched only directly under the
                    // company folder (or local application data when no company attribute is set).
                    string[] userDirectories = Directory.GetDirectories(appDataPath, asmName + ".*_Url_*", SearchOption.TopDirectoryOnly);
                    foreach (var userDir in userDirectories)
                    {
                        // Only the file for the running assembly version is looked at; files kept
                        // for other versions are left as they are.
                        string filePath = Path.Combine(userDir, asmVersion, "user.config");
                        if (File.Exists(filePath))
                        {
                            try
                            {
                                // XML形式じゃないファイルは設定ファイルを開こうとすると
                                // Application Setting Fileのフォーマットに関するエラー
                                // にならずに XmlExceptionになる場合があります。
                                XmlDocument settingFile = new XmlDocument();
                                settingFile.Load(filePath);
                            }
                            catch (XmlException)
                            {
                                // Only files that fail XML parsing are deleted; a well-formed file
                                // with bad setting content stays, and the restart and message
                                // below still happen.
                                File.Delete(filePath);
                            }
                        }
                    }                    
                }
                catch (Exception)
                {
                    // Any failure while resetting, such as a missing folder or a file that cannot
                    // be deleted, leads to the broken-file message instead of a relaunch.
                    isResetConfigFileSucceed = false;
                }
            }

            // Whether the reset worked or not, this process stops here; the mutex is released and
            // closed first so the relaunched instance can create and own it.
            if (isErrorConfigFile)
            {
                if (s_doubleLaunchProtectionMutex != null)
                {
                    if (createdNew)
                    {
                        s_doubleLaunchProtectionMutex.ReleaseMutex();
                    }
                    s_doubleLaunchProtectionMutex.Close();
                    s_doubleLaunchProtectionMutex = null;
                }

                if (isResetConfigFileSucceed)
                {
                    // アプリケーションパスを取得
                    string assemblyPath = Assembly.GetExecutingAssembly().Location;
                    // A fresh instance is launched before the message box, and it probes the
                    // configuration again on its own.
                    Process.Start(assemblyPath);

                    MessageBox.Show(Bririvia.Keyboard.Properties.Resources.ConfigFileResetMessage, Bririvia.Keyboard.Properties.Resources.ApplicationName);
                }
                else
                {
                    MessageBox.Show(Bririvia.Keyboard.Properties.Resources.ConfigFileBrokenMessage, Bririvia.Keyboard.Properties.Resources.ApplicationName);
                }
                return;
            }

            SplashScreen splashScreen = new SplashScreen("Images/splash.png");
            // With autoClose true, the splash screen closes itself once the application has
            // finished loading.
            splashScreen.Show(autoClose: true);

            App app = new App();
            app.InitializeComponent();
            // Run blocks until the application shuts down; OnStartup and OnExit below run inside
            // this call.
            app.Run();
        }

        /// <summary>
        /// OnStartup イベントを発生させます。
        /// </summary>
        /// <param name="e">イベント データ</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Set before base.OnStartup so the main window opens from this URI.
            StartupUri = new Uri("CustomKeyboardWindow.xaml", UriKind.Relative);

            // アップグレード設定の確認
            if (Settings.Default.UpgradeRequired)
            {
                // アップグレードの場合、Settings にアップグレード後の内容で更新する
                try
                {
                    // Upgrade brings over settings saved by a previous version; UpgradeRequired is
                    // then cleared and saved so this runs once per new version. A failure is only
                    // logged and startup goes on with the current settings.
                    Settings.Default.Upgrade();
                    Settings.Default.UpgradeRequired = false;
                    Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                }
            }

            try
            {
                // レイアウトを初期化
                KeyboardLayoutSettingManager.Instance.Load();
                // Entries are filled in only when the layout store reports it is not initialized;
                // each keyboard gets the same values taken from the current global settings.
                if (!KeyboardLayoutSettingManager.Instance.IsInitialized)
                {
                    // プリセットのキーボードでループ
                    foreach (PresetKeyboard keyboard in CustomKeyboardWindow.PresetKeyboards)
                    {
                        // Preset keyboards are keyed by resource URI and custom ones (below) by
                        // file name, so the names passed in differ in form between the two loops.
                        InitializeKeyboardLayoutSettings(keyboard.ResourceUri);
                    }

                    // A failure while listing custom keyboards is logged but does not skip the
                    // Save below, so the preset entries are still stored.
                    try
                    {
                        // カスタムキーボードでループ
                        string customDir = CustomKeyboard.GetFolderPath();
                        if (Directory.Exists(customDir))
                        {
                            string[] files = Directory.GetFiles(CustomKeyboard.GetFolderPath(), "*" + CustomKeyboard.FileExtension, SearchOption.TopDirectoryOnly);
                            foreach (string path in files)
                            {
                                InitializeKeyboardLayoutSettings(Path.GetFileName(path));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
                    }

                    KeyboardLayoutSettingManager.Instance.Save();
                }
            }
            catch (Exception ex)
            {
                // Any error while loading, filling or saving layouts is logged as an error and
                // startup goes on.
                ApplicationTraceSource.TraceEvent(TraceEventType.Error, 0, ex.ToString());
            }

            if (Settings.Default.SelectedGamePad == null)
            {
                // 選択キーボードが未選択の場合は、プリセットキーボードの一番上をデフォルト設定する
                // 何も表示されなくなった対策
                int index = 0;
                // Falls back to the resource URI of the first preset; this needs PresetKeyboards
                // to hold at least one entry.
                Settings.Default.SelectedGamePad = CustomKeyboardWindow.PresetKeyboards[index].ResourceUri;
            }

            // IPCサービスを開始
            ApplicationIpcService.Instance.Start();

            base.OnStartup(e);
        }

        /// <summary>
        /// キーボード配置設定を初期化します。
        /// </summary>
        /// <param name="name">キーボード名</param>
        private void InitializeKeyboardLayoutSettings(string name)
        {
            // Copies auto-layout, position, size and the two fit-to-work-area flags from Settings
            // onto the layout manager under the given name; nothing is saved here, so the caller
            // must Save afterwards.
            KeyboardLayoutSettingManager.Instance.KeyboardNameForGaze = name;
            KeyboardLayoutSettingManager.Instance.KeyboardAutoLayout = Settings.Default.KeyboardAutoLayout;
            KeyboardLayoutSettingManager.Instance.KeyboardPos = Settings.Default.KeyboardPos;
            KeyboardLayoutSettingManager.Instance.KeyboardSize = Settings.Default.KeyboardSize;
            KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaWidth = Settings.Default.FitKeyboardToWorkAreaWidth;
            KeyboardLayoutSettingManager.Instance.FitKeyboardToWorkAreaHeight = Settings.Default.FitKeyboardToWorkAreaHeight;
        }

        /// <summary>
        /// アプリケーションを終了する前に発生します。
        /// </summary>
        /// <param name="e">イベント データ</param>
        protected override void OnExit(ExitEventArgs e)
        {
            // IPCサービスを終了
            ApplicationIpcService.Instance.Close();

            // The mutex is non-null only in the instance that created and owns it, since Main
            // clears it on every early exit; ReleaseMutex must run on the owning thread, which is
            // the main thread here.
            if (s_doubleLaunchProtectionMutex != null)
            {
                s_doubleLaunchProtectionMutex.ReleaseMutex();
                s_doubleLaunchProtectionMutex.Close();
            }

            base.OnExit(e);
        }

        /// <summary>
        /// ライセンス認証済みかどうかを返します。
        /// </summary>
        /// <returns>ライセンス認証済みかどうか</returns>
        internal static bool CheckLicensed()
        {
            // Only a positive result is cached; after a false result the next call checks the
            // license data again.
            if (s_licensed)
            {
                return s_licensed;
            }

            try
            {
                if (LicenseData.IsLicensed())
                {
                    s_licensed = true;

                    var licenseInfo = LicenseData.Load();
                    // For this license type, an encrypted form of the machine hardware ID is
                    // written under the current user, once, when no value is there yet.
                    if (licenseInfo.LicenseType == LicenseData.LicenseTypes.WindowsBuildingVersion)
                    {
                        // 表示用のプロダクトIDに登録IDが登録されていない場合、ここでレジストリに登録する
                        using (var userRegistry = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default).CreateSubKey("Software\\Unicorn\\bririviaKeyboard"))
                        {
                            string registeredID = (string)userRegistry.GetValue("RegisteredID");
                            if (string.IsNullOrWhiteSpace(registeredID))
                            {
                                using (var machineRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey("Software\\Microsoft\\MSLicensing\\HardwareID"))
                                {
                                    // The raw hardware ID bytes are Base64-encoded, then
                                    // encrypted, and the result is stored as a string.
                                    registeredID = StringCryptography.Encrypt(System.Convert.ToBase64String((byte[])machineRegistry.GetValue("ClientHWID")));
                                    userRegistry.SetValue("RegisteredID", registeredID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error here, such as a missing registry key, is only logged; s_licensed may
                // already be true by then, so a registry failure does not undo a positive license
                // result.
                ApplicationTraceSource.TraceEvent(TraceEventType.Warning, 0, ex.ToString());
            }

            return s_licensed;
        }

        /// <summary>
        /// インストールID情報が存在するかどうかを返します。
        /// </summary>
        /// <returns>インストールID情報が存在するかどうか</returns>
        internal static bool CheckInstallID()
        {
            // Returns true only when the decrypted install ID and the machine hardware ID are
            // equal byte for byte; if either cannot be read or decoded it stays null and the
            // result is false.
            byte[] encrypedByte = null;
            try
            {
                using (var registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey("Software\\Unicorn\\bririviaKeyboard"))
                {
                    string base64 = (string)registry.GetValue("InstallID");
                    // The stored value is decrypted to a string, and that string is Base64-decoded
                    // to the bytes compared below.
                    encrypedByte = System.Convert.FromBase64String(InstallStringCryptography.DecryptToString(base64));
                }
            }
            catch (Exception)
            {
            }

            byte[] hwidByte = null;
            try
            {
                using (var machineRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey("Software\\Microsoft\\MSLicensing\\HardwareID"))
                {
                    hwidByte = (byte[])machineRegistry.GetValue("ClientHWID");
                }
            }
            catch (Exception)
            {
            }

            // Arrays of different length fail without comparing, e.g. 16 bytes against 20 gives
            // false; equal lengths are compared one byte at a time.
            if (encrypedByte != null && hwidByte != null && encrypedByte.Length == hwidByte.Length)
            {
                for (int i = 0; i < encrypedByte.Length; i++)
                {
                    if (encrypedByte[i] != hwidByte[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// ライセンス登録ツールを起動します。
        /// </summary>
        /// <param name="exitAction">終了した時のイベント処理</param>
        /// <param name="trialEnded">試用期間が終了しているかどうか</param>
        /// <returns>タスク</returns>
        internal static Task LaunchLicenseExe(Action<Task> exitAction, bool trialEnded)
        {
            // The task is created unstarted so the continuation can be attached before it runs;
            // callers get the continuation when exitAction is given, otherwise the launch task
            // itself.
            var task = new Task(() =>
            {
                var processDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var exeFilePath = Path.Combine(processDir, "LicenseToolGM.exe");

                using (var process = new Process())
                {
                    process.StartInfo.FileName = exeFilePath;
                    process.StartInfo.WorkingDirectory = processDir;
                    if (trialEnded)
                    {
                        // "/TrialEnd" tells the tool the trial is over; without it the tool starts
                        // with no arguments.
                        process.StartInfo.Arguments = "/TrialEnd";
                    }
                    process.Start();
                    // The task finishes only when the tool process exits, so anyone waiting on it
                    // waits for the user to close the tool.
                    process.WaitForExit();
                }
            });

            var resultTask = task;
            if (exitAction != null)
            {
                resultTask = task.ContinueWith(exitAction);
            }
            task.Start();

            return resultTask;

        }

        /// <summary>
        /// Dispatcher が未処理の例外を報告したときに発生します。
        /// </summary>
        /// <param name="sender">送信元の Object。</param>
        /// <param name="e">イベント データを格納している <see cref="T:System.Windows.Threading.DispatcherUnhandledExceptionEventArgs" />。</param>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Logged with event id 1, unlike the 0 used by the other trace calls in this class.
            ApplicationTraceSource.TraceEvent(TraceEventType.Error, 1, e.Exception.ToString());

            MessageBox.Show(Bririvia.Keyboard.Properties.Resources.UnhandledExceptionMessage, Bririvia.Keyboard.Properties.Resources.ApplicationName);
            // The flag is set before Shutdown so code running during shutdown sees that the exit
            // is forced.
            ForceShuttingDown = true;
            Shutdown();
            // Marking the exception handled keeps WPF from ending the process with it, so the
            // shutdown above runs OnExit and releases the mutex and IPC service.
            e.Handled = true;
        }

        #endregion
    }
}
