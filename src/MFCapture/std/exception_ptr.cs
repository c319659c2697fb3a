/*
 * Declares an opaque 16-byte native exception_ptr value whose Destroy entry hands its address to
 * Module1.__ExceptionPtrDestroy for cleanup.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct exception_ptr
    {
        // static method - indirect invocation
        [SpecialName]
        public static unsafe void Destroy(exception_ptr* exceptionPtr)
        {
            Module1.__ExceptionPtrDestroy(exceptionPtr);
        }

        // field
        private Int64 value;
    }
}
