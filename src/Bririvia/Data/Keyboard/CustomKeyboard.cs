/*
 * Holds one custom keyboard definition (its key layouts, color sets and display settings) and
 * reads and writes it as XML through XmlSerializer. The XML excludes KeyMargin and
 * KeyPaddingRatio, so their setters mirror every change into string properties, and those strings
 * are what the file actually stores. After deserializing, Load must run Initialize, which parses
 * those strings back into Thickness values and turns the names saved on layouts and keys into
 * object references. Clone builds an independent copy that holds cloned layouts and color sets,
 * and GetFolderPath builds the shared folder where keyboard files are kept.
 */
using Bririvia.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

namespace Bririvia.Data.Keyboard
{
    /// 
    /// カスタムキーボードを表わすクラスです。
    /// 
    public class CustomKeyboard : ICloneable
    {
        /// 
        /// 初期化を行います。
        /// 
        public CustomKeyboard()
        {
            // The lists start empty rather than null, so a new instance can be enumerated and
            // filled without a null check.
            KeyLayouts = new List<KeyLayout>();
            ColorSets = new List<KeyButtonColorSet>();
            // Both colors default to an ARGB hex string whose alpha byte is zero, which is fully
            // transparent, until the XML or a caller sets them.
            BorderColor = "#00000000";
            BackgroundColor = "#00000000";
        }

        /// 
        /// カスタムキーボードの名前を取得または設定します。
        /// 
        [XmlAttribute]
        [System.ComponentModel.Browsable(false)]
        public string Name { get; set; }

        /// 
        /// カスタムキーボードで定義されたキーレイアウト情報を取得します。
        /// 
        public List<KeyLayout> KeyLayouts { get; set; }

        /// 
        /// カスタムキーボードで定義された色情報を取得します。
        /// 
        public List<KeyButtonColorSet> ColorSets { get; set; }

        /// 
        /// カスタムキーボードが"Normal"モード時に表示するのデフォルトのキーレイアウト名を取得します。
        /// 
        [XmlAttribute]
        public string DefaultKeyLayout { get; set; }

        /// 
        /// 「お話モード」の利用可否を取得または設定します。
        /// 
        [XmlAttribute]
        public bool CanUseTalkMode { get; set; }

        /// 
        /// キーボードの外枠の表示有無を取得または設定します。
        /// 
        [XmlAttribute]
        public bool ShowBorder { get; set; }

        /// 
        /// キーボードの外枠の色を表す文字列を取得または設定します。
        /// 
        [XmlAttribute]
        public string BorderColor { get; set; }

        /// 
        /// キーボードの背景色を表す文字列を取得または設定します。
        /// 
        [XmlAttribute]
        public string BackgroundColor { get; set; }

        /// 
        /// キーレイアウト編集画面突入用パスワードを取得または設定します。
        /// 
        [XmlAttribute]
        public string LockPassword { get; set; }

        /// 
        /// フォント名を取得または設定します。
        /// 
        [XmlAttribute]
        public string FontName { get; set; }

        /// 
        /// キーボード全体のキーのキー空白の余白を表す四つ組を取得または設定します。
        /// 
        [XmlIgnore]
        public Thickness KeyMargin
        {
            get { return m_keyMargin; }
            set
            {
                // Only a real change rewrites KeyMarginValue, the string form written to XML.
                // Because the backing field starts as the all-zero Thickness, assigning that value
                // to a fresh instance does not fire, and KeyMarginValue then stays null.
                if (m_keyMargin != value)
                {
                    m_keyMargin = value;
                    KeyMarginValue = KeyButton.ThicknessConverter.ConvertToString(m_keyMargin);
                }
            }
        }
        /// <summary>
        /// Backing field for KeyMargin. It is XML-ignored, so after loading it holds the saved
        /// value only once Initialize has parsed KeyMarginValue.
        /// </summary>
        private Thickness m_keyMargin;

        /// 
        /// キーボード全体のキー条件値保存用のプロパティです。XMLファイルへのシリアライズ用に使用します。
        /// 
        [XmlAttribute]
        public string KeyMarginValue { get; set; }

