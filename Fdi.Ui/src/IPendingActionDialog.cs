/*
 * Device window showing FrameworkElement content as a dialog with a continuation delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui
{
    public interface IPendingActionDialog : IDeviceWindowBase
    {
        void ShowDialog( FrameworkElement content, Action continuation );
    }
}
