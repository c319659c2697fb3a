/*
 * Keeps per-keyboard layout settings (auto-layout mode, position, size and fit-to-work-area flags)
 * in two dictionaries keyed by keyboard name, one for gaze and one for scan, behind a single
 * lazily created instance. Callers set KeyboardNameForGaze or KeyboardNameForScan first; every
 * layout property then reads or writes the entry under that name, creating a default entry when
 * none exists. Load replaces both dictionaries from an XML file under the local application data
 * folder, and Save writes them back through KeyboardLayoutSettingData. That class flattens each
 * dictionary into an array of name and settings pairs, because XmlSerializer cannot serialize a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Windows;

//----
namespace Bririvia.Data
{
    // キーボードレイアウトの設定を管理するシングルトンクラス
    public class KeyboardLayoutSettingManager
    {
        //----
        // 外部から呼ばれるメソッドやプロパティ

        // シングルトンインスタンスへのアクセスプロパティ
        public static KeyboardLayoutSettingManager Instance
        {
            // The first access builds the instance, and later accesses return that same object.
            get { return s_instance ?? (s_instance = new KeyboardLayoutSettingManager()); }
        }

        public bool IsInitialized
        {
            // Becomes true once either dictionary holds any entry, and that includes entries
            // created just by reading a layout property below, not only entries from Load.
            get { return m_keyboardLayoutSettingsForGaze.Count + m_keyboardLayoutSettingsForScan.Count > 0; }
        }

        /// <summary>
        /// Selects the gaze-side entry used by KeyboardAutoLayout, KeyboardPos, KeyboardSize and
        /// the two gaze FitKeyboardToWorkArea properties; it must be non-null before those are
        /// used, since a Dictionary rejects null keys.
        /// </summary>
        public string KeyboardNameForGaze
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Selects the scan-side entry for every ForScan property; it must likewise be non-null
        /// before they are used.
        /// </summary>
        public string KeyboardNameForScan
        {
            get;
            set;
        }

        public int KeyboardAutoLayout
        {
            get
            {
                // An unknown name gets a default KeyboardLayoutSettings that stays in the
                // dictionary and is written by the next Save; for example, reading under a new
                // name returns 2 and leaves that name stored.
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].AutoLayoutMode;
            }
            set
            {
                // A first write for a new name creates the default entry before changing one
                // field, so the entry's other fields hold defaults.
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].AutoLayoutMode = value; 
            }
        }

        public int KeyboardAutoLayoutForScan
        {
            get
            {
                // Scan properties use their own dictionary and name, so the gaze and scan settings
                // for the same keyboard name never share an entry.
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForScan[KeyboardNameForScan].AutoLayoutMode;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForScan[KeyboardNameForScan].AutoLayoutMode = value; 
            }
        }
        /// <summary>
        /// Point is a struct, so the getter returns a copy; changing X or Y on it never reaches the
        /// stored setting, and the whole Point must be assigned.
        /// </summary>
        public Point KeyboardPos
        { 
            get
            {
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].Position;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].Position = value; 
            }
        }

        public Point KeyboardPosForScan
        {
            get
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForScan[KeyboardNameForScan].Position;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForScan[KeyboardNameForScan].Position = value; 
            }
        }

        /// <summary>
        /// Size is also a struct returned as a copy; a keyboard with no stored entry reports 0 by
        /// 0.
        /// </summary>
        public Size KeyboardSize
        { 
            get
            {
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].Size;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].Size = value; 
            }
        }

        public Size KeyboardSizeForScan
        {
            get
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForScan[KeyboardNameForScan].Size;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForScan[KeyboardNameForScan].Size = value; 
            }
        }

        /// <summary>
        /// A keyboard with no stored entry reports true here.
        /// </summary>
        public bool FitKeyboardToWorkAreaWidth
        {
            get
            {
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].FitToWorkAreaWidth;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].FitToWorkAreaWidth = value; 
            }
        }

        public bool FitKeyboardToWorkAreaHeight
        {
            get
            {
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].FitToWorkAreaHeight;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForGaze.ContainsKey(KeyboardNameForGaze))
                {
                    m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForGaze[KeyboardNameForGaze].FitToWorkAreaHeight = value; 
            }
        }

        public bool FitKeyboardToWorkAreaWidthForScan
        {
            get
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForScan[KeyboardNameForScan].FitToWorkAreaWidth;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForScan[KeyboardNameForScan].FitToWorkAreaWidth = value;
            }
        }

        public bool FitKeyboardToWorkAreaHeightForScan
        {
            get
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                return m_keyboardLayoutSettingsForScan[KeyboardNameForScan].FitToWorkAreaHeight;
            }
            set
            {
                if (!m_keyboardLayoutSettingsForScan.ContainsKey(KeyboardNameForScan))
                {
                    m_keyboardLayoutSettingsForScan[KeyboardNameForScan] = new KeyboardLayoutSettings();
                }
                m_keyboardLayoutSettingsForScan[KeyboardNameForScan].FitToWorkAreaHeight = value;
            }
        }

        // キーボードレイアウトの設定のファイルを読み込む
        public void Load()
        {
            // ファイルのパスを取得
            string filePath = GetFilePath();
            // When the file is missing the current dictionaries stay as they are, so a first run
            // starts with no entries.
            if (File.Exists(filePath))
            {
                KeyboardLayoutSettingData data = null;

                // FileShare.None keeps other openers out of the file while it is read; a malformed
                // file makes Deserialize throw, and the exception leaves Load before either
                // dictionary is cleared.
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(KeyboardLayoutSettingData));
                    data = serializer.Deserialize(stream) as KeyboardLayoutSettingData;
                }

                // Both dictionaries are cleared only when a result was actually read, so a null
                // result keeps the old entries.
                if (data != null)
                {
                    m_keyboardLayoutSettingsForGaze.Clear();
                    m_keyboardLayoutSettingsForScan.Clear();
                    // Either array can be null in the read data, and a null one leaves its
                    // dictionary empty.
                    if (data.SettingsForGaze != null)
                    {
                        foreach (var pair in data.SettingsForGaze)
                        {
                            // Indexer assignment lets a later pair whose name matches ignoring
                            // case overwrite an earlier one, where Add would throw.
                            m_keyboardLayoutSettingsForGaze[pair.Name] = pair.Settings;
                        }
                    }

                    if (data.SettingsForScan != null)
                    {
                        foreach (var pair in data.SettingsForScan)
                        {
                            m_keyboardLayoutSettingsForScan[pair.Name] = pair.Settings;
                        }
                    }
                }
            }
        }

        // キーボードレイアウトの設定のファイルを保存する
        public void Save()
        {
            // ファイルのパスを取得
            string filePath = GetFilePath();

            // ファイルのパスからディレクトリのパスを取得
            string directoryPath = Path.GetDirectoryName(filePath);
            // CreateDirectory also creates any missing parent folders on the way.
            if (!Directory.Exists(directoryPath))
            {
                // ファイルのパスの親フォルダが存在していなければ、フォルダを作る
                Directory.CreateDirectory(directoryPath);
            }

            // 保存用のデータクラスを作る
            KeyboardLayoutSettingData data = new KeyboardLayoutSettingData(m_keyboardLayoutSettingsForGaze, m_keyboardLayoutSettingsForScan);
            // The settings objects go into the data object by reference, not as copies;
            // FileMode.Create replaces any existing file.
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(KeyboardLayoutSettingData));
                serializer.Serialize(stream, data);
            }
        }

        //----
        // 内部で使用するメソッド

        // 外部から生成させない
        private KeyboardLayoutSettingManager()
        {
            // Names match ignoring case under the current culture, so "Main" and "MAIN" address
            // the same entry.
            m_keyboardLayoutSettingsForGaze = new Dictionary<string, KeyboardLayoutSettings>(StringComparer.CurrentCultureIgnoreCase);
            m_keyboardLayoutSettingsForScan = new Dictionary<string, KeyboardLayoutSettings>(StringComparer.CurrentCultureIgnoreCase);
        }

        // 設定を読み書きするファイルのパスを作る
        private static string GetFilePath()
        {
            // ローカルのアプリデータフォルダのパスを取得して
            string settingFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // 会社名のフォルダ名を求めて追加
            var companyAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            // Each folder level is added only when the assembly declares that attribute: with
            // company C and product P the path is LocalApplicationData\C\P\KeyboardLayouts.dat,
            // and with neither it is LocalApplicationData\KeyboardLayouts.dat.
            if ((companyAttributes != null) && (companyAttributes.Length > 0))
            {
                settingFilePath = Path.Combine(settingFilePath, (companyAttributes[0] as AssemblyCompanyAttribute).Company);
            }

            // プロダクト名のフォルダ名を求めて追加
            var productAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if ((productAttributes != null) && (productAttributes.Length > 0))
            {
                settingFilePath = Path.Combine(settingFilePath, (productAttributes[0] as AssemblyProductAttribute).Product);
            }

            // ファイル名を追加
            settingFilePath = Path.Combine(settingFilePath, s_fileName);

            // 設定を読み書きするファイルのフルパスを返す
            return settingFilePath;
        }

        //----
        // 内部で使用する変数
        private static KeyboardLayoutSettingManager s_instance;
        private Dictionary<string, KeyboardLayoutSettings> m_keyboardLayoutSettingsForGaze;
        private Dictionary<string, KeyboardLayoutSettings> m_keyboardLayoutSettingsForScan;
        /// <summary>
        /// The file holds XML written by XmlSerializer despite its extension.
        /// </summary>
        static private string s_fileName = "KeyboardLayouts.dat";
    }

    // キーボードレイアウトの設定を保存するクラス
    public class KeyboardNamedLayoutSettingsPair
    {
        //----
        // 名前
        public string Name { get; set; }
        // キーボードレイアウトの設定
        public KeyboardLayoutSettings Settings { get; set; }
    }

    // キーボードレイアウトのデータを保存するクラス。保存する時にこのクラスに詰め替える
    public class KeyboardLayoutSettingData
    {
        //----
        // 名前とキーボードレイアウトの設定のペアを取得
        public KeyboardNamedLayoutSettingsPair[] SettingsForGaze { get; set; }
        public KeyboardNamedLayoutSettingsPair[] SettingsForScan { get; set; }

        //----
        // 初期化コンストラクタ
        public KeyboardLayoutSettingData()
        {
            // 要素数0の配列を初期化
            SettingsForGaze = new KeyboardNamedLayoutSettingsPair[0];
            // XmlSerializer needs this public parameterless constructor to create the object when
            // Load reads the file; both arrays start empty rather than null.
            SettingsForScan = new KeyboardNamedLayoutSettingsPair[0];
        }

        // Dictionarで管理しているキーボードレイアウトの設定を
        // 保存用のデータ形式にして、キーボードレイアウト設定データクラスを初期化
        public KeyboardLayoutSettingData(Dictionary<string, KeyboardLayoutSettings> settingsForGaze, Dictionary<string, KeyboardLayoutSettings> settingsForScan)
        {
            // A null dictionary becomes an empty array, so neither property is null after this
            // constructor.
            if (settingsForGaze != null)
            {
                // 要素数を求めて配列を初期化
                SettingsForGaze = new KeyboardNamedLayoutSettingsPair[settingsForGaze.Count];

                // 配列にキーボードレイアウトの設定を詰める
                int index = 0;
                // Pairs are filled in the dictionary's enumeration order, and index ends equal to
                // Count, so every slot is used; each settings object is shared with the
                // dictionary.
                foreach (var namedSetting in settingsForGaze)
                {
                    SettingsForGaze[index++] = new KeyboardNamedLayoutSettingsPair() { Name = namedSetting.Key, Settings = namedSetting.Value };
                }
            }
            else
            {
                // 要素数0の配列を初期化
                SettingsForGaze = new KeyboardNamedLayoutSettingsPair[0];
            }

            if (settingsForScan != null)
            {
                // 要素数を求めて配列を初期化
                SettingsForScan = new KeyboardNamedLayoutSettingsPair[settingsForScan.Count];

                // 配列にキーボードレイアウトの設定を詰める
                int index = 0;
                foreach (var namedSetting in settingsForScan)
                {
                    SettingsForScan[index++] = new KeyboardNamedLayoutSettingsPair() { Name = namedSetting.Key, Settings = namedSetting.Value };
                }
            }
            else
            {
                // 要素数0の配列を初期化
                SettingsForScan = new KeyboardNamedLayoutSettingsPair[0];
            }
        }
    }

    // キーボードレイアウトの設定項目を保存するクラス
    public class KeyboardLayoutSettings
    {
        //----
        // プロパティと初期化コンストラクタ
        // AutoLayout
        public int AutoLayoutMode { get; set; }
        /// <summary>
        /// Point and Size are the System.Windows value types, written by XmlSerializer as nested
        /// elements.
        /// </summary>
        public Point Position { get; set; }
        public Size Size { get; set; }

        public bool FitToWorkAreaWidth { get; set; }

        public bool FitToWorkAreaHeight { get; set; }

        // 初期化コンストラクタ
        public KeyboardLayoutSettings()
        {
            // デフォルト値を使う
            AutoLayoutMode = 2;
            // These defaults (auto-layout mode 2, origin position, zero size and fitting to the
            // work area in both directions) are what any keyboard name without stored settings
            // reports.
            Position = new Point(0, 0);
            Size = new Size(0, 0);
            FitToWorkAreaWidth = true;
            FitToWorkAreaHeight = true;
        }
    }
}
