/*
 * Shows and hides a UserControl as dialog content, optionally with a related control type.
 */
using System;
using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Interfaces
{
    public interface IDialogService
    {
        IDialogView DialogView { get; }

        void ShowDialog(UserControl content, Object arg);

        void ShowDialog(Type relatedControlType, UserControl content, Object arg);

        void HideDialog(UserControl content);
    }
}
