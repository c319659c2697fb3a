/*
 * Tests the licence record, the trial check and the keyboard's and the licence tool's copies of
 * StringCryptography against a registry held in a temp folder. The constructor reads Mono's
 * KeyHandler store paths through reflection, keeps them and points both at a fresh folder; Dispose
 * puts them back and deletes the folder. Each test so starts from an empty registry and writes
 * only the values it needs.
 */
extern alias keyboard;
extern alias LicenseToolGM;

using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using keyboard::Bririvia.Keyboard;
using keyboard::Bririvia.Keyboard.Common;
using Microsoft.Win32;
using Xunit;
using LicenseData = LicenseToolGM::Bririvia.LicenseTool.LicenseData;
using LicenseStringCryptography = LicenseToolGM::Bririvia.LicenseTool.LicenseStringCryptography;
using ToolStringCryptography = LicenseToolGM::Bririvia.Keyboard.Common.StringCryptography;

namespace Bririvia.Tests
{
    /// <summary>
    /// The licence record and the trial gate. Mono keeps the registry in folders; each test points both
    /// hives at a temp folder of its own, so nothing is written to this machine's registry.
    /// </summary>
    public class LicenceTests : IDisposable
    {
        private const BindingFlags StaticField = BindingFlags.Static | BindingFlags.NonPublic;

        /// <summary>
        /// Mono's internal registry type; true makes GetType throw if it is absent.
        /// </summary>
        private readonly Type m_keyHandler = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler", true);
        private readonly string m_userStore;
        private readonly string m_machineStore;
        private readonly string m_tempStore = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));

        public LicenceTests()
        {
            // Kept so that Dispose can restore them.
            m_userStore = (string)m_keyHandler.GetProperty("UserStore", StaticField).GetValue(null);
            m_machineStore = (string)m_keyHandler.GetProperty("MachineStore", StaticField).GetValue(null);
            SetRegistryStores(m_tempStore, m_tempStore);
        }

        public void Dispose()
        {
            SetRegistryStores(m_userStore, m_machineStore);
            if (Directory.Exists(m_tempStore))
            {
                Directory.Delete(m_tempStore, true);
            }
        }

        /// <summary>
        /// Both handler caches are cleared so keys opened under the previous folders are not reused
        /// from them.
        /// </summary>
        private void SetRegistryStores(string userStore, string machineStore)
        {
            m_keyHandler.GetField("user_store", StaticField).SetValue(null, userStore);
            m_keyHandler.GetField("machine_store", StaticField).SetValue(null, machineStore);
            ((Hashtable)m_keyHandler.GetField("key_to_handler", StaticField).GetValue(null)).Clear();
            ((Hashtable)m_keyHandler.GetField("dir_to_handler", StaticField).GetValue(null)).Clear();
        }

        [Fact]
        public void WithoutHardwareIDOrRecordNothingIsLicensed()
        {
            // With no hardware ID stored, the licence ID throws, IsLicensed returns false without
            // throwing, and Load throws since there is no record.
            Assert.Throws<InvalidOperationException>(() => LicenseData.GetLicenseID());
            Assert.False(LicenseData.IsLicensed());
            Assert.Throws<InvalidOperationException>(() => LicenseData.Load());
        }

        [Fact]
        public void RecordOfAnotherMachineIsNotLicensedAndDeleteRemovesIt()
        {
            using (var registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey("Software\\Microsoft\\MSLicensing\\HardwareID"))
            {
                // This machine's hardware ID differs from the one saved in the record below.
                registry.SetValue("ClientHWID", new byte[] { 1, 2, 3, 4 });
            }
            var other = new LicenseData();
            other.LicenseType = LicenseData.LicenseTypes.OfflineLicense;
            other.LicenseID = Convert.ToBase64String(new byte[] { 9, 9, 9, 9 });
            other.LicenseKey = "KEY";
            LicenseData.Save(other);

            // The record still loads; it only fails to match this machine.
            Assert.False(LicenseData.IsLicensed());
            Assert.Equal(other.LicenseID, LicenseData.Load().LicenseID);

            LicenseData.Delete();
            Assert.Throws<InvalidOperationException>(() => LicenseData.Load());
        }

        [Fact]
        public void OfflineKeyCheckRefuses()
        {
            // Encrypt throws instead of producing a key.
            Assert.Throws<NotSupportedException>(() => LicenseStringCryptography.Encrypt("BriviLio", "ID"));
        }

        [Fact]
        public void TrialEndsWithoutPeriodAndAfterPastDate()
        {
            // The keyboard counts any exception as an ended trial.
            Assert.ThrowsAny<Exception>(() => TrialData.Instance.TrialTimeEllapsed);

            using (var registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey("Software\\Unicorn\\briviLio"))
            {
                // The end date is stored encrypted as yyyyMMdd in the invariant culture; yesterday
                // has passed, so the trial has ended.
                registry.SetValue("TrialPeriod", InstallStringCryptography.Encrypt(DateTime.Today.AddDays(-1).ToString("yyyyMMdd", CultureInfo.InvariantCulture)));
            }
            Assert.True(TrialData.Instance.TrialTimeEllapsed);
        }

        [Fact]
        public void BothStringCryptographyCopiesRoundTripAndKeepEmptyEmpty()
        {
            // Each copy decrypts what it encrypted; the copies are not checked against each other.
            Assert.Equal("AQIDBA==", StringCryptography.DecryptToString(StringCryptography.Encrypt("AQIDBA==")));
            Assert.Equal("AQIDBA==", ToolStringCryptography.DecryptToString(ToolStringCryptography.Encrypt("AQIDBA==")));
            // The empty string stays empty both ways in each copy.
            Assert.Equal(string.Empty, StringCryptography.Encrypt(string.Empty));
            Assert.Equal(string.Empty, StringCryptography.DecryptToString(string.Empty));
            Assert.Equal(string.Empty, ToolStringCryptography.Encrypt(string.Empty));
            Assert.Equal(string.Empty, ToolStringCryptography.DecryptToString(string.Empty));
        }
    }
}
