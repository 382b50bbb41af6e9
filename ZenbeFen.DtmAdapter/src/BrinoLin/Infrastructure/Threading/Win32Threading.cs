/*
 * Declares the Win32 wait call and two constants used with it: the infinite time-out value and the
 * result code meaning the awaited handle was signaled.
 */
using System.Runtime.InteropServices;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading
{
    sealed class Win32Threading
    {
        /// <summary>
        /// WaitForSingleObject time-out interval in milliseconds. 
        /// </summary>
        public const uint Infinite = 0xFFFFFFFF;
        internal const uint WAIT_OBJECT_0 = 0x00000000;

        /// <summary>
        /// SetLastError lets callers read the failure code through Marshal.GetLastWin32Error after
        /// a failed wait.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern System.IntPtr WaitForSingleObject(System.IntPtr handle, uint dwMilliseconds);

    }
}
