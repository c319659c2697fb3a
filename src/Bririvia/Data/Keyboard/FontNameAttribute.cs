using System;

namespace Bririvia.Data.Keyboard
{
    /// 
    /// フォント名を表すプロパティであることを示すAttributeクラスです。
    /// StringのPropertyに対して使用できます。
    /// 
    [AttributeUsage(AttributeTargets.Property,
        Inherited = true, AllowMultiple = false)]
    public class FontNameAttribute : Attribute
    {
    }
}