        /// 
        /// キーボード全体のキーのキー付加空白と実空白領域に対する割合を表す四つ組を取得または設定します。
        /// 
        [XmlIgnore]
        public Thickness KeyPaddingRatio
        {
            get { return m_keyPaddingRatio; }
            set
            {
                // Same mirroring as KeyMargin: a changed ratio is converted to the string in
                // KeyPaddingRatioValue so that it survives XML serialization.
                if (m_keyPaddingRatio != value)
                {
                    m_keyPaddingRatio = value;
                    KeyPaddingRatioValue = KeyButton.ThicknessConverter.ConvertToString(m_keyPaddingRatio);
                }
            }
        }
        private Thickness m_keyPaddingRatio;

        /// 
        /// キーサイズ割合のキー条件値保存用のプロパティです。XMLファイルへのシリアライズ用に使用します。
        /// 
        [XmlAttribute]
        public string KeyPaddingRatioValue { get; set; }

        /// 
        /// 現在のインスタンスのコピーを作成します。
        /// 
        /// コピー先の新しいインスタンス。
        public CustomKeyboard Clone()
        {
            // Scalar settings are copied directly. KeyMargin and KeyPaddingRatio go through their
            // setters, which regenerate the matching string properties, so the strings themselves
            // are not copied. With an all-zero margin the setter does not fire and the copy's
            // KeyMarginValue stays null.
            CustomKeyboard keyboard = new CustomKeyboard();
            keyboard.Name = Name;
            keyboard.DefaultKeyLayout = DefaultKeyLayout;
            keyboard.ShowBorder = ShowBorder;
            keyboard.CanUseTalkMode = CanUseTalkMode;
            keyboard.BorderColor = BorderColor;
            keyboard.BackgroundColor = BackgroundColor;
            keyboard.LockPassword = LockPassword;
            keyboard.FontName = FontName;
            keyboard.KeyMargin = KeyMargin;
            keyboard.KeyPaddingRatio = KeyPaddingRatio;

            // The copy gets its own lists, filled with the Clone result of every layout and color
            // set instead of references to this keyboard's items.
            foreach (KeyLayout layout in KeyLayouts)
            {
                keyboard.KeyLayouts.Add(layout.Clone());
            }

            foreach (KeyButtonColorSet colorSet in ColorSets)
            {
                keyboard.ColorSets.Add(colorSet.Clone());
            }

            return keyboard;
        }

        /// <summary>
        /// Explicit ICloneable implementation that returns the strongly typed copy as object, so
        /// both call paths produce the same result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// 
        /// カスタムキーボードを指定したパスに保存します。
        /// 
        /// 保存先パス。
        /// EyeConGameの場合は、"\EyeConGame\Keyboard\【任意の名前】.keyboard";
        /// 「クイック文字盤」の場合は、
        /// "\SmartObserve\CustomKeyboards\【任意の名前】.keyboard"が推奨ファイルパスです。
        /// 
        /// 保存するカスタムキーボード。
        public static void Save(string path, CustomKeyboard customKeyboard)
        {
            // The target folder is created first when missing. The path must therefore contain a
            // directory part: a bare file name yields an empty folder name, and
            // Directory.CreateDirectory rejects it.
            string folderName = Path.GetDirectoryName(path);
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            // FileMode.Create replaces an existing file of the same name. FileShare.None keeps
            // other readers and writers out until serialization finishes.
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // Only public read/write members without XmlIgnore are written, so KeyMargin and
                // KeyPaddingRatio reach the file solely through their string mirrors.
                XmlSerializer serializer = new XmlSerializer(typeof(CustomKeyboard));
                serializer.Serialize(stream, customKeyboard);
            }
        }

        /// 
        /// 指定したパスからカスタムキーボードを読み込みます。
        /// 
        /// 読み込み処理を行うファイルパス。
        /// EyeConGameの場合は、"\EyeConGame\Keyboard\【任意の名前】.keyboard";
        /// 「クイック文字盤」の場合は、
        /// "\SmartObserve\CustomKeyboards\【任意の名前】.keyboard"が推奨ファイルパスです。
        /// 
        /// 指定したパスから読み込んだカスタムキーボード。
        public static CustomKeyboard Load(string path)
        {
            CustomKeyboard keyboard = null;
            // The file is opened with FileShare.None, so opening can fail with an IOException
            // while another process has it open.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CustomKeyboard));
                keyboard = (CustomKeyboard)serializer.Deserialize(stream);
            }
            // Deserialization fills only plain properties. Initialize must follow to rebuild the
            // Thickness values and the references between layouts, keys and color sets.
            Initialize(keyboard);

