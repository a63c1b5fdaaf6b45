using System;
using System.Runtime.InteropServices;

namespace WinShell
{
    public enum ShowCommands : int
    {
        SW_SHOWNORMAL = 1,
    }

    public static class API
    {
        /// <summary>
        /// CharSet.Auto binds to ShellExecuteW on current Windows, passing strings as UTF-16.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);
    }
}
