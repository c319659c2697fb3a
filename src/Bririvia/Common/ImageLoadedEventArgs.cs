/*
 * Carries the outcome of one image load to event handlers; the constructor stores path, bitmap and
 * requested size once, and the private setters keep outside code from changing them.
 */
using System;
using System.Windows.Media.Imaging;

namespace Bririvia.Common
{
	/// <summary>
	/// 画像の読み込み完了イベントのデータ
	/// </summary>
	public class ImageLoadedEventArgs : EventArgs
	{
		public ImageLoadedEventArgs(string path, BitmapSource image, System.Windows.Size size)
		{
			Path = path;
			Image = image;
			Size = size;
		}

		/// <summary>要求されたファイルのパス</summary>
		public string Path { get; private set; }

		/// <summary>読み込んだ画像。読み込みに失敗した場合は null</summary>
		public BitmapSource Image { get; private set; }

		/// <summary>要求されたサイズ</summary>
		public System.Windows.Size Size { get; private set; }
	}
}
