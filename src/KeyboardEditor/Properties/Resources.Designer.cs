namespace Bririvia.KeyboardEditor.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Bririvia.KeyboardEditor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ApplicationName {
            get { return ResourceManager.GetString("ApplicationName", resourceCulture); }
        }

        internal static string BackupDataSuffix {
            get { return ResourceManager.GetString("BackupDataSuffix", resourceCulture); }
        }

        internal static string ColorNameErrorMessageFormat {
            get { return ResourceManager.GetString("ColorNameErrorMessageFormat", resourceCulture); }
        }

        internal static string ColorSetCanNotEmptyMessage {
            get { return ResourceManager.GetString("ColorSetCanNotEmptyMessage", resourceCulture); }
        }

        internal static string ControllerInputRecordingStartErrorMessage {
            get { return ResourceManager.GetString("ControllerInputRecordingStartErrorMessage", resourceCulture); }
        }

        internal static string ControllerInputRecordingStopErrorMessage {
            get { return ResourceManager.GetString("ControllerInputRecordingStopErrorMessage", resourceCulture); }
        }

        internal static string ExportWindowTitle {
            get { return ResourceManager.GetString("ExportWindowTitle", resourceCulture); }
        }

        internal static string ExportingMessage {
            get { return ResourceManager.GetString("ExportingMessage", resourceCulture); }
        }

        internal static string ImportFileFilter {
            get { return ResourceManager.GetString("ImportFileFilter", resourceCulture); }
        }

        internal static string ImportWindowTitle {
            get { return ResourceManager.GetString("ImportWindowTitle", resourceCulture); }
        }

        internal static string ImportingMessage {
            get { return ResourceManager.GetString("ImportingMessage", resourceCulture); }
        }

        internal static string ImportingKeyboardRunText {
            get { return ResourceManager.GetString("ImportingKeyboardRunText", resourceCulture); }
        }

        internal static string OtherImportNameLabelText {
            get { return ResourceManager.GetString("OtherImportNameLabelText", resourceCulture); }
        }

        internal static string PasswordLockMessageForOverwrite {
            get { return ResourceManager.GetString("PasswordLockMessageForOverwrite", resourceCulture); }
        }

        internal static string InvalidThresholdMessage {
            get { return ResourceManager.GetString("InvalidThresholdMessage", resourceCulture); }
        }

        internal static string NoCaptureElementErrorMessage {
            get { return ResourceManager.GetString("NoCaptureElementErrorMessage", resourceCulture); }
        }

        internal static string NewColorName {
            get { return ResourceManager.GetString("NewColorName", resourceCulture); }
        }

        internal static string NumberSuffixFormat {
            get { return ResourceManager.GetString("NumberSuffixFormat", resourceCulture); }
        }

        internal static string UsedColorCanNotDeleteMessage {
            get { return ResourceManager.GetString("UsedColorCanNotDeleteMessage", resourceCulture); }
        }
    }
}
