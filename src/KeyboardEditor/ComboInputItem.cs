/*
 * Wraps one combo list entry, either a controller value or a wait, with a selection flag that
 * tells bound views when it changes.
 */
using System.ComponentModel;

namespace Bririvia.KeyboardEditor
{
    /// <summary>
    /// コンボ入力一覧の1項目です。InputData は GameControllerElementValue または WaitTimeData です。
    /// </summary>
    public class ComboInputItem : INotifyPropertyChanged
    {
        private bool m_isSelected;

        public ComboInputItem(object inputData)
        {
            InputData = inputData;
        }

        public object InputData { get; private set; }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                // Assigning the same value raises no PropertyChanged.
                if (m_isSelected != value)
                {
                    m_isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
