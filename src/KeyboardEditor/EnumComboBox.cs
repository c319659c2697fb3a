/*
 * Assigning EnumType refills the items from Enum.GetValues and resets the selection to index 0. A
 * null type throws ArgumentNullException and a non-enum type throws ArgumentException.
 */
using System;
using System.Windows.Controls;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// 列挙型の値を一覧にするコンボボックスです。最初の値（None）が選ばれた状態で始まります。
    /// </summary>
    public class EnumComboBox : ComboBox
    {
        private Type m_enumType;

        public Type EnumType
        {
            get { return m_enumType; }
            set
            {
                m_enumType = value;
                ItemsSource = Enum.GetValues(value);
                SelectedIndex = 0;
            }
        }
    }
}
