/*
 * Makes thumbnails from movie files by loading each one into a MediaElement owned by the UI thread
 * and rendering its first frame. A single worker thread takes requests from a locked queue one at
 * a time. For each request it sends two steps to the control's Dispatcher: one sets the source and
 * starts playback, the other captures and scales the picture. The worker waits for each step in
 * 500 ms slices so that a stop request is noticed. Between the steps it waits on m_mediaOpenEvent,
 * which the MediaOpened or MediaFailed handler sets on the UI thread together with m_mediaOpened.
 * Each finished request raises ImageLoaded on the worker thread, with a null image when the movie
 * could not be opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Bririvia.Common
{
    /// <summary>
    /// ムービーを読み込んでサムネイルを作るクラス
    /// MediaElementをUIスレッドを利用して使わなければならないため、安定性を取って一枚ずつ非同期で作成する
    /// </summary>
    public class MovieImageLoader : IDisposable
    {
        /// <summary>
        /// Pending path and target size pairs in arrival order; only touched under
        /// m_loadingThreadLock.
        /// </summary>
        private Queue<Tuple<string, System.Windows.Size>> m_loadQueue;
        private Thread m_loadingThread;
        /// <summary>
        /// Zero while running, 1 after StopLoading; nothing here clears it, so a stop is final for
        /// this instance.
        /// </summary>
        private byte m_stopLoading;
        private object m_loadingThreadLock;
        /// <summary>
        /// Shared with the UI and used for one movie at a time; the worker reaches it only through
        /// its Dispatcher, and its event handlers run on the UI thread.
        /// </summary>
        private MediaElement m_moviePreviewControl;
        /// <summary>
        /// Manual-reset, so the worker still sees a signal that was set before it began waiting; it
        /// is reset on the UI thread at the start of each request.
        /// </summary>
        private ManualResetEvent m_mediaOpenEvent;
        /// <summary>
        /// Result of the last open attempt, written by the UI-thread handlers and read in the
        /// capture step, which also runs on the UI thread.
        /// </summary>
        private bool m_mediaOpened;

        /// <summary>
        /// 画像が読み込まれるたびに呼び出されるイベント
        /// </summary>
        public event EventHandler<ImageLoadedEventArgs> ImageLoaded;

        public MovieImageLoader(MediaElement moviePreviewControl)
        {
            m_loadQueue = new Queue<Tuple<string, Size>>();
            m_loadingThreadLock = new object();

            m_moviePreviewControl = moviePreviewControl;
            m_moviePreviewControl.MediaOpened += new RoutedEventHandler(MoviePreviewControl_MediaOpened);
            m_moviePreviewControl.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(MoviePreviewControl_MediaFailed);

            m_mediaOpenEvent = new ManualResetEvent(false);
        }

        ~MovieImageLoader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // A new delegate with the same target and method removes the one added in the
            // constructor, because delegate removal compares by value.
            m_moviePreviewControl.MediaOpened -= new RoutedEventHandler(MoviePreviewControl_MediaOpened);
            m_moviePreviewControl.MediaFailed -= new EventHandler<ExceptionRoutedEventArgs>(MoviePreviewControl_MediaFailed);

            StopLoading();
        }

        /// <summary>
        /// 画像を読み込むキューを追加
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="imageSize">画像の幅、高さ情報。目標サイズでキーアスペクトが基本になる</param>
        public void LoadImageAsync(string path, Size imageSize)
        {
            lock (m_loadingThreadLock)
            {
                m_loadQueue.Enqueue(new Tuple<string, Size>(path, imageSize));
                // Runs under the lock so it cannot interleave with the worker clearing
                // m_loadingThread on exit.
                StartLoading();
            }
        }

        public void StartLoading()
        {
            // スレッド(直列で画像読み込みを実行)を作る
            if (m_loadingThread == null)
            {
                m_loadingThread = new Thread(LoadImageThreadProc);
                m_loadingThread.Start();
            }
        }

        public void StopLoading()
        {
            Thread.VolatileWrite(ref m_stopLoading, 1);
        }

        public void ClearLoadingQueue()
        {
            lock (m_loadingThreadLock)
            {
                m_loadQueue.Clear();
            }
        }

        private void LoadImageThreadProc()
        {
            // Every wait below uses this slice, so a stop request is noticed within about half a
            // second even while the UI thread is busy or the movie is slow to open.
            TimeSpan waitTime = TimeSpan.FromMilliseconds(500);

            while (Thread.VolatileRead(ref m_stopLoading) == 0)
            {
                Tuple<string, Size> pathSize = null;
                lock (m_loadingThreadLock)
                {
                    if (m_loadQueue.Count > 0)
                    {
                        pathSize = m_loadQueue.Dequeue();
                    }
                }
                // 停止要求がある
                if ((pathSize == null) || (Thread.VolatileRead(ref m_stopLoading) == 1))
                {
                    break;
                }

                // 画像を読み込む
                BitmapSource image = null;
                bool stopRequested = false;
                
                // A stop request leaves the outer loop from inside the try through the breaks
                // below and raises no event; an exception instead skips to the end with image
                // still null and still raises the event.
                try
                {
                    // データを読み込む
                    var openOperation = m_moviePreviewControl.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal,
                        (Action)delegate
                        {
                            // Resetting on the UI thread, before Source is set, orders the reset
                            // ahead of the MediaOpened or MediaFailed handler for this movie,
                            // which also runs on that thread.
                            m_mediaOpenEvent.Reset();
                            try {
                                // new Uri(path) needs an absolute path or URI and throws
                                // otherwise; the catch then signals failure so the worker does not
                                // wait for an open that never comes.
                                m_moviePreviewControl.Source = new Uri(pathSize.Item1);
                                m_moviePreviewControl.Play();
                            }
                            catch(Exception) { 
                                m_mediaOpened = false;
                                m_mediaOpenEvent.Set();
                            }
                        }
                    );
                    // Wait returns on timeout with Pending or Executing; the loop keeps waiting
                    // until the step completes or is aborted, checking the stop flag on each
                    // round.
                    var status = openOperation.Wait(waitTime);
                    while (status != DispatcherOperationStatus.Aborted && status != DispatcherOperationStatus.Completed)
                    {
                        if (Thread.VolatileRead(ref m_stopLoading) == 1)
                        {
                            // Abort only cancels an operation that is still pending; one already
                            // running on the UI thread completes anyway.
                            openOperation.Abort();
                            stopRequested = true;
                            break;
                        }
                        status = openOperation.Wait(waitTime);
                    }
                    if (stopRequested)
                    {
                        break;
                    }
                    // Blocks until the open or failure handler signals, in half-second slices;
                    // apart from a stop request, this wait has no overall limit.
                    while (!m_mediaOpenEvent.WaitOne(waitTime))
                    {
                        if (Thread.VolatileRead(ref m_stopLoading) == 1)
                        {
                            stopRequested = true;
                            break;
                        }
                    }
                    if (stopRequested)
                    {
                        break;
                    }

                    // Assigned inside the UI-thread delegate; the worker reads image only after
                    // captureOperation has completed.
                    RenderTargetBitmap captureBitmap = null;
                    var captureOperation = m_moviePreviewControl.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal,
                        (Action)delegate
                        {
                            // When the movie failed to open, or the control has no size to
                            // render (no video, or not laid out), nothing is captured and image
                            // stays null.
                            if (m_mediaOpened && m_moviePreviewControl.ActualWidth >= 1 && m_moviePreviewControl.ActualHeight >= 1)
                            {
                                // Sized from the control's current layout at 96 DPI, one pixel per
                                // device-independent unit; the MediaOpened handler forced a layout
                                // update first, so these sizes reflect the opened movie.
                                captureBitmap = new RenderTargetBitmap(
                                    (int)m_moviePreviewControl.ActualWidth, (int)m_moviePreviewControl.ActualHeight,
                                    96d, 96d, PixelFormats.Pbgra32);

                                captureBitmap.Render(m_moviePreviewControl);

                                image = GetScaleTransformedBitmap(captureBitmap, (int)pathSize.Item2.Width, (int)pathSize.Item2.Height, true);
                                image.Freeze();
                            }
                            // Closes the media once the frame is captured, or none could be,
                            // before the next request sets a new Source.
                            m_moviePreviewControl.Close();
                        }
                    );

                    // Same wait pattern as the first step: completed or aborted ends the loop, and
                    // a stop aborts the step and leaves the worker.
                    status = captureOperation.Wait(waitTime);
                    while (status != DispatcherOperationStatus.Aborted && status != DispatcherOperationStatus.Completed)
                    {
                        if (Thread.VolatileRead(ref m_stopLoading) == 1)
                        {
                            captureOperation.Abort();
                            stopRequested = true;
                            break;
                        }
                        status = captureOperation.Wait(waitTime);
                    }
                    if (stopRequested)
                    {
                        break;
                    }
                }
                catch(Exception)
                {
                    // ムービーの読み込みロードに失敗
                    // 何もしない
                }
                
                // Checked once more so that a stop during the capture suppresses the event.
                if (Thread.VolatileRead(ref m_stopLoading) == 1)
                {
                    break;
                }
                
                // 各画像のキャッシュが出来るたびにイベントを発生する
                OnImageLoaded(new ImageLoadedEventArgs(pathSize.Item1, image, pathSize.Item2));
            }

            // Re-checks the queue under the lock because a request may have been added after the
            // worker found it empty but while m_loadingThread was still set.
            lock (m_loadingThreadLock)
            {
                m_loadingThread = null;
                if ((Thread.VolatileRead(ref m_stopLoading) == 0) && (m_loadQueue.Count > 0))
                {
                    StartLoading();
                }
            }
        }

        /// <summary>
        /// BitmapSourceのスケーリングを保持する
        /// </summary>
        /// <param name="source">スケーリングのもとになるBitmap</param>
        /// <param name="width">幅（0で自動比率）</param>
        /// <param name="height">高さ（0で自動比率）</param>
        /// <param name="keepAspectRatio">縦横比を保持する（true:指定した値でなくウインドウに内接する形に縦横比を維持する）</param>
        /// <returns>リサイズされたBitmap</returns>
        private  static BitmapSource GetScaleTransformedBitmap(BitmapSource source, int width, int height, bool keepAspectRatio)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            int newWidth = width;
            int newHeight = height;

            // 指定された縦横比にフィットするように、要求されたサイズを調整
            if ((newWidth != 0) && (newHeight != 0) && keepAspectRatio)
            {
                // Example: a 640x360 capture with target 160x160 gives factors 0.25 and about
                // 0.444, so newHeight becomes (int)(360*0.25)=90 and the thumbnail is 160x90.
                double scaleWidth = (double)newWidth / (double)source.PixelWidth;
                double scaleHeight = (double)newHeight / (double)source.PixelHeight;

                if (scaleWidth < scaleHeight)
                {
                    newHeight = (int)(source.PixelHeight * scaleWidth);
                }
                else
                {
                    newWidth = (int)(source.PixelWidth * scaleHeight);
                }
            }

            // 高さと幅からスケールの調整が必要がどうかを判別
            if (newWidth == 0)
            {
                // A zero width follows the height factor; with both zero the capture keeps its own
                // size and no scaling is done.
                double imageHeightScale = 1.0;
                if (height != 0)
                {
                    imageHeightScale = (double)height / (double)source.PixelHeight;
                }

                newWidth = (int)(source.PixelWidth * imageHeightScale);
            }

            if (newHeight == 0)
            {
                double imageWidthScale = 1.0;
                if (width != 0)
                {
                    imageWidthScale = (double)width / (double)source.PixelWidth;
                }

                newHeight = (int)(source.PixelHeight * imageWidthScale);
            }

            // スケーリングの計算
            double scaleX = (double)newWidth / (double)source.PixelWidth;
            double scaleY = (double)newHeight / (double)source.PixelHeight;

            // スケーリングが必要になったらスケーリングを行う
            var scaledBitmap = source;
            // A TransformedBitmap is built only when a factor differs from exactly 1.0.
            if ((1.0 != scaleX) || (1.0 != scaleY))
            {
                TransformedBitmap tmpBmp = new TransformedBitmap();
                tmpBmp.BeginInit();
                tmpBmp.Source = source;
                tmpBmp.Transform = new ScaleTransform(scaleX, scaleY);
                tmpBmp.EndInit();
                scaledBitmap = tmpBmp;
            }

            // 複数のフレームがある場合、最初のフレームだけを利用する
            // メモリを効率に使う意味もあり、Bmpで一旦保存する
            BmpBitmapEncoder bitmapEncoder = new BmpBitmapEncoder();

            // The scaled picture is encoded as a BMP into memory and decoded back with OnLoad, so
            // the result holds its own copy of the pixels rather than a chain back to the
            // RenderTargetBitmap.
            bitmapEncoder.Frames.Add(BitmapFrame.Create(scaledBitmap));

            using (MemoryStream memoryStream = new MemoryStream())
            {
                bitmapEncoder.Save(memoryStream);

                memoryStream.Seek(0, SeekOrigin.Begin);

                // Bmpで保存をBitmapに戻す
                scaledBitmap = BitmapFrame.Create(memoryStream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
            }

            return scaledBitmap;
        }

        private void MoviePreviewControl_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Runs on the UI thread once the movie opened. Pausing and seeking to zero leaves the
            // first frame shown, and the forced layout update gives the control its real
            // ActualWidth and ActualHeight before the worker is released to capture.
            m_mediaOpened = true;
            m_moviePreviewControl.Pause();
            m_moviePreviewControl.Position = TimeSpan.Zero;
            m_moviePreviewControl.InvalidateMeasure();
            m_moviePreviewControl.UpdateLayout();
            m_mediaOpenEvent.Set();
        }

        private void MoviePreviewControl_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // The worker is signalled on failure too, so it does not keep waiting; the false flag
            // makes the capture step skip this movie.
            m_mediaOpened = false;
            m_mediaOpenEvent.Set();
        }

        /// <summary>
        /// 画像が読み込まれるたびに呼び出されるイベント
        /// </summary>
        /// <param name="e">イベントアーギュメント</param>
        private void OnImageLoaded(ImageLoadedEventArgs e)
        {
            // The copy guards against a concurrent unsubscribe; handlers run on the worker thread,
            // not the UI thread.
            var tmp = ImageLoaded;
            tmp?.Invoke(this, e);
        }
    }
}
