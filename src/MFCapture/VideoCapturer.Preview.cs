/*
 * Lists the cameras through Module1 and releases the native preview held in m_preview. StopPreview
 * only stops the preview and keeps the pointer, while DeletePreview destroys it and frees it. Both
 * methods do nothing when no preview exists, so calling them again is harmless.
 */
using System;
using System.Collections.Generic;

namespace MFCapture
{
    public partial class VideoCapturer
    {
        // public method
        // Item1 is the camera's display name, Item2 the camera ID that InitializeRecording takes.
        public IList<Tuple<string, string>> GetCameraList()
        {
            return Module1.EnumerateCameras();
        }

        // method
        private void StopPreview()
        {
            unsafe
            {
                if (this.m_preview != null)
                {
                    Module1.preview_StopPreview(this.m_preview);
                }
            }
        }

        // method
        private void DeletePreview()
        {
            unsafe
            {
                if (this.m_preview != null)
                {
                    CPreview* preview = this.m_preview;
                    // The field is cleared before the native calls, so this instance never holds a
                    // pointer to a block that has already been destroyed and freed.
                    this.m_preview = null;
                    Module1.preview_Destroy(preview);
                    Module1.delete(preview, 152UL);
                }
            }
        }
    }
}
