/*
 * Shows device content in a non-modal window built on EddWindowBase. The factory recomputes the
 * modality state of all windows just before this window is shown and again after it has closed.
 * The interface members forward to the WPF window's tooltip, activation and Closed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Fdi.Frame;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    internal class EddWindow : EddWindowBase, IEddWindow
    {
        public EddWindow(
            DeviceWindowFactory windowFactory,
            IEditContext editContext) :
            base(windowFactory, editContext)
        { }
        public void Show(FrameworkElement content, bool showOkApplyCancel)
        {
            ContentControl.Content = content;
            ShowOkApplyCancel = showOkApplyCancel;
            WindwoFactory.UpdateModalityStateOfAllWindows();
            this.Show();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The base handler runs first, and the modality state is recomputed only after that.
            base.OnClosed(e);
            WindwoFactory.UpdateModalityStateOfAllWindows();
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
