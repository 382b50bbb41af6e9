/*
 * Declares P/Invoke bindings to Windows system libraries for window handling, file dialogs, thread
 * window enumeration, strong-name checks and the process app user model ID, along with the
 * constants these calls take. SetWindowLong is the only wrapper with logic: it picks the 32-bit or
 * 64-bit entry point by pointer size. OpenFileName mirrors the native OPENFILENAME structure
 * passed to the open and save dialogs.
 */
using Fdi.Frame;
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Fdi.Ui.Common.Utilities
{
    public static class Win32
    {
        /// <summary>
        /// Determines whether the strong name digital signature of the assembly is correct and can be skipped 
        /// from a full verification when loaded by the runtime. A digital signature
        /// allows the .NET Framework to skip strong name verification if it is intact when the assembly is loaded.
        /// </summary>
        /// <param name="assemblyPath">Full path to assembly file.</param>
        /// <param name="forceVerification">true to force verificaction of the strong name; otherwise false.</param>
        /// <param name="wasVerified">true if the verification was skipped; otherwise false.</param>
        /// <returns>True if the digital signature is correct, false if the signature is incorrect or not present</returns>
        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        public static extern bool StrongNameSignatureVerificationEx(string assemblyPath, bool forceVerifcation, out bool wasVerified);

        /// <summary>
        /// Index for GetWindowLong or SetWindowLong that reads or replaces a window's owner handle.
        /// </summary>
        public const int GWL_HWNDPARENT = -8;
        
        [DllImport("user32.dll")]
        public static extern IntPtr GetTopWindow(IntPtr hWnd);

        /// <summary>
        /// uCmd values for GetWindow: the next window in Z order, or the owner window.
        /// </summary>
        public const uint GW_HWNDNEXT = 2;
        public const uint GW_OWNER = 4;
        public const int GWL_EXSTYLE = (-20);

        /// <summary>
        /// HandleRef keeps the managed owner of the handle alive until the native call returns.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool IsWindow(HandleRef hWnd);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetCurrentThreadId();

        public const uint WM_CLOSE = 0x0010;
        /// <summary>
        /// Window style bit that marks a window as disabled.
        /// </summary>
        public const int WS_DISABLED = 0x08000000;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool EnableWindow(
                                        IntPtr hwnd,
                                        bool enable
                                        );

        /// <summary>
        /// Return true from the callback to continue enumeration or false to stop it; the delegate
        /// must stay referenced for the whole EnumThreadWindows call.
        /// </summary>
        public delegate bool EnumThreadWindowsCallback(
                                        IntPtr hWnd,
                                        IntPtr lParam
                                        );

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool EnumThreadWindows(
                                        int dwThreadId,
                                        EnumThreadWindowsCallback lpfn,
                                        IntPtr lParam
                                        );

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool IsWindowVisible(HandleRef hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool IsWindowEnabled(HandleRef hWnd);

        /// <summary>
        /// Returns a 32-bit value even in a 64-bit process, which is enough for style flags but not
        /// for handles or pointers.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        private static extern int SetWindowLongPtr32(HandleRef hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLongPtr64(HandleRef hWnd, int nIndex, IntPtr dwNewLong);

        public static IntPtr SetWindowLong(HandleRef hWnd, int nIndex, IntPtr dwNewLong)
        {
            // A 64-bit process needs the pointer-sized SetWindowLongPtr entry point, which user32
            // exports only there. A 32-bit process uses SetWindowLong, and ToInt32 fits because
            // pointers there are 4 bytes.
            if (IntPtr.Size == 8)
            {
                return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            }
            else
            {
                return new IntPtr(SetWindowLongPtr32(hWnd, nIndex, dwNewLong.ToInt32()));
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("User32")]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Returns an HRESULT, which is zero on success.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)]string appId);

        public const int WM_INITDIALOG = 0x0110;

        // Filters and options
        public const int MAXFILEPATHSIZE = 256;
        /// <summary>
        /// OFN flags are combined with bitwise OR into OpenFileName.Flags.
        /// </summary>
        public const int OFN_CREATEPROMPT = 0x00002000;
        public const int OFN_ENABLEHOOK = 0x00000020;
        public const int OFN_ENABLESIZING = 0x00800000;
        public const int OFN_EXPLORER = 0x00080000;
        public const int OFN_FILEMUSTEXIST = 0x00001000;
        public const int OFN_PATHMUSTEXIST = 0x00000800;
        public const int OFN_HIDEREADONLY = 0x00000004;
        public const int OFN_OVERWRITEPROMPT = 0x00000002;
        public const int OFN_NOTESTFILECREATE = 0x00010000;

        /// <summary>
        /// Returns false when the user cancels the dialog or the call fails.
        /// </summary>
        [DllImport("Comdlg32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

        [DllImport("Comdlg32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetSaveFileName([In, Out] OpenFileName ofn);

        /// <summary>
        /// StructSize must be set to Marshal.SizeOf of this class before a dialog call, and because
        /// the layout is sequential, the field order must follow the native structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class OpenFileName
        {
            public int StructSize = 0;
            public IntPtr Owner = IntPtr.Zero;
            public IntPtr HInstance = IntPtr.Zero;
            public String Filter = null;
            public String CustomFilter = null;
            public int MaxSizeOfCustomFilter = 0;
            public int FilterIndex = 0;
            public String FileName = null;
            public int MaxSizeOfFileName = 0;
            public String FileTitle = null;
            public int MaxSizeOfFileTitle = 0;
            public String InitialDir = null;
            public String Title = null;
            public int Flags = 0;
            public short FileTitleOffset = 0;
            public short FileExtenssionOffset = 0;
            public String DefaultExtenssion = null;
            public IntPtr CustomData = IntPtr.Zero;
            /// <summary>
            /// The caller must keep a delegate stored here referenced while the dialog is open,
            /// since the native side holds only a function pointer; it is called only when
            /// OFN_ENABLEHOOK is set.
            /// </summary>
            public HookProc Hook = null;
            public String TemplateName = null;
            public IntPtr ReservedPtr = IntPtr.Zero;
            public int ReservedInt = 0;
            public int FlagsEx = 0;
        }

        public delegate IntPtr HookProc(IntPtr hWnd, int code, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        /// <summary>
        /// SendMessage blocks until the target window's procedure has handled the message, for
        /// example WM_CLOSE.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    }

}
