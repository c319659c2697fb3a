/*
 * Declares opaque value types for native C++ classes, Direct3D 9 and Media Foundation interfaces
 * and Windows structures, so managed code can hold typed pointers to them. Each StructLayout Size
 * fixes the byte size that sizeof, allocation and pointer arithmetic use. The lone private field
 * only gives each struct a body, and no code here reads it. UnsafeValueType tells the runtime that
 * a type may hold a native buffer that could overflow, so it adds overrun checks. None of these
 * types has behaviour; all work on them happens in native functions reached through Module1.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Size 31 is larger than the Int64 field and not a multiple of eight. The declared size, not the
/// field, sets what sizeof reports, so copies move all 31 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 31)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeHandle31
{
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 33)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeHandle33
{
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeHandle36
{
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeHandle40
{
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 46)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeHandle46
{
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 47)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeHandle47
{
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeInfo20
{
    // field
    private Int32 value;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeInfo28
{
    // field
    private Int32 value;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeInfo12
{
    // field
    private Int32 value;
}

/// <summary>
/// CPreview's 152 bytes must match the count that VideoCapturer.CreatePreview passes to
/// Module1.@new and Module1.delete. Changing one without the others would give preview_Create a
/// block of the wrong size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 152)]
[NativeCppClass]
internal struct CPreview
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[UnsafeValueType]
[NativeCppClass]
internal struct ConversionFunction
{
    // field
    private Int64 value;
}

/// <summary>
/// VideoCapturer keeps only a pointer to this type in m_drawDevice, so the 160-byte size matters
/// only to code that allocates or steps through these.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 160)]
[NativeCppClass]
[UnsafeValueType]
internal struct DrawDevice
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct EHExceptionRecord
{
    // field
    private Int64 value;

    /// <summary>
    /// EHParameters is public and marked CLSCompliant(false), but it can be reached only inside the
    /// assembly because its enclosing EHExceptionRecord is internal.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [CLSCompliant(false)]
    [NativeCppClass]
    public unsafe struct EHParameters
    {
        // field
        private Int64 value;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[UnsafeValueType]
[NativeCppClass]
internal struct EncodingParameters
{
    // field
    private Int32 value;
}

/// <summary>
/// HDC__'s Int32 field fills its four declared bytes exactly, as the Int64 field does in each
/// 8-byte interface type below.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HDC__
{
    // field
    private Int32 value;
}

/// <summary>
/// The 8-byte interface types from IDirect3D9 through IMFSourceReaderCallback are each the size of
/// one pointer. Managed code handles them only through pointers such as VideoCapturer.m_d3dSurface.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IDirect3D9
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IDirect3DDevice9
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IDirect3DSurface9
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IDirect3DSwapChain9
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMF2DBuffer
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFActivate
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFAttributes
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFByteStream
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFCollection
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFMediaBuffer
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFMediaEvent
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFMediaSource
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFMediaType
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFSample
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFSinkWriter
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFSourceReader
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IMFSourceReaderCallback
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct QITAB
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct VideoBufferLock
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _D3DDISPLAYMODE
{
    // field
    private Int32 value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _D3DLOCKED_RECT
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct _D3DPRESENT_PARAMETERS_
{
    // field
    private Int64 value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
    // field
    private Int64 value;
}

/// <summary>
/// _MFRatio is declared as 8 bytes around a single Int32 field, so its second four bytes can be
/// reached only through native code or raw pointer access.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _MFRatio
{
    // field
    private Int32 value;
}
