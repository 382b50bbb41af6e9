/*
 * Shows a Windows Forms folder dialog in front of the WPF main window when there is one, and
 * without an owner when there is none.
 */
using System;
using System.Windows.Forms;
using System.Windows.Interop;

namespace ZenbeFen.DtmManager.View.Helpers
{
    /// <summary>
    /// Shows a folder dialog in front of the program's main window.
    /// </summary>
    internal static class FolderBrowserHelper
    {
        public static DialogResult ShowDialog(FolderBrowserDialog dialog)
        {
            var mainWindow = System.Windows.Application.Current?.MainWindow;
            if (mainWindow == null)
                return dialog.ShowDialog();
            // The Forms dialog takes an IWin32Window as its owner, so the WPF window's native
            // handle is wrapped in Owner.
            return dialog.ShowDialog(new Owner(new WindowInteropHelper(mainWindow).Handle));
        }

        private sealed class Owner : System.Windows.Forms.IWin32Window
        {
            public Owner(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
