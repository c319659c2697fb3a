/*
 * Queues picture requests, each a path and a target size, and decodes them one at a time on a
 * single background thread. LoadImageAsync adds to the queue under m_loadingThreadLock and starts
 * the worker if none is running. The worker dequeues under the same lock and decodes either an
 * application resource or a file. It scales the picture to fit the target size, freezes it and
 * raises ImageLoaded on the worker thread. StopLoading sets a byte flag that the worker polls
 * between steps, and ClearLoadingQueue empties pending requests without touching one already in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bririvia.Data.Keyboard;

namespace Bririvia.Common
{
    /// <summary>
    /// 画像を非同期で並列に読み込みサムネイルを作成するクラス
    /// パス名でなくSizeもキーに使わないならDictionaryでもよかったが、
    /// 列設定が変わるとSizeの値も連動して変わるのでQueueとしている
    /// </summary>
    public class ImageLoader : IDisposable
    {
        /// <summary>
        /// Pending requests in arrival order, each holding the path or resource name and the target
        /// size; only touched inside m_loadingThreadLock.
        /// </summary>
        private Queue<Tuple<string, Size>> m_loadQueue;
        /// <summary>
        /// The running worker, or null when none runs; the worker sets it back to null itself,
        /// under the lock, just before it ends.
        /// </summary>
        private Thread m_loadingThread;
        /// <summary>
        /// Zero while loading may continue, 1 once StopLoading was called. Nothing here sets it
        /// back to zero, so after a stop any worker started by later requests exits at its first
        /// check and leaves those requests queued.
        /// </summary>
        private byte m_stopLoading;
        private object m_loadingThreadLock;

        public event EventHandler<ImageLoadedEventArgs> ImageLoaded;

        public ImageLoader()
        {
            m_loadQueue = new Queue<Tuple<string, Size>>();
            m_loadingThreadLock = new object();
        }

        ~ImageLoader()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Dispose処理
        /// </summary>
        /// <param name="disposing">disposingの状態</param>
        private void Dispose(bool disposing)
        {
            // Both the Dispose and finalizer paths only set the stop flag; the worker is not
            // joined, so a decode in progress runs on to its next check before the thread ends.
            StopLoading();
        }

        /// <summary>
        /// 画像を読み込むキューを追加
        /// 画面幅も内部で持つようにしているが、画面変更の実行中に読み込む幅を変えるようなことはしていないため、
        /// 引数に入れなくても良い。
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="imageSize">画像の幅、高さ情報。目標サイズでキーアスペクトが基本になる</param>
        public void LoadImageAsync(string path, Size imageSize)
        {
            lock (m_loadingThreadLock)
            {
                m_loadQueue.Enqueue(new Tuple<string, Size>(path, imageSize));
                // Called inside the lock so the null check of m_loadingThread cannot interleave
                // with the worker clearing it at its end.
                StartLoading();
            }
        }

        /// <summary>
        /// 読み込みスレッドが動いていないならば開始する
        /// </summary>
        public void StartLoading()
        {
            // スレッド(直列で画像読み込みを実行)を作る
            if (m_loadingThread == null)
            {
                // A new Thread is a foreground thread by default, so a running worker keeps the
                // process alive until its queue drains or a stop is requested.
                m_loadingThread = new Thread(LoadImageThreadProc);
                m_loadingThread.Start();
            }
        }

        /// <summary>
        /// 読み込みの停止を指示
        /// すべてのフラグはThreadの内部でコピーを作ってチェックするため、
        /// Thread.VolatileWriteで変更する必要がある。
        /// </summary>
        public void StopLoading()
        {
            Thread.VolatileWrite(ref m_stopLoading, 1);
        }

        /// <summary>
        /// すべての読み込みキューをクリアする
        /// </summary>
        public void ClearLoadingQueue()
        {
            lock (m_loadingThreadLock)
            {
                m_loadQueue.Clear();
            }
        }

        /// <summary>
        /// 読み込みキューを取り出し、画像読み込んでイベントを通知する
        /// ファイルからBitmapImageの作成は時間がかかるためスレッド処理
        /// </summary>
        private void LoadImageThreadProc()
        {
            // Polled before each request; the volatile read makes sure a write from StopLoading on
            // another thread is seen here.
            while (Thread.VolatileRead(ref m_stopLoading) == 0)
            {
                // キューを取り出す
                Tuple<string, Size> pathSize = null;
                lock (m_loadingThreadLock)
                {
                    if (m_loadQueue.Count > 0)
                    {
                        pathSize = m_loadQueue.Dequeue();
                    }
                }
                // An empty queue ends the worker instead of waiting for more work; the next
                // LoadImageAsync starts a fresh one.
                if ((pathSize == null) || (Thread.VolatileRead(ref m_stopLoading) == 1))
                {
                    break;
                }

                // 画像を読み込む
                BitmapSource image = null;
                
                // Any failure, from a missing file to an undecodable image, is swallowed and
                // leaves image null, so ImageLoaded is still raised for that path but with a null
                // image.
                try
                {
                    // パッケージリソースのとき
                    // resource://resource_root/xxx/yyy.png で記述されるときの処理（エディタ用の処理）
                    if (pathSize.Item1.StartsWith(CustomKeyboard.ResFilePrefix))
                    {
                        // Resource form: the prefix is cut off and a leading slash added, so the
                        // rest becomes a relative URI resolved by Application.GetResourceStream.
                        using (var stream = Application.GetResourceStream(new Uri("/" + 
                            pathSize.Item1.Substring(CustomKeyboard.ResFilePrefix.Length), UriKind.Relative)).Stream)
                        {
                            image = ImageLoader.LoadImage(stream, pathSize.Item2);
                        }

                    }
                    else
                    {
                        // ユーザー設定のディレクトリから取得
                        image = ImageLoader.LoadImage(pathSize.Item1, pathSize.Item2);
                    }
                    image.Freeze();                     // これを忘れるとメインスレッドで使うことが出来ない。Freezeするとスレッドセーフになる。
                }
                catch (Exception)
                {
                    // ファイルのロードに失敗
                    // 何もしない
                }
                
                // Checked again after the slow decode so that no event fires once a stop was
                // requested while decoding.
                if (Thread.VolatileRead(ref m_stopLoading) == 1)
                {
                    break;
                }

                // 各画像のキャッシュが出来るたびにイベントを発生する
                OnImageLoaded(new ImageLoadedEventArgs(pathSize.Item1, image, pathSize.Item2));
            }
            // Between finding the queue empty and taking this lock, LoadImageAsync may have
            // enqueued an item while m_loadingThread was still set, so it started nothing;
            // re-checking the count here under the lock starts a new worker for that item.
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
        /// パスのファイルから画像を読み込む。ファイル全読み込みのため安全にFileを閉じれる。
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="imageSize">画像の幅、高さ情報。目標サイズでキーアスペクトが基本になる</param>
        /// <returns>作成したBitmapSource</returns>
        public  static BitmapSource LoadImage(string path, Size imageSize)
        {
            BitmapSource image = null;
            // FileShare.ReadWrite lets the file open even while another process holds it open for
            // writing; the OnLoad decode reads it fully before the using block closes it.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                image = LoadImage(stream, imageSize);
            }
            return image;
        }

        /// <summary>
        /// リソースなどを渡してStreamからBitmapSourceを作成する
        /// </summary>
        /// <param name="stream">読み込むストリーム</param>
        /// <param name="imageSize">画像の幅、高さ情報。目標サイズでキーアスペクトが基本になる</param>
        /// <returns>作成したBitmapSource</returns>
        public  static BitmapSource LoadImage(Stream stream, Size imageSize)
        {
            // OnLoad reads all pixels during the call so the caller may close the stream right
            // after, and IgnoreImageCache bypasses the WPF image cache. The target size is
            // truncated to int and the aspect ratio is always kept.
            return GetScaleTransformedBitmap(
                        BitmapFrame.Create(stream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad), 
                                            (int)imageSize.Width, (int)imageSize.Height,true);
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
                // Example: a 400x300 source with target 100x100 gives scaleWidth 0.25 and
                // scaleHeight about 0.333; the smaller factor wins, so newHeight becomes
                // (int)(300*0.25)=75 and the result is 100x75, fitting inside the target.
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
                // A zero width follows the height factor: a 400x300 source with height 150 gives
                // 0.5 and a width of 200. With both zero the factor stays 1.0 and the source size
                // is kept.
                double imageHeightScale = 1.0;
                if (height != 0)
                {
                    imageHeightScale = (double)height / (double)source.PixelHeight;
                }

                newWidth = (int)(source.PixelWidth * imageHeightScale);
            }

            if (newHeight == 0)
            {
                // Mirror case: a zero height follows the width factor, or stays the source height
                // when the width is zero too.
                double imageWidthScale = 1.0;
                if (width != 0)
                {
                    imageWidthScale = (double)width / (double)source.PixelWidth;
                }

                newHeight = (int)(source.PixelHeight * imageWidthScale);
            }

            // スケーリングの計算
            double scaleX = (double)newWidth / (double)source.PixelWidth;
            // When both factors come out exactly 1.0, no TransformedBitmap is built and the source
            // is encoded as it is.
            double scaleY = (double)newHeight / (double)source.PixelHeight;

            // スケーリングが必要になったらスケーリングを行う
            var scaledBitmap = source;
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
            // メモリを効率に使う意味もあり、ファイルストリームを解放するためにPngで一旦保存する
            PngBitmapEncoder bitmapEncoder = new PngBitmapEncoder();

            // Only the one frame built from scaledBitmap is encoded. The PNG round trip into a
            // MemoryStream, decoded with OnLoad, yields a bitmap whose pixels no longer depend on
            // the source stream or the transform chain.
            bitmapEncoder.Frames.Add(BitmapFrame.Create(scaledBitmap));

            using (MemoryStream memoryStream = new MemoryStream())
            {
                bitmapEncoder.Save(memoryStream);

                memoryStream.Seek(0, SeekOrigin.Begin);

                // Pngで保存をBitmapに戻す
                scaledBitmap = BitmapFrame.Create(memoryStream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
            }

            return scaledBitmap;
        }

        /// <summary>
        /// 画像が読み込まれるたびに呼び出されるイベント
        /// </summary>
        /// <param name="e">イベントアーギュメント</param>
        private void OnImageLoaded(ImageLoadedEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invoke. Handlers run on the worker thread, so
            // UI code must marshal through its dispatcher.
            var tmp = ImageLoaded;
            tmp?.Invoke(this, e);
        }
    }
}
