/*
 * Imports of the Tobii Stream Engine (tobii_stream_engine.dll, __cdecl) that TobiiClient calls:
 * the API and device objects, device URL enumeration, the gaze point stream and the callback pump.
 * Handles are opaque pointers; the delegates handed to native code must stay referenced while
 * native code may call them.
 */
using System;
using System.Runtime.InteropServices;

namespace Tobii.StreamEngine
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, and a native return value is read as the
    /// member with that number; for example TOBII_ERROR_TIMED_OUT is 6.
    /// </summary>
    public enum tobii_error_t
    {
        TOBII_ERROR_NO_ERROR,
        TOBII_ERROR_INTERNAL,
        TOBII_ERROR_INSUFFICIENT_LICENSE,
        TOBII_ERROR_NOT_SUPPORTED,
        TOBII_ERROR_NOT_AVAILABLE,
        TOBII_ERROR_CONNECTION_FAILED,
        TOBII_ERROR_TIMED_OUT
    }

    /// <summary>
    /// INVALID is 0 and VALID is 1.
    /// </summary>
    public enum tobii_validity_t
    {
        TOBII_VALIDITY_INVALID,
        TOBII_VALIDITY_VALID
    }

    /// <summary>
    /// Only the interactive field of use is declared, with the explicit value 1 that
    /// tobii_device_create receives.
    /// </summary>
    public enum tobii_field_of_use_t
    {
        TOBII_FIELD_OF_USE_INTERACTIVE = 1
    }

    /// <summary>
    /// A gaze point: position_xy is in the display area (0-1, origin upper-left).
    /// </summary>
    public struct tobii_gaze_point_t
    {
        /// <summary>
        /// The struct uses the default sequential layout, so the field order and types fix how the
        /// callback's ref parameter is read and must stay as declared.
        /// </summary>
        public long timestamp_us;
        public tobii_validity_t validity;
        /// <summary>
        /// Example: (0.5, 0.5) is the centre of the display area.
        /// </summary>
        public TobiiVector2 position_xy;
    }

    /// <summary>
    /// Cdecl matches the library's calling convention; the native url is converted to a managed
    /// string on each call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_device_url_receiver_t([MarshalAs(UnmanagedType.LPStr)] string url, IntPtr user_data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_gaze_point_callback_t(ref tobii_gaze_point_t gaze_point, IntPtr user_data);

    internal static class Interop
    {
        /// <summary>
        /// The DLL is loaded on the first call to any import, so a missing library throws
        /// DllNotFoundException at that call, not at startup.
        /// </summary>
        const string StreamEngineDll = "tobii_stream_engine.dll";

        /// <summary>
        /// Every import returns tobii_error_t instead of throwing, so callers must check for
        /// TOBII_ERROR_NO_ERROR themselves.
        /// </summary>
        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_api_create(out IntPtr api, IntPtr custom_alloc, IntPtr custom_log);

        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_api_destroy(IntPtr api);

        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_enumerate_local_device_urls(IntPtr api, tobii_device_url_receiver_t receiver, IntPtr user_data);

        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_device_create(IntPtr api, [MarshalAs(UnmanagedType.LPStr)] string url, tobii_field_of_use_t field_of_use, out IntPtr device);

        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_device_destroy(IntPtr device);

        /// <summary>
        /// devices is marshalled as an array of handles, and device_count tells the native side how
        /// many of them to read.
        /// </summary>
        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_wait_for_callbacks(int device_count, IntPtr[] devices);

        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_device_process_callbacks(IntPtr device);

        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_gaze_point_subscribe(IntPtr device, tobii_gaze_point_callback_t callback, IntPtr user_data);

        [DllImport(StreamEngineDll, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_gaze_point_unsubscribe(IntPtr device);
    }
}
