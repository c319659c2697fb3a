namespace Bririvia.Game
{
    /// <summary>
    /// ゲームパッドの要素を表す列挙子です．
    /// </summary>
    public enum GameControllerElements
    {
        /// <summary>
        /// 左スティックの上方向
        /// </summary>
        LeftAxisUp,
        /// <summary>
        /// 左スティックの下方向
        /// </summary>
        LeftAxisDown,
        /// <summary>
        /// 左スティックの左方向
        /// </summary>
        LeftAxisLeft,
        /// <summary>
        /// 左スティックの右方向
        /// </summary>
        LeftAxisRight,
        /// <summary>
        /// 右スティックの上方向
        /// </summary>
        RightAxisUp,
        /// <summary>
        /// 右スティックの下方向
        /// </summary>
        RightAxisDown,
        /// <summary>
        /// 右スティックの左方向
        /// </summary>
        RightAxisLeft,
        /// <summary>
        /// 右スティックの右方向
        /// </summary>
        RightAxisRight,
        /// <summary>
        /// 左スティックのボタン
        /// </summary>
        LeftStickButton,
        /// <summary>
        /// 右スティックのボタン
        /// </summary>
        RightStickButton,
        /// <summary>
        /// 右上方のボタン
        /// </summary>
        RightSideButtonOne,
        /// <summary>
        /// 右下方のボタン
        /// </summary>
        RightSideButtonTwo,
        /// <summary>
        /// 左上方のボタン
        /// </summary>
        LeftSideButtonOne,
        /// <summary>
        /// 左下方のボタン
        /// </summary>
        LeftSideButtonTwo,
        /// <summary>
        /// マイナスボタン
        /// </summary>
        MinusButton,
        /// <summary>
        /// プラスボタン
        /// </summary>
        PlusButton,
        /// <summary>
        /// Aボタン
        /// </summary>
        AButton,
        /// <summary>
        /// Bボタン
        /// </summary>
        BButton,
        /// <summary>
        /// Xボタン
        /// </summary>
        XButton,
        /// <summary>
        /// Yボタン
        /// </summary>
        YButton,
        /// <summary>
        /// 十字キーの上方向
        /// </summary>
        DirectionalButtonUp,
        /// <summary>
        /// 十字キーの下方向
        /// </summary>
        DirectionalButtonDown,
        /// <summary>
        /// 十字キーの左方向
        /// </summary>
        DirectionalButtonLeft,
        /// <summary>
        /// 十字キーの右方向
        /// </summary>
        DirectionalButtonRight,

        /// <summary>
        /// Guitar frets take the next implicit values after DirectionalButtonRight, so
        /// GuitarFretGreen is 24 and GuitarFretOrange is 28. No member has an explicit value, so
        /// inserting or reordering a member above shifts the number of every later one. Add new
        /// members only at the end to keep stored or exchanged numeric values meaning the same
        /// element.
        /// </summary>
        GuitarFretGreen,
        GuitarFretRed,
        GuitarFretYellow,
        GuitarFretBlue,
        GuitarFretOrange,
    }
}
