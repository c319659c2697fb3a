/*
 * Single-event contract for change notices that arrive as PropertyChangeEventArgs, separate from
 * the standard INotifyPropertyChanged.
 */
using System;

namespace Bririvia.Data.Keyboard
{
    /// <summary>
    /// 変更前と変更後の値を伴うプロパティ変更通知。
    /// </summary>
    public interface INotifyPropertyChange
    {
        event EventHandler<PropertyChangeEventArgs> PropertyChange;
    }
}
