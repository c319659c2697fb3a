// Stand-in for the driver of the USB-IO board (the external switch box), a device that is not
// here. It finds no board: Open throws as the driver does when none is plugged in, so the
// keyboard runs without an external switch. A Windows build with the board needs its driver.
using System;
using System.IO;

namespace Bririvia.Keyboard.Common
{
    internal static class UsbIoDriver
    {
        internal static IntPtr Open()
        {
            throw new IOException("No USB-IO board is connected.");
        }

        internal static bool IsConnected(IntPtr device)
        {
            return false;
        }

        internal static bool ReadSwitch(IntPtr device)
        {
            throw new IOException("No USB-IO board is connected.");
        }

        internal static void Close(IntPtr device)
        {
        }
    }
}
