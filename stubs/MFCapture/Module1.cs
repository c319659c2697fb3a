/*
 * STAND-IN for the native half of MFCapture (the C++ Media Foundation and Direct3D code that was
 * compiled into the same mixed-mode assembly and is not in the repository). It is not a camera
 * driver: it pretends to have the cameras in CameraNames, refuses any other camera ID, creates the
 * recording file it is given and keeps it open until the recorder is shut down, and reports
 * preparation as completed through VideoCapturer.OnPrepareRecordingCompleted(). No video is
 * captured. Only the members that VideoCapturer calls are here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

internal static unsafe class Module1
{
    // The cameras this stand-in pretends to have: friendly name and symbolic link (the camera ID).
    internal static readonly Tuple<string, string>[] CameraNames = new Tuple<string, string>[]
    {
        Tuple.Create("Stand-in Camera", @"\\?\stand-in#camera#0"),
    };

    private class Preview
    {
        public string CameraID;
        public FileStream Recorder;
        public bool Prepared;
        public bool Recording;
    }

    private static readonly Dictionary<IntPtr, Preview> s_previews = new Dictionary<IntPtr, Preview>();

    private const int E_INVALIDARG = unchecked((int)0x80070057);
    private const int MF_E_INVALIDREQUEST = unchecked((int)0xC00D36B2);

    internal static int CoInitializeEx(void* reserved, uint coInit) { return 0; }
    internal static void CoUninitialize() { }
    internal static int MFStartup(uint version, uint flags) { return 0; }
    internal static int MFShutdown() { return 0; }

    internal static void* @new(ulong size) { return (void*)Marshal.AllocHGlobal((IntPtr)(long)size); }
    internal static void delete(void* block, ulong size) { Marshal.FreeHGlobal((IntPtr)block); }
    internal static void __ExceptionPtrDestroy(void* exceptionPtr) { }

    internal static IList<Tuple<string, string>> EnumerateCameras()
    {
        return new List<Tuple<string, string>>(CameraNames);
    }

    internal static CPreview* preview_Create(CPreview* block)
    {
        lock (s_previews) s_previews[(IntPtr)block] = new Preview();
        return block;
    }

    internal static void preview_Initialize(CPreview* preview, char* cameraID)
    {
        string id = new string(cameraID);
        if (Array.Find(CameraNames, camera => camera.Item2 == id) == null)
        {
            throw new COMException("×preview_Initialize: no such camera " + id, E_INVALIDARG);
        }
        Get(preview).CameraID = id;
    }

    internal static void preview_CreateRecorder(CPreview* preview, char* filePath)
    {
        Preview p = Get(preview);
        if (p.Recorder != null)
        {
            throw new COMException("×preview_CreateRecorder", MF_E_INVALIDREQUEST);
        }
        p.Recorder = new FileStream(new string(filePath), FileMode.Create, FileAccess.Write);
    }

    internal static void preview_PrepareRecording(CPreview* preview)
    {
        Preview p = Get(preview);
        if (p.Recorder == null)
        {
            throw new COMException("×preview_PrepareRecording", MF_E_INVALIDREQUEST);
        }
        p.Prepared = true;
        MFCapture.VideoCapturer.Instance.OnPrepareRecordingCompleted();
    }

    internal static void preview_StartRecording(CPreview* preview)
    {
        Preview p = Get(preview);
        if (!p.Prepared)
        {
            throw new COMException("×preview_StartRecording", MF_E_INVALIDREQUEST);
        }
        p.Recording = true;
    }

    internal static void preview_StopPreview(CPreview* preview) { }

    internal static int preview_ShutdownRecorder(CPreview* preview)
    {
        if (preview == null)
        {
            return MF_E_INVALIDREQUEST;
        }
        Preview p = Get(preview);
        if (p.Recorder != null)
        {
            p.Recorder.Dispose();
            p.Recorder = null;
        }
        p.Prepared = p.Recording = false;
        return 0;
    }

    internal static void preview_Destroy(CPreview* preview)
    {
        preview_ShutdownRecorder(preview);
        lock (s_previews) s_previews.Remove((IntPtr)preview);
    }

    private static Preview Get(CPreview* preview)
    {
        lock (s_previews)
        {
            Preview p;
            if (preview == null || !s_previews.TryGetValue((IntPtr)preview, out p))
            {
                throw new COMException("×no preview", E_INVALIDARG);
            }
            return p;
        }
    }
}
