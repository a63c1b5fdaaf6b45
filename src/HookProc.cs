using System;
using System.Runtime.InteropServices;

namespace CamScan
{
    /// <summary>
    /// 键盘钩子回调
    /// </summary>
    public delegate int HookProc(int nCode, int wParam, IntPtr lParam);

    /// <summary>
    /// 低级键盘钩子数据 (KBDLLHOOKSTRUCT)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyboardHookStruct
    {
        /// <summary>
        /// Field order and sizes must match the native structure, because lParam is marshalled into
        /// this layout.
        /// </summary>
        public int vkCode;
        public int scanCode;
        public int flags;
        public int time;
        public IntPtr dwExtraInfo;
    }
}
