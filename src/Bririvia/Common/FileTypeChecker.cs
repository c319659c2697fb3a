/*
 * Sorts a file name into image, movie, music or other by its extension alone, and supplies
 * file-dialog filter strings for the same groups. The static constructor fills every extension
 * array and filter string once, before any member is first used. GetFileType takes the extension,
 * checks it against the image, movie and music arrays in that order, and falls back to Other. The
 * filter strings are separate literals from the arrays, so adding an extension means editing both
 * the array and the matching filter text.
 */
using System.Linq;

namespace Bririvia.Common
{
	/// <summary>
	/// ファイルのタイプを調べるためのクラス
	/// </summary>
	public static class FileTypeChecker
	{
		static FileTypeChecker()
		{
			// Each filter has a display label, a bar, then semicolon-separated wildcard patterns,
			// as file dialogs expect. The combined filter repeats the image and movie patterns.
			s_imageMovieFileFilter = "画像・動画ファイル(*.bmp,*.gif,*.jpg,*.jpeg,*.png,*.tif,*.tiff,*.avi,*.asf,*.m2ts,*.m4a,*.mkv,*.mov,*.mp4,*.m4v,*.mpeg,*.mpg,*.qt,*.ts,*.wmv)|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.avi;*.asf;*.m2ts;*.m4a;*.mkv;*.mov;*.mp4;*.m4v;*.mpeg;*.mpg;*.qt;*.ts;*.wmv";
			s_imageFileFilter = "画像ファイル(*.bmp,*.gif,*.jpg,*.jpeg,*.png,*.tif,*.tiff)|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff";
			// Each entry keeps its leading dot because Path.GetExtension returns the extension
			// with the dot.
			s_imageFileExtensions = new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" };
			s_movieFileFilter = "動画ファイル(*.avi,*.asf,*.m2ts,*.m4a,*.mkv,*.mov,*.mp4,*.m4v,*.mpeg,*.mpg,*.qt,*.ts,*.wmv)|*.avi;*.asf;*.m2ts;*.m4a;*.mkv;*.mov;*.mp4;*.m4v;*.mpeg;*.mpg;*.qt;*.ts;*.wmv";
			s_movieFileExtensions = new string[] { ".avi", ".asf", ".m2ts", ".m4a", ".mkv", ".mov", ".mp4", ".m4v", ".mpeg", ".mpg", ".qt", ".ts", ".wmv" };
			s_musicFileFilter = "音声ファイル(*.aac,*.ac3,*.mp3,*.wav,*.wma)|*.aac;*.ac3;*.mp3;*.wav;*.wma";
			s_musicFileExtensions = new string[] { ".wav", ".mp3", ".wma", ".aac", ".ac3" };
		}


		/// <summary>
		/// ファイルのタイプを取得
		/// </summary>
		/// <param name="fileName">ファイル名.</param>
		/// <returns></returns>
		public static FileTypes GetFileType(string fileName)
		{
			if (!string.IsNullOrWhiteSpace(fileName))
			{
				// Only the part from the last dot is taken. For example, "clip.backup.MP4" gives
				// ".MP4", which still matches ".mp4" because the comparisons below ignore case. A
				// name with no dot gives an empty extension and ends as Other.
				string extension = System.IO.Path.GetExtension(fileName);
				if (!string.IsNullOrWhiteSpace(extension))
				{
					// FirstOrDefault is used as an existence test here, since no entry is null.
					// The image, movie and music arrays share no extension, so the order of the
					// three checks does not change the result.
					if (s_imageFileExtensions.FirstOrDefault(item => string.Compare(item, extension, true) == 0) != null)
					{
						return FileTypes.Image;
					}
					if (s_movieFileExtensions.FirstOrDefault(item => string.Compare(item, extension, true) == 0) != null)
					{
						return FileTypes.Movie;
					}
					if (s_musicFileExtensions.FirstOrDefault(item => string.Compare(item, extension, true) == 0) != null)
					{
						return FileTypes.Music;
					}
				}
			}

			// A null or blank name, a missing extension and an unlisted extension all end here.
			return FileTypes.Other;
		}

		/// <summary>
		/// 画像・動画ダイアログ フィルター文字列
		/// </summary>
		public static string ImageMovieFileFilter { get { return s_imageMovieFileFilter; } }
		/// <summary>
		/// 画像ダイアログ フィルター文字列
		/// </summary>
		public static string ImageFileFilter { get { return s_imageFileFilter; } }
		/// <summary>
		/// 動画ダイアログ フィルター文字列
		/// </summary>
		public static string MovieFileFilter { get { return s_movieFileFilter; } }
		/// <summary>
		/// 音声ダイアログ フィルター文字列
		/// </summary>
		public static string MusicFileFilter { get { return s_musicFileFilter; } }

		/// <summary>The s_image movie file filter.</summary>
		private static string s_imageMovieFileFilter;
		/// <summary>The s_image file filter.</summary>
		private static string s_imageFileFilter;
		/// <summary>The s_image file extensions.</summary>
		private static string[] s_imageFileExtensions;
		/// <summary>The s_movie file filter.</summary>
		private static string s_movieFileFilter;
		/// <summary>The s_movie file extensions.</summary>
		private static string[] s_movieFileExtensions;
		/// <summary>The s_music file filter.</summary>
		private static string s_musicFileFilter;
		/// <summary>The s_music file extensions.</summary>
		private static string[] s_musicFileExtensions;
	}
}
