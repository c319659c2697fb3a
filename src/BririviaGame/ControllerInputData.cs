using System;

namespace Bririvia.Game
{
    /// <summary>
    /// コンボの一段の入力を表すクラスです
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
        /// 入力要素の値を表す配列を取得または設定します．
        /// </summary>
        public SByte[] Values { get; set; }

        /// <summary>
        /// この段の入力までの待ち時間（ミリ秒）を取得または設定します．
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
