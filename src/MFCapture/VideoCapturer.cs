/*
 * Wraps one native capture preview in a single process-wide object, which Instance or TraceEvent
 * creates on first use. Initialize starts COM and Media Foundation once, and Uninitialize tears
 * the preview down before shutting them down. Recording must run InitializeRecording,
 * PrepareRecording, StartRecording and StopRecording in that order, all on the shared m_preview
 * pointer. If any of the first three fails, the preview is deleted, so the sequence must start
 * again from InitializeRecording. Strings reach native code as UTF-16 buffers that finally blocks
 * free.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace MFCapture
{
    public partial class VideoCapturer : IDisposable
    {
        // static
        public static VideoCapturer Instance
        {
            // The first read builds the single instance through the private constructor and stores
            // it in s_instance. Every later read, and TraceEvent, uses that same object.
            get
            {
                if (s_instance == null)
                {
                    s_instance = new VideoCapturer();
                }
                return s_instance;
            }
        }

        // static function
        public static void TraceEvent(TraceEventType type, int id, string message)
        {
            if (s_instance == null)
            {
                s_instance = new VideoCapturer();
            }
            s_traceSource.TraceEvent(type, id, message);
        }

        // constructor
        private VideoCapturer()
        {
            unsafe
            {
                this.m_preview = null;
                this.m_d3dSurface = null;
            }
        }

        // destructor
        private void FinalRelease()
        {
            // Dispose(true) reaches this, so disposing stops and deletes the preview and, if the
            // platform was started, shuts it down.
            this.Uninitialize();
        }

        // static field
        private static VideoCapturer s_instance;
        private static TraceSource s_traceSource;

        // event
        private EventHandler PrepareRecordingCompletedEvent;
        public event EventHandler PrepareRecordingCompleted
        {
            // Synchronized on an instance accessor locks this object, so concurrent add and remove
            // calls cannot lose a handler while Combine or Remove builds the replacement delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.PrepareRecordingCompletedEvent = System.Delegate.Combine(this.PrepareRecordingCompletedEvent, value) as EventHandler;
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.PrepareRecordingCompletedEvent = System.Delegate.Remove(this.PrepareRecordingCompletedEvent, value) as EventHandler;
                GC.KeepAlive(this);
            }
        }

        // event
        [SpecialName]
        protected void raise_PrepareRecordingCompleted(Object sender, EventArgs e)
        {
            // The field is read into a local once, so a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            EventHandler prepareRecordingCompletedEvent = this.PrepareRecordingCompletedEvent;
            if (prepareRecordingCompletedEvent != null)
            {
                prepareRecordingCompletedEvent(sender, e);
            }
        }

        // method - direct invocation
        public void OnPrepareRecordingCompleted()
        {
            EventHandler prepareRecordingCompletedEvent = this.PrepareRecordingCompletedEvent;
            if (prepareRecordingCompletedEvent != null)
            {
                prepareRecordingCompletedEvent(this, EventArgs.Empty);
            }
        }

        // public method
        public void Initialize(TraceSource traceSource)
        {
            unsafe
            {
                s_traceSource = traceSource;
                // The trace source is replaced on every call, but COM and Media Foundation start
                // only once, until Uninitialize clears m_initialized.
                if (!(this.m_initialized))
                {
                    // CoInitializeEx
                    int hr = Module1.CoInitializeEx(null, 6U);
                    if (hr < 0)
                    {
                        throw new COMException("×CoInitializeEx", hr);
                    }

                    // MFStartup
                    int hrStartup = Module1.MFStartup(131184U, 0U);
                    if (hrStartup < 0)
                    {
                        // Undoing CoInitializeEx before throwing keeps the COM calls balanced. The
                        // throw also skips the flag assignment, so a later Initialize tries both
                        // steps again.
                        Module1.CoUninitialize();

                        throw new COMException("×MFStartup", hrStartup);
                    }
                }
                this.m_initialized = true;
            }
        }

        // public method
        public void Uninitialize()
        {
            unsafe
            {
                // The preview is stopped and deleted before MFShutdown, so it is released while
                // the platform is still running. This runs even when Initialize was never called.
                this.StopPreview();
                this.DeletePreview();

                // Shutdown runs only after a successful Initialize, so a second Uninitialize, or
                // a Dispose after Uninitialize, skips it.
                if (this.m_initialized)
                {
                    Module1.MFShutdown();
                    Module1.CoUninitialize();
                }
                this.m_initialized = false;
            }
        }

        // method
        public void InitializeRecording(string cameraID, string filePath)
        {
            unsafe
            {
                IntPtr nativeFilePath = IntPtr.Zero;
                bool success = false;

                try
                {
                    // An existing preview is reused when m_preview is already set, so a second
                    // call records with the camera chosen the first time.
                    this.CreatePreview(cameraID);

                    nativeFilePath = Marshal.StringToHGlobalUni(filePath);
                    Module1.preview_CreateRecorder(this.m_preview, (char*)nativeFilePath);

                    success = true;
                }
                finally
                {
                    if (!success)
                    {
                        // A failed recorder setup deletes the preview, including one this call
                        // just created, so the next attempt starts from a fresh CreatePreview.
                        this.DeletePreview();
                    }
                    if (nativeFilePath != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(nativeFilePath);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        // method
        public void PrepareRecording()
        {
            unsafe
            {
                bool success = false;

                try
                {
                    Module1.preview_PrepareRecording(this.m_preview);

                    success = true;
                }
                finally
                {
                    if (!success)
                    {
                        // On failure the recorder is shut down and the preview deleted, so after
                        // an exception the caller must start again with InitializeRecording.
                        Module1.preview_ShutdownRecorder(this.m_preview);
                        this.DeletePreview();
                    }
                }
            }
        }

        // method
        public void StartRecording()
        {
            unsafe
            {
                bool success = false;

                try
                {
                    Module1.preview_StartRecording(this.m_preview);

                    success = true;
                }
                finally
                {
                    if (!success)
                    {
                        Module1.preview_ShutdownRecorder(this.m_preview);
                        this.DeletePreview();
                    }
                }
            }
        }

        // method
        public int StopRecording()
        {
            unsafe
            {
                // The recorder shutdown's HRESULT is handed back to the caller instead of being
                // checked here, and the preview is deleted before returning.
                int hr = Module1.preview_ShutdownRecorder(this.m_preview);

                this.DeletePreview();

                return hr;
            }
        }

        // method
        private void CreatePreview(string cameraID)
        {
            unsafe
            {
                IntPtr nativeCameraID = IntPtr.Zero;
                bool success = false;

                try
                {
                    if (this.m_preview == null)
                    {
                        nativeCameraID = Marshal.StringToHGlobalUni(cameraID);

                        // 152 bytes is CPreview's declared Size. preview_Create runs on that
                        // block; if the allocation returns null, created stays null and so does
                        // m_preview.
                        CPreview* allocated = (CPreview*)Module1.@new(152UL);
                        CPreview* created = null;
                        bool constructed = false;
                        try
                        {
                            if (allocated != null)
                            {
                                created = Module1.preview_Create(allocated);
                            }
                            constructed = true;
                        }
                        finally
                        {
                            // constructed stays false only when preview_Create throws. The raw
                            // block is then freed with the same 152-byte size it was allocated
                            // with.
                            if (!constructed)
                            {
                                Module1.delete(allocated, 152UL);
                            }
                        }
                        // m_preview is set before preview_Initialize, so if initialization throws,
                        // DeletePreview in the outer finally can release the constructed preview.
                        this.m_preview = created;

                        Module1.preview_Initialize(this.m_preview, (char*)nativeCameraID);
                    }

                    success = true;
                }
                finally
                {
                    if (!success)
                    {
                        this.DeletePreview();
                    }
                    if (nativeCameraID != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(nativeCameraID);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        // destructor
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // dispose managed objects
                this.FinalRelease();
            }
        }

        // public method
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        // field
        private bool m_initialized;
        /// <summary>
        /// m_preview holds the native preview that CreatePreview builds and that every recording
        /// step passes to Module1. It is null before the first preview exists.
        /// </summary>
        private unsafe CPreview* m_preview;

        // field
        private unsafe DrawDevice* m_drawDevice;
        private unsafe IDirect3DSurface9* m_d3dSurface;
    };

}
