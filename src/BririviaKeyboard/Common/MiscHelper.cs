using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Bririvia.Keyboard.Common
{
    /// <summary>
    /// キー送信、ビジュアルツリー探索、座標変換の補助
    /// </summary>
    public static partial class MiscHelper
    {
        /// <summary>
        /// キー操作を順に送信します。
        /// </summary>
        public static void SendKeyInput(IList<Tuple<Key, Win32Imports.KEYEVENTF>> operations)
        {
            foreach (var operation in operations)
            {
                Win32Imports.keybd_event((byte)KeyInterop.VirtualKeyFromKey(operation.Item1), 0, (uint)operation.Item2, UIntPtr.Zero);
            }
        }

        /// <summary>
        /// 自身から親へたどり、最初の T を返します。
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return (T)element;
        }

        /// <summary>
        /// 子孫から名前が name の T を探します。
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject element, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = (child as T != null && ((T)child).Name == name) ? (T)child : FindVisualChild<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 論理座標をデバイス座標 (ピクセル) に変換します。
        /// </summary>
        public static Point TransformToDevice(Point point)
        {
            return GetTransformToDevice().Transform(point);
        }

        /// <summary>
        /// デバイス座標 (ピクセル) を論理座標に変換します。
        /// </summary>
        public static Point TransformFromDevice(Point point)
        {
            var matrix = GetTransformToDevice();
            matrix.Invert();
            return matrix.Transform(point);
        }

        /// <summary>
        /// 画面上の点 (ピクセル) で最前面にあるのが window かどうかを返します。
        /// </summary>
        public static bool HitTest(Window window, Point screenPoint)
        {
            var hit = Win32Imports.WindowFromPoint(new Win32Imports.POINT { x = (int)screenPoint.X, y = (int)screenPoint.Y });
            return hit != IntPtr.Zero && Win32Imports.GetAncestor(hit, Win32Imports.GA_ROOT) == new WindowInteropHelper(window).Handle;
        }

        private static Matrix GetTransformToDevice()
        {
            var window = Application.Current != null ? Application.Current.MainWindow : null;
            var source = window != null ? PresentationSource.FromVisual(window) : null;
            return source != null ? source.CompositionTarget.TransformToDevice : Matrix.Identity;
        }
    }
}
