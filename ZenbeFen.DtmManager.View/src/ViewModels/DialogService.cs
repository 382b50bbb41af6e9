/*
 * Hosts one popup dialog at a time. ShowDialog resets the dialog view's location, makes the popup
 * visible, swaps in the content and passes arg to its view model when that is INavigationAware.
 * HideDialog reverses these steps and calls OnNavigateFrom on that view model. The dialog view is
 * resolved lazily, on the first read of DialogView.
 */
using System;
using System.Windows.Controls;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.View.Interfaces;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class DialogService : BaseViewModel, IDialogService
    {
        #region Fields

        /// <summary>
        /// Lazy, so the dialog view is created only when DialogView is first read: in ShowDialog,
        /// or in a HideDialog whose content matches.
        /// </summary>
        private readonly Lazy<IDialogView> _LazyDialogView;

        private bool _IsPopupDialogVisible;

        private UserControl _PopupDialogContent;

        #endregion

        public IDialogView DialogView => _LazyDialogView.Value;

        public bool IsPopupDialogVisible
        {
            get { return _IsPopupDialogVisible; }
            set { SetProperty(ref _IsPopupDialogVisible, value); }
        }

        public UserControl PopupDialogContent
        {
            get { return _PopupDialogContent; }
            set { SetProperty(ref _PopupDialogContent, value); }
        }

        public DialogService(Lazy<IDialogView> lazyDialogView)
        {
            _LazyDialogView = lazyDialogView;
        }

        public void ShowDialog(UserControl content, object arg)
        {
            DialogView.ResetLocation();

            IsPopupDialogVisible = true;
            PopupDialogContent = content;
            (content.DataContext as INavigationAware)?.OnNavigateTo(arg);
        }

        public void HideDialog(UserControl content)
        {
            // Only hide, if it is the same content!
            if (!ReferenceEquals(PopupDialogContent, content)) return;

            IsPopupDialogVisible = false;

            // Captured before PopupDialogContent is cleared, so that OnNavigateFrom can still
            // reach the closed content's view model.
            UserControl prev = PopupDialogContent;

            PopupDialogContent = null;

            (prev.DataContext as INavigationAware)?.OnNavigateFrom();

            DialogView.ResetLocation();
        }

        /// <summary>
        /// Shows the dialog first, then places it relative to relatedControlType. In the reverse
        /// order, the ResetLocation inside ShowDialog would undo the placement.
        /// </summary>
        public void ShowDialog(Type relatedControlType, UserControl content, object arg)
        {
            ShowDialog(content, arg);

            DialogView.SetDialogLocationTo(relatedControlType);
        }
    }
}
