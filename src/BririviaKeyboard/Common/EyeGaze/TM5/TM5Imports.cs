/*
 * Declares the managed side of QuickLink2.dll: string keys for named tracker settings, enums and
 * structs that mirror the native types, and extern functions that each return a QLError code
 * rather than throwing. Devices, settings sets and calibrations are all handled through plain int
 * IDs. QLSettings_Create, QLSettings_Load, QLCalibration_Create and QLCalibration_Load write these
 * IDs back through ref parameters. Callers then pass the IDs to the getters, setters,
 * import/export, apply and calibration calls. Frame capture fills a caller-supplied QLFrameData by
 * reference, and the nested eye, image and gaze structs come back with it in the same call. String
 * arguments use the DllImport default ANSI marshalling, so each crosses as a null-terminated
 * narrow string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Bririvia.Keyboard.Common.EyeGaze.TM5
{
    /// <summary>
    /// Imports of QuickLink2.dll.
    /// </summary>
    internal static class TM5Imports
    {
        //
        // Constant strings used for QuickLink settings
        //
        public const string QL_SETTING_DEVICE_BANDWIDTH_MODE = "DeviceBandwidthMode";
        /// <summary>
        /// Each key is passed unchanged as settingName to the QLSettings_ calls and to
        /// QLDevice_IsSettingSupported, so only the string value has to match what the library
        /// expects; the constant names exist so callers do not retype the strings.
        /// </summary>
        public const string QL_SETTING_DEVICE_BANDWIDTH_PERCENT_FULL = "DeviceBandwidthPercentFull";
        public const string QL_SETTING_DEVICE_BANDWIDTH_PERCENT_TRACKING = "DeviceBandwidthPercentTracking";
        public const string QL_SETTING_DEVICE_BINNING = "DeviceBinning";
        public const string QL_SETTING_DEVICE_CALIBRATE_ENABLED = "DeviceCalibrateEnabled";
        public const string QL_SETTING_DEVICE_DISTANCE = "DeviceDistance";
        public const string QL_SETTING_DEVICE_EXPOSURE = "DeviceExposure";
        public const string QL_SETTING_DEVICE_FLIP_X = "DeviceFlipX";
        public const string QL_SETTING_DEVICE_FLIP_Y = "DeviceFlipY";
        public const string QL_SETTING_DEVICE_GAIN_MODE = "DeviceGainMode";
        public const string QL_SETTING_DEVICE_GAIN_VALUE = "DeviceGainValue";
        public const string QL_SETTING_DEVICE_GAZE_POINT_FILTER_MODE = "DeviceGazePointFilterMode";
        public const string QL_SETTING_DEVICE_GAZE_POINT_FILTER_VALUE = "DeviceGazePointFilterValue";
        public const string QL_SETTING_DEVICE_IMAGE_PROCESSING_ENABLED = "DeviceImageProcessingEnabled";
        /// <summary>
        /// The string reads EyesToUse while the constant name says EYES_TO_FIND; only the string
        /// reaches the library.
        /// </summary>
        public const string QL_SETTING_DEVICE_IMAGE_PROCESSING_EYES_TO_FIND = "DeviceImageProcessingEyesToUse";
        public const string QL_SETTING_DEVICE_IMAGE_PROCESSING_EYE_RADIUS_LEFT = "DeviceImageProcessingEyeRadiusLeft";
        public const string QL_SETTING_DEVICE_IMAGE_PROCESSING_EYE_RADIUS_RIGHT = "DeviceImageProcessingEyeRadiusRight";
        public const string QL_SETTING_DEVICE_INTERPOLATE_ENABLED = "DeviceInterpolateEnabled";
        public const string QL_SETTING_DEVICE_IR_LIGHT_MODE = "DeviceIRLightMode";
        public const string QL_SETTING_DEVICE_LENS_FOCAL_LENGTH = "DeviceLensFocalLength";
        public const string QL_SETTING_DEVICE_ROI_MOVE_THRESHOLD_PERCENT_X = "DeviceRoiMoveThresholdPercentX";
        public const string QL_SETTING_DEVICE_ROI_MOVE_THRESHOLD_PERCENT_Y = "DeviceRoiMoveThresholdPercentY";
        public const string QL_SETTING_DEVICE_ROI_SIZE_PERCENT_X = "DeviceRoiSizePercentX";
        public const string QL_SETTING_DEVICE_ROI_SIZE_PERCENT_Y = "DeviceRoiSizePercentY";
        public const string QL_SETTING_DEVICE_DOWNSAMPLE_SCALE_FACTOR = "DeviceDownsampleScaleFactor";
        public const string QL_SETTING_DEVICE_EYE_POSITION_DATA_SOURCE = "DeviceEyePositionDataSource";
        public const string QL_SETTING_DEVICE_DISTANCE_FILTER_VALUE = "DeviceDistanceFilterValue";
        public const string QL_SETTING_DEFAULT_DEVICE_LENS_FOCAL_LENGTH = "DefaultDeviceLensFocalLength";
        public const string QL_SETTING_DEFAULT_DEVICE_DISTANCE = "DefaultDeviceDistance";
        public const string QL_SETTING_DEFAULT_VALID = "DefaultValid";
        public const string QL_SETTING_SYSTEM_CALIBRATION_MARGIN_LEFT = "SystemCalibrationMarginLeft";
        public const string QL_SETTING_SYSTEM_CALIBRATION_MARGIN_RIGHT = "SystemCalibrationMarginRight";
        public const string QL_SETTING_SYSTEM_CALIBRATION_MARGIN_TOP = "SystemCalibrationMarginTop";
        public const string QL_SETTING_SYSTEM_CALIBRATION_MARGIN_BOTTOM = "SystemCalibrationMarginBottom";
        public const string QL_SETTING_EYEWAKE_COMMAND_ENABLE = "EyeWakeCommandEnable";
        public const string QL_SETTING_EYEWAKE_COMMAND_SLEEP = "EyeWakeCommandSleep";
        public const string QL_SETTING_EYEWAKE_MODE = "EyeWakeMode";

        /// <summary>
        /// Members number 0 to 4 in declaration order and arrive as an int through
        /// QLCalibration_GetStatus; inserting a member would shift NO_DATA off 4 and change the
        /// meaning of every status after it.
        /// </summary>
        public enum QLCalibrationStatus
        {
            QL_CALIBRATION_STATUS_OK,
            QL_CALIBRATION_STATUS_CALIBRATING,
            QL_CALIBRATION_STATUS_NO_LEFT_DATA,
            QL_CALIBRATION_STATUS_NO_RIGHT_DATA,
            QL_CALIBRATION_STATUS_NO_DATA
        }

        /// <summary>
        /// Passed by value to QLCalibration_Initialize as its ordinal: TYPE_5 is 0, TYPE_9 is 1,
        /// TYPE_16 is 2 and USERDRIVEN_9 is 3, so the digits in the names are not the values sent.
        /// </summary>
        public enum QLCalibrationType
        {
            QL_CALIBRATION_TYPE_5,
            QL_CALIBRATION_TYPE_9,
            QL_CALIBRATION_TYPE_16,
            QL_CALIBRATION_TYPE_USERDRIVEN_9
        }

        /// <summary>
        /// Ordinals run 0 to 3 in this order; no signature in this class takes the type, so any
        /// exchange with the library goes through an integer conversion made by the caller.
        /// </summary>
        public enum QLDeviceEyesToUse
        {
            QL_DEVICE_EYES_TO_USE_LEFT,
            QL_DEVICE_EYES_TO_USE_RIGHT,
            QL_DEVICE_EYES_TO_USE_LEFT_OR_RIGHT,
            QL_DEVICE_EYES_TO_USE_LEFT_AND_RIGHT
        }

        /// <summary>
        /// Eight modes numbered 0 to 7, with NONE as 0 and MEAN_TIME as 7; like QLDeviceEyesToUse
        /// it appears in no import here, so only its integer value reaches the library.
        /// </summary>
        public enum QLDeviceGazePointFilterMode
        {
            QL_DEVICE_GAZE_POINT_FILTER_NONE,
            QL_DEVICE_GAZE_POINT_FILTER_MEDIAN_FRAMES,
            QL_DEVICE_GAZE_POINT_FILTER_MEDIAN_TIME,
            QL_DEVICE_GAZE_POINT_FILTER_HEURISTIC_FRAMES,
            QL_DEVICE_GAZE_POINT_FILTER_HEURISTIC_TIME,
            QL_DEVICE_GAZE_POINT_FILTER_WEIGHTED_PREVIOUS_FRAME,
            QL_DEVICE_GAZE_POINT_FILTER_MEAN_FRAMES,
            QL_DEVICE_GAZE_POINT_FILTER_MEAN_TIME
        }

        /// <summary>
        /// Auto-numbered from 0, so OK is 0, INVALID_DEVICE_ID is 1, BUFFER_TOO_SMALL is 11 and
        /// INVALID_DEVICE_GROUP_ID is 17; every import returns one of these, and the order must
        /// stay as it is.
        /// </summary>
        public enum QLError
        {
            QL_ERROR_OK,
            QL_ERROR_INVALID_DEVICE_ID,
            QL_ERROR_INVALID_SETTINGS_ID,
            QL_ERROR_INVALID_CALIBRATION_ID,
            QL_ERROR_INVALID_TARGET_ID,
            QL_ERROR_INVALID_PASSWORD,
            QL_ERROR_INVALID_PATH,
            QL_ERROR_INVALID_DURATION,
            QL_ERROR_INVALID_POINTER,
            QL_ERROR_TIMEOUT_ELAPSED,
            QL_ERROR_INTERNAL_ERROR,
            QL_ERROR_BUFFER_TOO_SMALL,
            QL_ERROR_CALIBRAION_NOT_INITIALIZED,
            QL_ERROR_DEVICE_NOT_STARTED,
            QL_ERROR_NOT_SUPPORTED,
            QL_ERROR_NOT_FOUND,
            QL_ERROR_UNAUTHORIZED_APPLICATION_RUNNING,
            QL_ERROR_INVALID_DEVICE_GROUP_ID,
            /// <summary>
            /// Set explicitly to 21, so codes 18 to 20 have no named member; such a return still
            /// casts to QLError and prints as a bare number.
            /// </summary>
            QL_ERROR_ONE_CALIBRATED_TARGET_NEEDED = 21
        }

        /// <summary>
        /// Default sequential layout keeps field order equal to the native order. Both flags are
        /// one byte each, so Found sits at offset 0, Calibrated at 1, and PupilDiameter at 4 after
        /// two padding bytes.
        /// </summary>
        public struct QLEyeData
        {
            /// <summary>
            /// U1 marshals the flag as a single byte; without it a bool field defaults to a
            /// four-byte BOOL and every later offset would shift.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool Found;
            [MarshalAs(UnmanagedType.U1)]
            public bool Calibrated;
            public float PupilDiameter;
            public QLXYPairFloat Pupil;
            public QLXYPairFloat Glint0;
            public QLXYPairFloat Glint1;
            public QLXYPairFloat GazePoint;
            /// <summary>
            /// Sixteen pointer-sized slots stored inline in the struct: 64 bytes in a 32-bit
            /// process and 128 in a 64-bit one, so the struct's total size follows process bitness.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public IntPtr[] Reserved;
        }

        public enum QLEyePositionDataSource
        {
            QL_EYE_POSITION_DATA_DEFAULT,
            QL_EYE_POSITION_DATA_IMAGE
        }

        public enum QLEyeType
        {
            QL_EYE_TYPE_LEFT,
            QL_EYE_TYPE_RIGHT
        }

        /// <summary>
        /// Image, both eyes and the weighted gaze point are held by value, so the single ref
        /// argument of QLDevice_GetFrame carries the whole nested layout. The inline arrays make
        /// the struct non-blittable, so the marshaller copies it in and back out instead of pinning
        /// it.
        /// </summary>
        public struct QLFrameData
        {
            public QLImageData ImageData;
            public QLEyeData LeftEye;
            public QLEyeData RightEye;
            public QLWeightedGazePoint WeightedGazePoint;
            public float Focus;
            public float Distance;
            public int Bandwidth;
            public int DeviceId;
            /// <summary>
            /// Fifteen slots here against 16 in the eye and gaze structs and 13 in the image
            /// struct; each SizeConst must equal the native count, or every field after it is read
            /// at the wrong offset.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public IntPtr[] Reserved;
        }

        public struct QLImageData
        {
            /// <summary>
            /// A raw native address: marshalling copies only the pointer, not the pixels, so
            /// reading them takes Marshal.Copy or unsafe code.
            /// </summary>
            public IntPtr PixelData;
            public int Width;
            public int Height;
            public double Timestamp;
            public int Gain;
            public int FrameNumber;
            public QLRectInt ROI;
            public float ScaleFactor;
            public int PixelFrameNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public IntPtr[] Reserved;
        }

        /// <summary>
        /// Four ints, 16 bytes and blittable; it appears here only as the ROI field of QLImageData.
        /// </summary>
        public struct QLRectInt
        {
            public int x;
            public int y;
            public int width;
            public int height;
        }

        /// <summary>
        /// Fifteen members numbered 0 (INT) to 14 (VOID_POINTER) in declaration order; no import in
        /// this class takes this type.
        /// </summary>
        public enum QLSettingType
        {
            QL_SETTING_TYPE_INT,
            QL_SETTING_TYPE_INT8,
            QL_SETTING_TYPE_INT16,
            QL_SETTING_TYPE_INT32,
            QL_SETTING_TYPE_INT64,
            QL_SETTING_TYPE_UINT,
            QL_SETTING_TYPE_UINT8,
            QL_SETTING_TYPE_UINT16,
            QL_SETTING_TYPE_UINT32,
            QL_SETTING_TYPE_UINT64,
            QL_SETTING_TYPE_FLOAT,
            QL_SETTING_TYPE_DOUBLE,
            QL_SETTING_TYPE_BOOL,
            QL_SETTING_TYPE_STRING,
            QL_SETTING_TYPE_VOID_POINTER
        }

        /// <summary>
        /// Valid takes one byte at offset 0, then x is at 4, y at 8, LeftWeight at 12 and
        /// RightWeight at 16. The Reserved slots start at 20 in a 32-bit process and at 24 in a
        /// 64-bit one, because pointer alignment grows.
        /// </summary>
        public struct QLWeightedGazePoint
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool Valid;
            public float x;
            public float y;
            public float LeftWeight;
            public float RightWeight;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public IntPtr[] Reserved;
        }

        /// <summary>
        /// Two floats, 8 bytes; used for pupil, glint and gaze positions in QLEyeData.
        /// </summary>
        public struct QLXYPairFloat
        {
            public float x;
            public float y;
        }

        /// <summary>
        /// Three floats, 12 bytes, blittable; filled per target and per eye by
        /// QLCalibration_GetScoring.
        /// </summary>
        public struct QLCalibrationScore
        {
            public float x;
            public float y;
            public float score;
        }

        /// <summary>
        /// Twelve bytes per element, so an array of them passes to QLCalibration_GetTargets without
        /// per-field conversion; targetId is an int and x and y are floats.
        /// </summary>
        public struct QLCalibrationTarget
        {
            public int targetId;
            public float x;
            public float y;
        }

        /// <summary>
        /// Every import below uses StdCall and returns QLError, and none sets SetLastError, so the
        /// returned code is the only failure signal.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLAPI_ImportSettings(int settings);

        /// <summary>
        /// ref lets the library both read numDevices and overwrite it, and [In][Out] copies the
        /// written buffer back into the managed array after the call.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_Enumerate(ref int numDevices, [In][Out] int[] deviceBuffer);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_Start(int deviceID);

        /// <summary>
        /// Takes no device ID, so unlike QLDevice_Start it is not limited to one device.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_Stop_All();

        /// <summary>
        /// frame is passed by ref so the library fills the caller's struct; with the non-blittable
        /// layout the whole struct is copied both ways on every call.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_GetFrame(int deviceID, int waitTime, ref QLFrameData frame);


        /// <summary>
        /// The password crosses as a null-terminated ANSI string.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_SetPassword(int deviceID, string password);

        // Calibration settings
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_ApplyLastCalibration(int deviceID);

        /// <summary>
        /// calibrationID is the value written by QLCalibration_Create or QLCalibration_Load.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_ApplyCalibration(int deviceID, int calibrationID);

        /// <summary>
        /// settings is a settings ID written by QLSettings_Create or QLSettings_Load, not a value.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_ImportSettings(int deviceID, int settings);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_ImportLastSettings(int deviceID);

        /// <summary>
        /// Takes the same kind of settings ID as QLDevice_ImportSettings.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_ExportSettings(int deviceID, int settings);

        /// <summary>
        /// No out parameter, so support is reported only through the QLError result.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLDevice_IsSettingSupported(int deviceID, string settingName);


        // QuickLink Settings
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_Create(int source, ref int settingID);

        /// <summary>
        /// ANSI conversion replaces characters outside the system code page, so a path containing
        /// them may not reach the library intact.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_Load(string path, ref int settingID);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_Save(string path, int settingID);

        /// <summary>
        /// settingName is one of the QL_SETTING_ keys above or any other name the library accepts.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_AddSetting(int settingID, string settingName);

        /// <summary>
        /// A ref bool without MarshalAs crosses as a four-byte Win32 BOOL, unlike the one-byte
        /// struct flags.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueBool(int settingID, string settingName, ref bool value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueDouble(int settingID, string settingName, ref double value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueFloat(int settingID, string settingName, ref float value);

        /// <summary>
        /// Each typed getter pairs the width in its name with a C# type: Int8 with sbyte, UInt8
        /// with byte, and so on up to the 64-bit pair.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueInt8(int settingID, string settingName, ref sbyte value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueInt16(int settingID, string settingName, ref short value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueInt32(int settingID, string settingName, ref int value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueInt64(int settingID, string settingName, ref long value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueUInt8(int settingID, string settingName, ref byte value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueUInt16(int settingID, string settingName, ref ushort value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueUInt32(int settingID, string settingName, ref uint value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueUInt64(int settingID, string settingName, ref ulong value);

        /// <summary>
        /// The StringBuilder is marshalled as a writable character buffer whose contents are copied
        /// back after the call, so its capacity should be at least size.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueString(int settingID, string settingName, int size, StringBuilder value);

        /// <summary>
        /// size comes back through the ref parameter, so the caller can size the StringBuilder
        /// before calling QLSettings_GetValueString.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_GetValueStringSize(int settingID, string settingName, ref int size);

        /// <summary>
        /// value crosses as a four-byte BOOL because no MarshalAs attribute is applied.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueBool(int settingID, string settingName, bool value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueDouble(int settingID, string settingName, double value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueFloat(int settingID, string settingName, float value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueInt8(int settingID, string settingName, sbyte value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueInt16(int settingID, string settingName, short value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueInt32(int settingID, string settingName, int value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueInt64(int settingID, string settingName, long value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueUInt8(int settingID, string settingName, byte value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueUInt16(int settingID, string settingName, ushort value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueUInt32(int settingID, string settingName, uint value);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueUInt64(int settingID, string settingName, ulong value);

        /// <summary>
        /// The value crosses as ANSI, so characters outside the code page are replaced on the way
        /// in.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLSettings_SetValueString(int settingID, string settingName, string value);

        /// <summary>
        /// type is sent as its ordinal (0 for TYPE_5 through 3 for USERDRIVEN_9).
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_Initialize(int deviceID, int calibrationID, QLCalibrationType type);

        /// <summary>
        /// The new calibration ID is written back through calibrationID.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_Create(int source, ref int calibrationID);

        /// <summary>
        /// numTargets is read and rewritten by the library, and [In][Out] copies the filled
        /// QLCalibrationTarget elements back into the array.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_GetTargets(int calibrationID, ref int numTargets, [In][Out] QLCalibrationTarget[] targets);

        /// <summary>
        /// block is a bool without MarshalAs, so it crosses as a four-byte BOOL.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_Calibrate(int calibrationID, int targetID, int duration, bool block);

        /// <summary>
        /// The native side sees only a pointer to the array, so numTargets must not exceed the
        /// array length; the chosen target ID is written into focusedTarget.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_DetectFocusedTarget(int calibrationID, int[] uncalibratedTargetIDs, int numTargets, int duration, ref int focusedTarget);

        /// <summary>
        /// The status enum crosses as a 32-bit int written through the ref parameter.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_GetStatus(int calibrationID, int targetID, ref QLCalibrationStatus calibrationStatus);

        /// <summary>
        /// eye selects QL_EYE_TYPE_LEFT (0) or QL_EYE_TYPE_RIGHT (1), so one call scores one eye of
        /// one target.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_GetScoring(int calibrationID, int targetID, QLEyeType eye, ref QLCalibrationScore score);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_Finalize(int calibrationID);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_Cancel(int calibrationID);

        /// <summary>
        /// The offsets are applied per eye, so a bias for both eyes needs two calls.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_AddBias(int calibrationID, QLEyeType eye, float xOffset, float yOffset);

        /// <summary>
        /// The loaded calibration's ID is written back through calibrationID.
        /// </summary>
        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_Load(string path, ref int calibrationID);

        [DllImport("QuickLink2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern QLError QLCalibration_Save(string path, int calibrationID);
    }
}
