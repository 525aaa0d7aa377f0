/*
 * Declares user32 functions and constants for bringing a window to the front, checking whether it
 * is minimized, and passing data or a wake-up message between windows. COPYDATASTRUCT is laid out
 * sequentially so it can be passed by reference to SendMessage with WM_COPYDATA.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace zenlezo
{
    class WinAPI
    {
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, ShowWindowEnum nCmdShow);

        /// <summary>
        /// Members take the implicit values 0 through 11 in declaration order, which must stay
        /// aligned with the Win32 show commands, e.g. SW_RESTORE is 9.
        /// </summary>
        public enum ShowWindowEnum
        {
            SW_HIDE,
            SW_NORMAL,
            SW_SHOWMINIMIZED,
            SW_MAXIMIZE,
            SW_SHOWNOACTIVATE,
            SW_SHOW,
            SW_MINIMIZE,
            SW_SHOWMINNOACTIVE,
            SW_SHOWNA,
            SW_RESTORE,
            SW_SHOWDEFAULT,
            SW_MAX
        }

        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        public static extern bool IsIconic(IntPtr hWnd);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// Pointer-sized to match the native layout in both 32-bit and 64-bit processes; the
            /// dwData property casts to int, so larger values lose their upper bits.
            /// </summary>
            private IntPtr dwDataPtr;
            public int dwData //送信する値
            {
                get { return (int)dwDataPtr.ToInt64(); }
                set { dwDataPtr = new IntPtr(value); }
            }
            public int cbData; //送信するデータのサイズ
            /// <summary>
            /// Marshaled as a pointer to a UTF-16 string, so cbData, a byte count, is two bytes per
            /// character.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData; //送信するデータの先頭アドレス
        }

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);
        public const int WM_COPYDATA = 0x4A;

        public const int WM_USER = 0x0400;
        /// <summary>
        /// Equals 0x0401, the first value after WM_USER, in the range Windows leaves for private
        /// window messages.
        /// </summary>
        public const int WM_USER_WAKEUP = (WM_USER + 1);
    }
}
