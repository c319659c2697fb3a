using System;

namespace Bririvia.Game
{
    /// <summary>
    /// 一組の図形要素を表すクラスです
    /// </summary>
    public class ComboData
    {
        /// <summary>
        /// データを作成します．
        /// </summary>
        public ComboData()
        {

        }
        /// <summary>
        /// 入力要素の配列を取得または設定します．
        /// </summary>
        public GameControllerElements[] TargetElements { get; set; }

        /// <summary>
        /// 図形の大きさを表す配列を取得または設定します．
        /// </summary>
        public SByte[] Values { get; set; }

        /// <summary>
        /// 図形要素の開始時刻を取得または設定します．
        /// </summary>
        public UInt32 WaitTime { get; set; }
    }

    /// <summary>
    /// 記録されたゲームパッドの入力を保持するクラスです．
    /// </summary>
    public class ControllerInputRecordData
    {
        /// <summary>
        /// 要素を取得または設定します．
        /// </summary>
        public GameControllerElements Element { get; set; }
        /// <summary>
        /// ゲームパッドの値を取得または設定します．
        /// </summary>
        public SByte Value { get; set; }
        /// <summary>
        /// タイムスタンプを取得または設定します．
        /// </summary>
        public Int32 TimeStamp { get; set; }
        /// <summary>
        /// 空のオブジェクトを生成します．
        /// </summary>
        public ControllerInputRecordData()
        {
            
        }
    }
}
