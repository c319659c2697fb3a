/*
 * Drives a WPF window that shows this machine's license ID and current license and registers a new
 * license in one of three ways. The constructor loads any saved license and picks the licensed or
 * not-licensed panel, and a /TrialEnd argument swaps the not-licensed text. The register button
 * checks the radio buttons. Online registration asks LicenseServer, and offline registration
 * compares the entered key with one computed from the license ID. USB registration ties the
 * install media to this machine's hardware ID and then checks a key code against the media's
 * serial number. Every path that succeeds saves LicenseData and calls SetLicenseData to fill the
 * licensed panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using D = Bririvia.Keyboard;
using D_Common = Bririvia.Keyboard.Common;
using R = Bririvia.LicenseTool.Properties.Resources;

namespace Bririvia.LicenseTool
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            this.ProductLabel.Text = R.ProductName;

            bool isTrialEnd = false;
            // Element 0 is the program path; the flag can appear in any position but must match
            // exactly, including case.
            string[] args = Environment.GetCommandLineArgs();
            foreach (string arg in args)
            {
                if (String.Compare(arg, "/TrialEnd", StringComparison.InvariantCulture) == 0)
                {
                    isTrialEnd = true;
                }
            }

            try
            {
                // If the ID can't be read, the label shows an error text and the copy button is
                // hidden so that this text can't be copied as an ID.
                this.LicenseIDLabel.Text = LicenseData.GetLicenseID();
            }
            catch (Exception)
            {
                this.LicenseIDLabel.Text = R.LicenseIDError;
                this.CopyLicenseIDButton.Visibility = Visibility.Hidden;
            }

            LicenseData data = null;
            try
            {
                // Any load failure leaves data null, so the not-licensed panel appears as if no
                // license existed.
                if (LicenseData.IsLicensed())
                {
                    data = LicenseData.Load();
                }
            }
            catch (Exception ex)
            {
                D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.ToString());

                // The message box is queued on the dispatcher at Input priority rather than shown
                // inside the constructor, so it appears only once the dispatcher processes its
                // queue after construction.
                this.Dispatcher.BeginInvoke(
                    new Action(() => {
                        MessageBox.Show(R.LicenseLoadError, R.AppName);
                    }),
                    System.Windows.Threading.DispatcherPriority.Input);
            }
            if (data != null)
            {
                this.LicensedPanel.Visibility = Visibility.Visible;
                SetLicenseData(data);
            }
            else
            {
                this.NotLicensedPanel.Visibility = Visibility.Visible;

                // The trial-end text only replaces the not-licensed text; when a license is
                // loaded, the flag has no effect.
                if (isTrialEnd)
                {
                    this.NotLicensedLabel.Visibility = Visibility.Collapsed;
                    this.TrialEndLabel.Visibility = Visibility.Visible;
                }
            }
        }

        private void SetLicenseData(LicenseData data)
        {
            // Each license type reveals its own sub-panel, and a type not listed here leaves them
            // all hidden. Online licenses show the ID in LicenseData1TextBox, and USB licenses
            // show only the key.
            switch (data.LicenseType)
            {
                case LicenseData.LicenseTypes.UsbLicense:
                    this.USBLicensedPanel.Visibility = Visibility.Visible;
                    this.KeyCodeTextBox.Text = data.LicenseKey;
                    break;
                case LicenseData.LicenseTypes.OfflineLicense:
                    this.OfflineLicensedPanel.Visibility = Visibility.Visible;
                    this.LicenseIDTextBox.Text = data.LicenseID;
                    this.OfflineLicenseKeyTextBox.Text = data.LicenseKey;
                    break;
                case LicenseData.LicenseTypes.OnlineLicense:
                    this.OnlineLicensedPanel.Visibility = Visibility.Visible;
                    this.LicenseData1TextBox.Text = data.LicenseID;
                    this.OnlineLicenseKeyTextBox.Text = data.LicenseKey;
                    break;
            }
        }

        private void CopyLicenseIDButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(this.LicenseIDLabel.Text);
            }
            catch (Exception ex)
            {
                // A clipboard failure is only logged as a warning, and the click still counts as
                // handled.
                D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, ex.ToString());
            }
            e.Handled = true;
        }

        private void InputLicenseDataButton_Click(object sender, RoutedEventArgs e)
        {
            this.NotLicensedPanel.Visibility = Visibility.Hidden;
            this.RegisterLicensePanel.Visibility = Visibility.Visible;
            e.Handled = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.NotLicensedPanel.Visibility = Visibility.Visible;
            this.RegisterLicensePanel.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }

        private void RegisterLicenseButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so comparing with true counts an unset state as unchecked;
            // USB registration is the fallback when neither of the other options is checked.
            if (this.OnlineRadioButton.IsChecked == true)
            {
                RegisterOnlineLicense();
            }
            else if (this.OfflineRadioButton.IsChecked == true)
            {
                RegisterOfflineLicense();
            }
            else
            {
                RegisterUsblineLicense();
            }

            e.Handled = true;
        }

        private void RegisterOnlineLicense()
        {
            try
            {
                string licenseID = LicenseData.GetLicenseID();
                // The server is given the mail address, password, entered key and this machine's
                // license ID. False means the key was refused, while an exception from any step
                // shows the registration error instead.
                if (LicenseServer.Register(this.MailAddressTextBox.Text, this.PasswordTextBox.Password, this.OnlineLicenseKeyInputTextBox.Text, licenseID))
                {
                    SaveRegisteredLicense(LicenseData.LicenseTypes.OnlineLicense, licenseID, this.OnlineLicenseKeyInputTextBox.Text);
                }
                else
                {
                    MessageBox.Show(R.BadLicenseKey, R.AppName);
                }
            }
            catch (Exception ex)
            {
                D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.ToString());
                MessageBox.Show(R.LicenseRegistrationError, R.AppName);
            }
        }

        // Saves a license that was found valid and shows the licensed panel.
        private void SaveRegisteredLicense(LicenseData.LicenseTypes licenseType, string licenseID, string licenseKey)
        {
            LicenseData data = new LicenseData();
            data.LicenseType = licenseType;
            data.LicenseID = licenseID;
            data.LicenseKey = licenseKey;
            // Saving comes before the panel changes, so if Save throws, the window stays on the
            // registration panel and the caller reports the error.
            LicenseData.Save(data);

            SetLicenseData(data);
            this.RegisterLicensePanel.Visibility = Visibility.Collapsed;
            this.LicensedPanel.Visibility = Visibility.Visible;

            MessageBox.Show(this, R.LicenseRegisteredMessage, R.AppName);
        }

        private void RegisterOfflineLicense()
        {
            try
            {
                string licenseID = LicenseData.GetLicenseID();
                // The expected key is computed locally from this machine's license ID and must
                // equal the entered text exactly, case included. An exception from reading the ID,
                // computing the key or saving shows the save error.
                string key = LicenseStringCryptography.Encrypt("BriviLio", licenseID);
                if (String.Compare(key, this.OfflineLicenseKeyInputTextBox.Text, StringComparison.InvariantCulture) == 0)
                {
                    SaveRegisteredLicense(LicenseData.LicenseTypes.OfflineLicense, licenseID, this.OfflineLicenseKeyInputTextBox.Text);
                }
                else
                {
                    MessageBox.Show(R.BadLicenseKey, R.AppName);
                }
            }
            catch (Exception ex)
            {
                D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.ToString());
                MessageBox.Show(R.LicenseSaveError, R.AppName);
            }
        }

        private void RegisterUsblineLicense()
        {
            // USB registration needs the install media to be present before anything else is
            // checked.
            DriveInfo driveInfo = GetInstallMediaDrive();
            if (driveInfo == null)
            {
                MessageBox.Show(this, R.InstallMediaNotFoundMessage, R.AppName);
                return;
            }

            byte[] newHardwareID = null;
            try
            {
                // A missing registry value gives null and is reported here; a missing registry key
                // makes GetHardwareID throw, which lands in the catch below.
                newHardwareID = GetHardwareID();
                if (newHardwareID == null)
                {
                    D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Hardware ID null");
                    MessageBox.Show(this, R.LicenseRegistrationError, R.AppName);
                    return;
                }
            }
            catch (Exception ex)
            {
                D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.ToString());
                MessageBox.Show(this, R.LicenseRegistrationError, R.AppName);
                return;
            }

            SetupBriviLioCustomAction.InstallStreamData installStreamData = null;
            try
            {
                installStreamData = SetupBriviLioCustomAction.InstallStreamData.Load(driveInfo.Name);

                // Once the media records any hardware ID, only a machine already on that list may
                // register; media with no data or with an empty list passes.
                if (installStreamData != null && installStreamData.InstalledHardwareIDs.Count >= 1)
                {
                    bool isSame = false;
                    foreach (byte[] installedID in installStreamData.InstalledHardwareIDs)
                    {
                        if (IsSameByteArray(newHardwareID, installedID))
                        {
                            isSame = true;
                            break;
                        }
                    }
                    if (!isSame)
                    {
                        MessageBox.Show(this, R.InstallMediaUsedError, R.AppName);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.ToString());
                MessageBox.Show(this, R.InstallMediaError, R.AppName);
                return;
            }

            string keyCode = this.KeyCodeInputTextBox.Text;
            try
            {
                // The serial number is looked up by drive letter, which is the first character of
                // a root such as E:\. The key code must hold exactly two characters per serial
                // character.
                string serialNumber = LicenseData.GetDriveSerialNumber(driveInfo.Name[0]);
                if (String.IsNullOrWhiteSpace(keyCode) || keyCode.Length != serialNumber.Length * 2)
                {
                    MessageBox.Show(this, R.WrongKeyCode, R.AppName);
                    return;
                }

                // Maps each uppercase hex digit to a letter; a serial character outside these
                // sixteen keys makes the lookup throw KeyNotFoundException, which is reported as a
                // key-check error.
                Dictionary<char, char> codeTable = new Dictionary<char, char>();
                codeTable['0'] = 'A';
                codeTable['1'] = 'B';
                codeTable['2'] = 'C';
                codeTable['3'] = 'D';
                codeTable['4'] = 'E';
                codeTable['5'] = 'F';
                codeTable['6'] = 'G';
                codeTable['7'] = 'H';
                codeTable['8'] = 'J';
                codeTable['9'] = 'K';
                codeTable['A'] = 'L';
                codeTable['B'] = 'M';
                codeTable['C'] = 'N';
                codeTable['D'] = 'P';
                codeTable['E'] = 'Q';
                codeTable['F'] = 'R';

                // Odd positions of the key repeat the serial in order, and even positions hold the
                // mapped serial in reverse order. For serial "1A", i=0 needs keyCode[2]='B' and
                // keyCode[1]='1', and i=1 needs keyCode[0]='L' and keyCode[3]='A', so the only
                // accepted key is "L1BA".
                for (int i = 0; i < serialNumber.Length; i++)
                {
                    if (keyCode[(serialNumber.Length - 1 - i) * 2] != codeTable[serialNumber[i]] || keyCode[i * 2 + 1] != serialNumber[i])
                    {
                        MessageBox.Show(this, R.WrongKeyCode, R.AppName);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.ToString());
                MessageBox.Show(this, R.KeyCodeCheckError, R.AppName);
                return;
            }

            // isAdd records whether this call wrote the media, so the rollback below only undoes
            // its own change.
            bool isAdd = false;
            try
            {
                if (installStreamData == null)
                {
                    installStreamData = new SetupBriviLioCustomAction.InstallStreamData();
                }
                // The earlier check only rejected machines that were not listed; this one decides
                // whether the media must be rewritten, so a machine already listed is not added
                // twice.
                bool isSame = false;
                foreach (byte[] installedID in installStreamData.InstalledHardwareIDs)
                {
                    if (IsSameByteArray(newHardwareID, installedID))
                    {
                        isSame = true;
                        break;
                    }
                }
                if (isSame == false)
                {
                    installStreamData.InstalledHardwareIDs.Add(newHardwareID);
                    SetupBriviLioCustomAction.InstallStreamData.Save(driveInfo.Name, installStreamData);
                    isAdd = true;
                }

                LicenseData data = new LicenseData();
                data.LicenseType = LicenseData.LicenseTypes.UsbLicense;
                // The USB license stores only the key, read again from the text box; no license ID
                // is set.
                data.LicenseKey = this.KeyCodeInputTextBox.Text;
                LicenseData.Save(data);

                // The hardware ID is Base64-encoded, encrypted with StringCryptography and stored
                // as RegisteredID under the current user's registry hive.
                string s = D_Common.StringCryptography.Encrypt(Convert.ToBase64String(newHardwareID));
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Unicorn\\briviLio", "RegisteredID", s);

                SetLicenseData(data);
                this.RegisterLicensePanel.Visibility = Visibility.Collapsed;
                this.LicensedPanel.Visibility = Visibility.Visible;

                MessageBox.Show(this, R.LicenseRegisteredMessage, R.AppName);
            }
            catch (Exception ex)
            {
                // The rollback removes the ID this call added and rewrites the media, then deletes
                // the saved license. Each step has its own try so that one failure doesn't skip
                // the other, and LicenseData.Delete runs even when the failure came before saving.
                D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.ToString());
                try
                {
                    if (isAdd)
                    {
                        for (int i = 0; i < installStreamData.InstalledHardwareIDs.Count; i++)
                        {
                            if (IsSameByteArray(newHardwareID, installStreamData.InstalledHardwareIDs[i]))
                            {
                                installStreamData.InstalledHardwareIDs.RemoveAt(i);
                                SetupBriviLioCustomAction.InstallStreamData.Save(driveInfo.Name, installStreamData);
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex2)
                {
                    D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex2.ToString());
                }
                try
                {
                    LicenseData.Delete();
                }
                catch (Exception ex2)
                {
                    D.ApplicationTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex2.ToString());
                }
                MessageBox.Show(this, R.LicenseSaveError, R.AppName);
            }
        }

        /// <summary>
        /// Returns the first ready drive whose volume label matches the setup media's label and
        /// whose stored application name equals this assembly's product name. A drive that throws
        /// while being read is skipped, and null means no drive qualified.
        /// </summary>
        private static DriveInfo GetInstallMediaDrive()
        {
            var allDrives = DriveInfo.GetDrives();
            foreach (var drive in allDrives)
            {
                if (drive.IsReady && String.Compare(drive.VolumeLabel, "bririvia Game Setup", StringComparison.CurrentCulture) == 0)
                {
                    try
                    {
                        string appName = SetupBriviLioCustomAction.InstallStreamData.LoadAppName(drive.Name);

                        string productName;
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        var productNameAttributes = (AssemblyProductAttribute[])assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                        if (productNameAttributes != null && productNameAttributes.Length > 0)
                        {
                            productName = productNameAttributes[0].Product;
                        }
                        else
                        {
                            productName = null;
                        }

                        // String.Compare here is case-sensitive and culture-aware, and two nulls
                        // compare equal.
                        if (String.Compare(appName, productName) == 0)
                        {
                            return drive;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return null;
        }

        private static byte[] GetHardwareID()
        {
            // Reads the binary ClientHWID value from the local machine hive in the default
            // registry view. A missing subkey leaves reg null and throws, a missing value returns
            // null, and a value of another type fails the cast.
            using (var reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey("Software\\Microsoft\\MSLicensing\\HardwareID"))
            {
                return (byte[])reg.GetValue("ClientHWID");
            }
        }

        /// <summary>
        /// Compares lengths first, then the bytes in order; for example, {1,2} and {1,2,3} differ
        /// at the length check. Neither array may be null.
        /// </summary>
        private static bool IsSameByteArray(byte[] a1, byte[] a2)
        {
            if (a1.Length != a2.Length)
            {
                return false;
            }
            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
