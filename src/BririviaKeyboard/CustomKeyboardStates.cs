using System.ComponentModel;
using Bririvia.Game;

namespace Bririvia.Keyboard
{
    /// <summary>
    /// キーボード全体で共有する状態 (修飾キーと操作中のゲーム要素)
    /// </summary>
    public class CustomKeyboardStates : INotifyPropertyChanged
    {
        private static readonly CustomKeyboardStates s_instance = new CustomKeyboardStates();

        private GameControllerElements m_operatingGameElements;
        private bool m_shiftKeyState;
        private bool m_ctrlKeyState;
        private bool m_altKeyState;
        private bool m_winKeyState;
        private bool m_capsLockState;

        public static CustomKeyboardStates Instance
        {
            get { return s_instance; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>ゲームサービスが操作中と報告したゲーム要素</summary>
        public GameControllerElements OperatingGameElements
        {
            get { return m_operatingGameElements; }
            set { SetValue(ref m_operatingGameElements, value, "OperatingGameElements"); }
        }

        public bool ShiftKeyState
        {
            get { return m_shiftKeyState; }
            set { SetValue(ref m_shiftKeyState, value, "ShiftKeyState"); }
        }

        public bool CtrlKeyState
        {
            get { return m_ctrlKeyState; }
            set { SetValue(ref m_ctrlKeyState, value, "CtrlKeyState"); }
        }

        public bool AltKeyState
        {
            get { return m_altKeyState; }
            set { SetValue(ref m_altKeyState, value, "AltKeyState"); }
        }

        public bool WinKeyState
        {
            get { return m_winKeyState; }
            set { SetValue(ref m_winKeyState, value, "WinKeyState"); }
        }

        public bool CapsLockState
        {
            get { return m_capsLockState; }
            set { SetValue(ref m_capsLockState, value, "CapsLockState"); }
        }

        private void SetValue<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
