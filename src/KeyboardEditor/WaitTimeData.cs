/*
 * Holds one combo wait that raises PropertyChanged only on a real change; being a uint, it cannot
 * be negative and starts at 0.
 */
using System.ComponentModel;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// コンボの待ち時間（ミリ秒）を表すクラスです。コンボ文字列の "Wait:ms" に当たります。
    /// </summary>
    public class WaitTimeData : INotifyPropertyChanged
    {
        private uint m_waitTime;

        public uint WaitTime
        {
            get { return m_waitTime; }
            set
            {
                if (m_waitTime != value)
                {
                    m_waitTime = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WaitTime"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
