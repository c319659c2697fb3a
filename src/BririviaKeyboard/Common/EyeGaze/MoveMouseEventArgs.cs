/*
 * Holds the X and Y direction of a mouse pointer move as integers for event handlers. Both values
 * are set once in the constructor and can only be read from outside the class.
 */
using System;

namespace Bririvia.Keyboard.Common.EyeGaze
{
    /// <summary>
    /// イベントのオブジェクトから渡されてくる引数
    /// イベントに登録したハンドラでこの値を参照できる。
    /// </summary>
    class MoveMouseEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="moveDirectionX">マウスポインタの移動方向X</param>
        /// <param name="moveDirectionY">マウスポインタの移動方向Y</param>
        public MoveMouseEventArgs(int moveDirectionX, int moveDirectionY)
        {
            // The directions are stored exactly as given, with no range check or scaling.
            this.MoveDirectionX = moveDirectionX;
            this.MoveDirectionY = moveDirectionY;
        }
        #endregion

        #region Properties
        /// <summary>
        /// マウスポインタのX方向の移動方向
        /// </summary>
        public int MoveDirectionX { get; private set; }

        /// <summary>
        /// マウスポインタのY方向の移動方向
        /// </summary>
        public int MoveDirectionY { get; private set; }
        #endregion
    }
}
