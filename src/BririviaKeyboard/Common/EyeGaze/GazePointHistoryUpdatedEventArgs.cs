namespace Bririvia.Keyboard.Common.EyeGaze
{
	using System;
	using System.Windows;
	using System.Collections.Generic;

	/// <summary>
	/// 視線入力座標履歴の更新通知のイベント引数です。
	/// </summary>
	internal class GazePointHistoryUpdatedEventArgs : EventArgs
    {
		/// <summary>
		/// <see cref="GazePointHistoryUpdatedEventArgs"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="points">視線入力座標の履歴。</param>
		/// <param name="now">現在の日時。</param>
		public GazePointHistoryUpdatedEventArgs(IEnumerable<Tuple<Point, DateTime>> points, DateTime now)
        {
			this.GazePoints = points;
			this.Now = now;
        }

		/// <summary>
		/// 視線入力座標の履歴を取得します。
		/// </summary>
		public IEnumerable<Tuple<Point, DateTime>> GazePoints { get; private set; }
		/// <summary>
		/// 現在の日時を取得します。
		/// </summary>
		public DateTime Now { get; private set; }
    }
}
