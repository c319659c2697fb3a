using System;
using System.Windows;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// キーボードを隠している間に表示する小さなウィンドウ
    /// </summary>
    public partial class MinimizeWindow : Window
    {
        // Shell: filled by issue 6.
        public event EventHandler Normalize;
    }
}
