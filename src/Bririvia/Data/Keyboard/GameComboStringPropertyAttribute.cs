using System;

namespace Bririvia.Data.Keyboard
{
    /// 
    /// ゲームコンの入力情報を表すStringのPropertyであることを示すAttributeクラスです。
    /// StringのPropertyに対して使用できます。
    /// 
    [AttributeUsage(AttributeTargets.Property,
        Inherited = true)]
    public class GameComboStringPropertyAttribute : Attribute
    {

        /// 
        /// ゲームコンのボタンを表す要素が定義された列挙型のTypeを取得、設定します。
        /// 
        public Type ControllerElementType { get; set; }

    }
}
