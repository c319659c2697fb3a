/*
 * Attribute placed on enum fields to carry an integer Order, so code that lists enum values can
 * sort them by it instead of by declaration order.
 */
using System;

namespace Bririvia.Data.Keyboard
{
    /// 
    /// 列挙型のフィールドに表示順序の情報を持たせるAttributeクラスです。
    /// 
    [AttributeUsage(AttributeTargets.Field)]
    public class DisplayOrderAttribute : Attribute
    {
        /// 
        /// <see cref="DisplayOrderAttribute"/>クラスの
        /// インスタンスを作成します。
        /// 
        /// 順序を表す値。
        public DisplayOrderAttribute(int order)
        {
            Order = order;
        }

        /// 
        /// 列挙型のフィールドを表示する際の順序を取得または設定します。
        /// 
        public int Order { get; set; }
    }
}
