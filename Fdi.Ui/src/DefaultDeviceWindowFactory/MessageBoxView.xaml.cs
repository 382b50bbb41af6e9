/*
 * Implements a modal message box window whose text, icon, buttons and result come from
 * MessageBoxViewModel, created through CreateMessageBox. Showing blocks until a button or the
 * window closes it. The view model's result then goes to the continuation, and afterwards the
 * onClosed callback receives this box.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Fdi.Frame;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    public partial class MessageBoxView : Window, IMessageBox
    {
        private readonly MessageBoxViewModel _viewModel;

        private readonly IntPtr _handle;

        private Action<IMessageBox> _onClosed;

        public static IMessageBox CreateMessageBox(string title, string message, MessageBoxImage icon, MessageBoxButton button, MessageBoxResult defaultResult, CultureInfo currentCulture, Action<IMessageBox> onClosed)
        {
            return new MessageBoxView(new MessageBoxViewModel(title, message, icon, button, defaultResult, currentCulture), onClosed);
        }

        private MessageBoxView(MessageBoxViewModel viewModel, Action<IMessageBox> onClosed)
        {
            this.DataContext = viewModel;
            this._viewModel = viewModel;
            this._onClosed = onClosed;
            InitializeComponent();

            // The handle exists before the window is shown, so IMessageBox.Handle is usable right
            // after construction.
            this._handle = new WindowInteropHelper(this).EnsureHandle();
        }

        IntPtr IMessageBox.Handle => this._handle;

        void IMessageBox.ShowDialog(Action<MessageBoxResult> continuation)
        {
            if (continuation == null)
            {
                continuation = (result) => { };
            }

            ShowDialog();

            continuation(this._viewModel.Result);
            // The field is cleared before onClosed runs, and that happens only after the
            // continuation has received the result.
            Action<IMessageBox> onClosed = this._onClosed;
            this._onClosed = null;
            onClosed(this);
        }

        private void MessageBoxButtonClick(object sender, RoutedEventArgs e)
        {
            // Each button's DataContext is its view-model entry. Executing its command records
            // AssociatedResult as the result, and only then is the window closed.
            var button = (MessageBoxViewModel.MessageBoxButton)(((Button)sender).DataContext);
            button.Command.Execute(button.AssociatedResult);
            Close();
        }
    }
}
