using System;

namespace Bririvia.Keyboard.Common
{
    /// <summary>
    /// 外部スイッチ (USB-IO ボード) との通信
    /// </summary>
    public class UsbIoClient
    {
        private IntPtr m_device = IntPtr.Zero;

        /// <summary>
        /// ボードを開きます。ボードがない場合は例外になります。
        /// </summary>
        public void Open()
        {
            m_device = UsbIoDriver.Open();
        }

        public bool IsConnected()
        {
            return m_device != IntPtr.Zero && UsbIoDriver.IsConnected(m_device);
        }

        /// <summary>
        /// スイッチが押されているかどうかを返します。
        /// </summary>
        public bool GetSwitchState()
        {
            return UsbIoDriver.ReadSwitch(m_device);
        }

        public void Close()
        {
            if (m_device != IntPtr.Zero)
            {
                UsbIoDriver.Close(m_device);
                m_device = IntPtr.Zero;
            }
        }
    }
}
