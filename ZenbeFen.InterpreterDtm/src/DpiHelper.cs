/*
 * Switches the process to DPI-unaware rendering on Windows NT version 6.2 or later, and only when
 * the process still reports the default awareness value. The nested Internal class holds the
 * native calls, and any exception they throw ends the attempt silently, so SetDpiUnaware never
 * fails its caller.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenbeFen.InterpreterDtm
{
    internal static class DpiHelper
    {
        public static void SetDpiUnaware()
        {
            // On other platforms or older versions nothing happens.
            if(HasOsWithDpiSupport)
                Internal.SetDpiUnaware();
        }

        private static bool HasOsWithDpiSupport =>
            (Environment.OSVersion.Platform == PlatformID.Win32NT) &&
            (Environment.OSVersion.Version >= new Version(6, 2));

        private static class Internal
        {
            /// <summary>
            /// UNAWARE (-1) is the member turned into the pointer that is handed to
            /// SetProcessDpiAwarenessContext.
            /// </summary>
            private enum DPI_AWARENESS_CONTEXT
            {
                DPI_AWARENESS_CONTEXT_DEFAULT               = 0x00,
                DPI_AWARENESS_CONTEXT_UNAWARE               = -1,
                DPI_AWARENESS_CONTEXT_SYSTEM_AWARE          = -2,
                DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE     = -3
            }

            [DllImport( "user32.dll", SetLastError = true )]
            private static extern bool SetProcessDpiAwarenessContext( IntPtr dpiContext );
            
            [DllImport( "shcore.dll", SetLastError = true )]
            private static extern int GetProcessDpiAwareness(IntPtr processHandle, out DPI_AWARENESS_CONTEXT awareness);
            
            public static void SetDpiUnaware()
            {
                DPI_AWARENESS_CONTEXT awareness;
                try
                {
                    // IntPtr.Zero asks about the current process. If this throws, for example
                    // because the DLL or entry point cannot be loaded, awareness stays unset, so
                    // the method returns.
                    GetProcessDpiAwareness(IntPtr.Zero, out awareness);
                }
                catch (Exception)
                {
                    return;
                }

                // Only a reported value of 0 leads to a change; any other value leaves the process
                // as it is.
                if (awareness == DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_DEFAULT)
                    try
                    {
                        SetProcessDpiAwarenessContext(new IntPtr((int) DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_UNAWARE));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
            }
        }
    }
}