            return keyboard;
        }

        /// 
        /// 指定したストリームからカスタムキーボードを読み込みます。
        /// 
        /// 読み込みを行うストリーム。
        /// 指定したストリームから読み込んだカスタムキーボード。
        public static CustomKeyboard Load(Stream stream)
        {
            // The stream is read from its current position and is not closed here; closing it
            // stays with the caller.
            XmlSerializer serializer = new XmlSerializer(typeof(CustomKeyboard));
            CustomKeyboard keyboard = (CustomKeyboard)serializer.Deserialize(stream);
            Initialize(keyboard);

            return keyboard;
        }

        /// 
        /// カスタムキーボードのデータの整合性を取る処理を行います。
        /// 
        /// 初期化対象のカスタムキーボード。
        private static void Initialize(CustomKeyboard keyboard)
        {
            //名前でレイアウトやカラーセットをグループ化する。
            Dictionary<string, KeyLayout> layouts = new Dictionary<string, KeyLayout>();
            // A layout whose name duplicates an earlier one overwrites it in this lookup, so
            // references by that name resolve to the last one.
            foreach (KeyLayout layout in keyboard.KeyLayouts)
            {
                layouts[layout.Name] = layout;
            }
            // The built-in CurrentImeInputModeKeyLayout is added after the keyboard's own layouts.
            // It can therefore be targeted by name, and it replaces any loaded layout that has the
            // same name.
            layouts[KeyLayout.CurrentImeInputModeKeyLayout.Name] = KeyLayout.CurrentImeInputModeKeyLayout;

            // A blank or unknown AutoReturnKeyLayoutName leaves AutoReturnKeyLayout unset instead
            // of failing.
            foreach (KeyLayout layout in keyboard.KeyLayouts)
            {
                //自動遷移のセット
                if (!string.IsNullOrWhiteSpace(layout.AutoReturnKeyLayoutName) && layouts.ContainsKey(layout.AutoReturnKeyLayoutName))
                {
                    layout.AutoReturnKeyLayout = layouts[layout.AutoReturnKeyLayoutName];
                }
            }

            // Color sets are indexed by name in the same way, and a later duplicate wins.
            Dictionary<string, KeyButtonColorSet> colorSets = new Dictionary<string, KeyButtonColorSet>();
            foreach (KeyButtonColorSet colorSet in keyboard.ColorSets)
            {
                colorSets[colorSet.Name] = colorSet;
            }

            // Keyboard-wide values are parsed before the layout loop because each layout falls
            // back to them. For example, "2" becomes a Thickness of 2 on all four sides, and
            // "1,2,3,4" sets left, top, right and bottom.
            ThicknessConverter converter = new ThicknessConverter();
            if (!string.IsNullOrWhiteSpace(keyboard.KeyMarginValue))
            {
                keyboard.KeyMargin = (Thickness)converter.ConvertFromString(keyboard.KeyMarginValue);
            }
            if (!string.IsNullOrWhiteSpace(keyboard.KeyPaddingRatioValue))
            {
                keyboard.KeyPaddingRatio = (Thickness)converter.ConvertFromString(keyboard.KeyPaddingRatioValue);
            }

            foreach (KeyLayout layout in keyboard.KeyLayouts)
            {
                // When a layout has no KeyMarginValue, its keys inherit the keyboard-wide margin;
                // otherwise they get the layout's own parsed margin. Only null skips parsing here,
                // unlike the blank check at keyboard level.
                Thickness layoutMargin = keyboard.KeyMargin;
                if (layout.KeyMarginValue != null)
                {
                    layout.KeyMargin = (Thickness)converter.ConvertFromString(layout.KeyMarginValue);
                    layoutMargin = layout.KeyMargin.Value;
                }

                // Padding ratio uses the same fallback: the layout's own value when its string is
                // non-null, otherwise the keyboard-wide ratio.
                Thickness layoutPaddingRatio = keyboard.KeyPaddingRatio;
                if (layout.KeyPaddingRatioValue != null)
                {
                    layout.KeyPaddingRatio = (Thickness)converter.ConvertFromString(layout.KeyPaddingRatioValue);
                    layoutPaddingRatio = layout.KeyPaddingRatio.Value;
                }

                foreach (KeyButton key in layout.Keys)
                {
                    // Every key must name an existing color set. A missing name throws
                    // KeyNotFoundException and a null name throws ArgumentNullException, and
                    // either one aborts the load.
                    key.ColorSet = colorSets[key.ColorSetName];

                    // A key's own margin is parsed only when present, but ContainerSpecifiedMargin
                    // is always set, so every key receives its layout's margin (or the keyboard's)
                    // whether or not it overrides it.
                    if (key.MarginValue != null)
                    {
                        key.Margin = (Thickness)converter.ConvertFromString(key.MarginValue);
                    }
                    key.ContainerSpecifiedMargin = layoutMargin;

                    if (key.PaddingRatioValue != null)
                    {
                        key.PaddingRatio = (Thickness)converter.ConvertFromString(key.PaddingRatioValue);
                    }
                    key.ContainerSpecifiedPaddingRatio = layoutPaddingRatio;

                    // Layout-switching keys get their target layouts resolved from names, and
                    // blank or unknown names leave the target unset. A toggle key resolves its
                    // checked and unchecked targets independently.
                    if (key is LayoutChangeKey)
                    {
                        LayoutChangeKey layoutChangeKey = (LayoutChangeKey)key;
                        if (!string.IsNullOrWhiteSpace(layoutChangeKey.KeyLayoutName) && layouts.ContainsKey(layoutChangeKey.KeyLayoutName))
                        {
                            layoutChangeKey.KeyLayout = layouts[layoutChangeKey.KeyLayoutName];
                        }
                    }
                    else if (key is LayoutChangeToggleKey)
                    {
                        LayoutChangeToggleKey layoutChangeToggleKey = (LayoutChangeToggleKey)key;
                        if (!string.IsNullOrWhiteSpace(layoutChangeToggleKey.CheckedKeyLayoutName) && layouts.ContainsKey(layoutChangeToggleKey.CheckedKeyLayoutName))
                        {
                            layoutChangeToggleKey.CheckedKeyLayout = layouts[layoutChangeToggleKey.CheckedKeyLayoutName];
                        }
                        if (!string.IsNullOrWhiteSpace(layoutChangeToggleKey.UncheckedKeyLayoutName) && layouts.ContainsKey(layoutChangeToggleKey.UncheckedKeyLayoutName))
                        {
                            layoutChangeToggleKey.UncheckedKeyLayout = layouts[layoutChangeToggleKey.UncheckedKeyLayoutName];
                        }
                    }
                }

            }
        }

        /// 
        /// 共有のキーボードフォルダへのパスを作成します。
        /// 
        /// Environment.SpecialFolder.LocalApplicationData
        /// "\企業名\アプリケーション名\アプリ定義の共有フォルダ名"の
        /// ディレクトリパスを返却します。
        /// 
        /// 
        /// 共有キーボードディレクトリへのパス。
        /// "\企業名\アプリケーション名\アプリ定義の共有フォルダ名"のディレクトリパスです。
        /// 
        public static string GetFolderPath()
        {
            // Starts at the per-user local application data folder, then appends the company and
            // then the product from the executing assembly's attributes. A missing attribute only
            // skips its segment. With both present the result is
            // LocalApplicationData\<company>\<product>\<KeyboardFolderName>.
            string folderName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            //企業名
            object[] companyAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            if (companyAttributes != null && companyAttributes.Length > 0)
            {
                folderName = Path.Combine(folderName, ((AssemblyCompanyAttribute)companyAttributes[0]).Company);
            }

            //アプリケーション名
            object[] productAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (productAttributes != null && productAttributes.Length > 0)
            {
                folderName = Path.Combine(folderName, ((AssemblyProductAttribute)productAttributes[0]).Product);
            }

            //アプリ定義の共有フォルダ名
            folderName = Path.Combine(folderName, Resources.KeyboardFolderName);

            return folderName;
        }

        /// 
        /// カスタムキーボードデータを示すファイル拡張子を取得します。
        /// 
        public static string FileExtension
        {
            // Includes the leading dot, so it can be appended directly to a file name.
            get { return ".keyboard"; }
        }

        /// 
        /// アプリケーション内のリソースイメージを表す画像ファイルに対するパスの接頭文字を取得します。
        /// ImageTextKey及びImageToggleKey用です。
        /// 
        public static string ResFilePrefix
        {
            // Image paths that start with this prefix refer to application resources rather than
            // files on disk.
            get { return "res:"; }
        }
    }
}
