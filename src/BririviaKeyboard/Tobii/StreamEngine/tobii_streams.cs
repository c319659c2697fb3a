/*
 * Mirrors Stream Engine data types for managed code: small float vectors, per-point calibration
 * results with a status for each eye, a capability enum, and a Cdecl callback delegate through
 * which native code hands back a data pointer, a size and a user-data pointer. The structs carry
 * no layout attribute and so use sequential layout, which keeps field order equal to the native
 * order. Enum members take consecutive values from 0, so their order is part of the binary
 * contract. Any delegate instance given to native code must stay referenced in managed code for as
 * long as native code may call it, or the garbage collector can reclaim it.
 */
using System;
using System.Runtime.InteropServices;

namespace Tobii.StreamEngine
{
    /// <summary>
    /// A 3D vector describing a point in 3D space.
    /// Used as a return type within the library.
    /// </summary>
    public struct TobiiVector3
    {
        /// <summary>
        /// Three consecutive floats, 12 bytes and blittable, so it crosses the native boundary
        /// without per-field conversion.
        /// </summary>
        public float x; // x-coordinates in MCS units
        public float y; // y-coordinates in MCS units
        public float z; // z-coordinates in MCS units
    }

    /// <summary>
    /// A 2D vector describing a point in 2D space.
    /// Used as a return type within the library.
    /// </summary>
    public struct TobiiVector2
    {
        /// <summary>
        /// Two floats, 8 bytes; used below for both display positions and per-eye mappings.
        /// </summary>
        public float x; // x-coordinates in MCS units
        public float y; // y-coordinates in MCS units
    }

    /// <summary>
    /// Calibration status of a single calibration point.
    /// </summary>
    public enum tobii_calibration_point_status_t
    {
        /// <summary>
        /// Values are 0, 1 and 2 in declaration order and cross as 32-bit ints, so reordering would
        /// change which status a received number means.
        /// </summary>
        TOBII_CALIBRATION_POINT_STATUS_FAILED_OR_INVALID,
        TOBII_CALIBRATION_POINT_STATUS_VALID_BUT_NOT_USED_IN_CALIBRATION,
        TOBII_CALIBRATION_POINT_STATUS_VALID_AND_USED_IN_CALIBRATION
    }

    /// <summary>
    /// Capability describes and indicates if supported by the Tobii SDK Engine
    /// </summary>
    public enum tobii_capability_t
    {
        /// <summary>
        /// Nineteen members numbered 0 (DISPLAY_AREA_WRITABLE) through 18 (INCREASE_EYE_RELIEF);
        /// new members go at the end so that earlier numbers keep their meaning.
        /// </summary>
        TOBII_CAPABILITY_DISPLAY_AREA_WRITABLE, // LITE. Enables setting the display area.
        TOBII_CAPABILITY_CALIBRATION_2D, // LITE. Allows a device to run a 2D calibration.
        TOBII_CAPABILITY_CALIBRATION_3D, // PREMIUM. Allows a device to run a 3D calibration.
        TOBII_CAPABILITY_PERSISTENT_STORAGE, // LITE. Device support saving and loading calibrations.
        TOBII_CAPABILITY_CALIBRATION_PER_EYE, // PREMIUM. Allows a device to run a per-eye calibration.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_3D_GAZE_COMBINED, // HMD. Indicates if the Wearable exposes the 3D gaze combined point.
        TOBII_CAPABILITY_FACE_TYPE, // HMD. Indicates what type of face it is.
        TOBII_CAPABILITY_COMPOUND_STREAM_USER_POSITION_GUIDE_XY, // HMD. Indicates if the Wearable exposes XY positioning guide data.
        TOBII_CAPABILITY_COMPOUND_STREAM_USER_POSITION_GUIDE_Z, // HMD. Indicates if the Wearable exposes Z positioning guide data.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_LIMITED_IMAGE, // HMD. Indicates if the Wearable exposes low frame rate eyes image data.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_PUPIL_DIAMETER, // HMD. Indicates if the Wearable exposes pupil diameter data.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_PUPIL_POSITION, // HMD. Indicates if the Wearable exposes pupil center data.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_EYE_OPENNESS, // HMD. Indicates if the Wearable exposes eyes openness data.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_3D_GAZE_PER_EYE, // HMD. Indicates if the Wearable exposes the left/right 3D gaze points.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_USER_POSITION_GUIDE_XY, // HMD. Indicates if the Wearable exposes user presence XY guide data.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_TRACKING_IMPROVEMENTS, // HMD. Indicates if the Wearable exposed what factors affect tracking.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_CONVERGENCE_DISTANCE, // HMD. Indicates if the Wearable exposed a convergence distance guide.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_IMPROVE_USER_POSITION_HMD, // HMD. Indicates if the tracking guide contains improve user position instructions for HMD.
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_INCREASE_EYE_RELIEF // HMD. Indicates if the tracking guide contains increase eye relief instructions for HMD.
    }

    /// <summary>
    /// Calibration point's data for each given validation point.
    /// </summary>
    public struct tobii_calibration_point_data_t
    {
        /// <summary>
        /// Offsets follow field order: 0, 8, 12, 20 and 24, for 32 bytes in all, since each
        /// TobiiVector2 is 8 bytes and each status is 4.
        /// </summary>
        public TobiiVector2 point_xy; // The calibration point's position in the display area (0-1, origin upper-left of the display area)
        /// <summary>
        /// Each eye has its own status, so one eye's mapping can be usable while the other's is
        /// not.
        /// </summary>
        public tobii_calibration_point_status_t left_status; // Calibration status for the left eye.
        public TobiiVector2 left_mapping_xy; // The left gaze point coordinates. Only valid if left_status is TOBII_CALIBRATION_POINT_STATUS_VALID_AND_USED_IN_CALIBRATION.
        public tobii_calibration_point_status_t right_status; // Calibration status for the right eye.
        public TobiiVector2 right_mapping_xy; // The right gaze point coordinates. Only valid if right_status is TOBII_CALIBRATION_POINT_STATUS_VALID_AND_USED_IN_CALIBRATION.
    }

    /// <summary>
    /// A callback used for receiving a stream.
    /// Receives a stream from a client object.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_data_receiver_t(IntPtr data, IntPtr size, IntPtr user_data);
}
