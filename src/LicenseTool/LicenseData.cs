/*
 * Reads, writes and deletes one license record, kept as three string values under a current-user
 * registry key. It checks that record against an ID built from this PC's hardware ID in the
 * local-machine hive. IsLicensed and Load share TryLoad, which treats a missing key or missing
 * LicenseType value as no license. Save fills in the PC's ID when none is given, so such a record
 * passes IsLicensed on the same PC while its hardware ID stays the same. GetDriveSerialNumber
 * reads a volume serial through the Windows API and does not touch the record.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Bririvia.LicenseTool
{
    /// <summary>
    /// ライセンス情報。HKCU\Software\Unicorn\briviLio に 1 件だけ保存され、
    /// ライセンス認証ツールとキーボードの両方が読みます。
    /// </summary>
    public class LicenseData
    {
        /// <summary>
        /// Stored by name through ToString and read back with Enum.Parse. Renaming a member breaks
        /// reading records saved under the old name, but reordering does not.
        /// </summary>
        public enum LicenseTypes
        {
            UsbLicense,
            OfflineLicense,
            OnlineLicense,
            WindowsBuildingVersion
        }

        private const string LicenseKeyPath = "Software\\Unicorn\\briviLio";

        public LicenseTypes LicenseType { get; set; }

        public string LicenseID { get; set; }

        public string LicenseKey { get; set; }

        /// <summary>
        /// 保存されたライセンスがこの PC のもの (ライセンス ID が <see cref="GetLicenseID"/> と同じ) かどうかを返します。
        /// </summary>
        public static bool IsLicensed()
        {
            LicenseData data = TryLoad();
            // The stored ID must equal the Base64 text exactly, including case. The && skips
            // GetLicenseID when there is no record; with a record on a PC without a hardware ID,
            // this throws instead of returning false.
            return data != null && String.Compare(data.LicenseID, GetLicenseID(), StringComparison.Ordinal) == 0;
        }

        /// <summary>
        /// 保存されたライセンスを読み込みます。ライセンスが無い場合は例外になります。
        /// </summary>
        public static LicenseData Load()
        {
            return TryLoad() ?? throw new InvalidOperationException("No license is registered.");
        }

        /// <summary>
        /// 保存されたライセンスを読み込みます。ライセンスが無い場合は null を返します。
        /// </summary>
        private static LicenseData TryLoad()
        {
            // OpenSubKey returns null for a missing key, and using accepts null, so nothing is
            // disposed in that case.
            using (var registry = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default).OpenSubKey(LicenseKeyPath))
            {
                if (registry == null || registry.GetValue("LicenseType") == null)
                {
                    return null;
                }
                LicenseData data = new LicenseData();
                // A LicenseType that is not a member name throws ArgumentException, and a
                // non-string value throws InvalidCastException.
                data.LicenseType = (LicenseTypes)Enum.Parse(typeof(LicenseTypes), (string)registry.GetValue("LicenseType"));
                // A missing ID or key value comes back as null.
                data.LicenseID = (string)registry.GetValue("LicenseID");
                data.LicenseKey = (string)registry.GetValue("LicenseKey");
                return data;
            }
        }

        /// <summary>
        /// ライセンスを保存します。ライセンス ID の無いライセンスはこの PC のライセンス ID で保存します。
        /// </summary>
        public static void Save(LicenseData data)
        {
            // GetLicenseID is called only when no ID is given. It runs before the key is created,
            // so a PC without a hardware ID fails without touching the registry.
            string licenseID = data.LicenseID ?? GetLicenseID();
            using (var registry = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default).CreateSubKey(LicenseKeyPath))
            {
                registry.SetValue("LicenseID", licenseID);
                // A null key is stored as an empty string, so reloading gives empty rather than
                // null.
                registry.SetValue("LicenseKey", data.LicenseKey ?? String.Empty);
                registry.SetValue("LicenseType", data.LicenseType.ToString());
            }
        }

        /// <summary>
        /// 保存されたライセンスを削除します。
        /// </summary>
        public static void Delete()
        {
            // Opened writable. Only the three values are removed and the key stays; missing values
            // are ignored. With LicenseType gone, TryLoad returns null afterwards.
            using (var registry = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default).OpenSubKey(LicenseKeyPath, true))
            {
                if (registry != null)
                {
                    registry.DeleteValue("LicenseType", false);
                    registry.DeleteValue("LicenseID", false);
                    registry.DeleteValue("LicenseKey", false);
                }
            }
        }

        /// <summary>
        /// この PC のライセンス ID (ハードウェア ID の Base64) を返します。ハードウェア ID が無い場合は例外になります。
        /// </summary>
        public static string GetLicenseID()
        {
            using (var registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey("Software\\Microsoft\\MSLicensing\\HardwareID"))
            {
                // The value must be binary; any other type or an empty array is treated as absent.
                byte[] hardwareID = registry == null ? null : registry.GetValue("ClientHWID") as byte[];
                if (hardwareID == null || hardwareID.Length == 0)
                {
                    throw new InvalidOperationException("This PC has no hardware ID.");
                }
                // Example: the bytes 01 02 03 give "AQID".
                return Convert.ToBase64String(hardwareID);
            }
        }

        /// <summary>
        /// ドライブのボリュームシリアル番号を 16 進数の大文字 8 桁で返します。
        /// </summary>
        /// <param name="driveLetter">ドライブ文字</param>
        public static string GetDriveSerialNumber(char driveLetter)
        {
            uint serialNumber;
            uint maximumComponentLength;
            uint fileSystemFlags;
            // The root is the letter plus ":\", so 'C' gives C:\. The volume and file system names
            // are not requested, so null buffers with size 0 are passed.
            if (!GetVolumeInformation(driveLetter + ":\\", null, 0, out serialNumber, out maximumComponentLength, out fileSystemFlags, null, 0))
            {
                // SetLastError = true on the import makes GetLastWin32Error return this call's
                // error code.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            // Example: serial 0x1A2B3C gives "001A2B3C".
            return serialNumber.ToString("X8");
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumeInformation(string rootPathName, System.Text.StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, System.Text.StringBuilder fileSystemNameBuffer, int fileSystemNameSize);
    }
}
