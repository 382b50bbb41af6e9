/*
 * Hosts device content in a modal window built on EddWindowBase. The native handle is created up
 * front so the factory can be given it before the dialog opens and after it closes, around the
 * blocking ShowDialog call. The caller's continuation runs only after both adjustments. The
 * explicit interface members forward to the WPF window's own tooltip, activation and Closed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Fdi.Frame;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    internal class EddDialog : EddWindowBase, IEddDialog
    {
        readonly IntPtr _windowHandle = IntPtr.Zero;
        public EddDialog(
            DeviceWindowFactory windowFactory,
            IEditContext editContext) :
            base(windowFactory, editContext)
        {
            // EnsureHandle creates the native window without showing it, so _windowHandle is
            // already valid for the factory call made before the dialog is displayed.
            WindowInteropHelper intptr = new WindowInteropHelper(this);
            _windowHandle = intptr.EnsureHandle();
        }

        public void ShowDialog(FrameworkElement content, bool showOkApplyCancel, Action continuation)
        {
            // A null continuation becomes a no-op so the final call needs no null check.
            if (continuation == null)
            {
                continuation = () => { };
            }

            ContentControl.Content = content;
            ShowOkApplyCancel = showOkApplyCancel;
            WindwoFactory.AdjustWindowsBeforeDialogIsOpened(_windowHandle);
            this.ShowDialog();
            WindwoFactory.AdjustWindowsAfterDialogWasClosed(_windowHandle);
            continuation();
        }

        #region IDeviceWindowBase Members

        object IDeviceWindowBase.ToolTip
        {
            get
            {
                return this.ToolTip;
            }
            set
            {
                this.ToolTip = value;
            }
        }

        bool IDeviceWindowBase.Activate()
        {
            return this.Activate();
        }

        event EventHandler IDeviceWindowBase.Closed
        {
            add
            {
                this.Closed += value;
            }
            remove
            {
                this.Closed -= value;
            }
        }

        #endregion
    }
}
