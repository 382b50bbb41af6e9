/*
 * Lets the user switch one password field between masked entry and plain text. The
 * IsPasswordVisible dependency property drives the switch: setting it to true copies the
 * PasswordBox content into the TextBox, and setting it to false copies the text back and clears
 * the TextBox. Each switch queues keyboard focus onto whichever control is now active. Two mouse
 * handlers set that property and swap the eye button's style to match.
 */
using ZenbeFen.DtmManager.View.Styles;
using ZenbeFen.DtmManager.View.ViewModels.Login;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZenbeFen.DtmManager.View.Views.Login
{
    internal partial class EnterPasswordView : UserControl
    {
        public EnterPasswordView(EnterPasswordViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // The eye style matches the initial IsPasswordVisible value of false, the masked
            // state.
            ShowPasswordButton.Style = MainStyles.GetResource<Style>("EyeButtonStyle");
            IsVisibleChanged += EnterPasswordView_IsVisibleChanged;
        }

        public static DependencyProperty IsPasswordVisibleProperty =
            DependencyProperty.Register("IsPasswordVisible", typeof(bool), typeof(EnterPasswordView), new PropertyMetadata(OnIsPasswordVisibleChanged));

        public bool IsPasswordVisible
        {
            get { return (bool)GetValue(IsPasswordVisibleProperty); }
            set { SetValue(IsPasswordVisibleProperty, value); }
        }

        /// <summary>
        /// Property-changed callback. It does nothing if the owner is not an EnterPasswordView.
        /// </summary>
        private static void OnIsPasswordVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is EnterPasswordView r))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                r.ShowPassword();
            }
            else
            {
                r.HidePassword();
            }
        }

        /// <summary>
        /// Runs whenever visibility flips, hiding as well as showing. Focus is queued on the
        /// dispatcher at Input priority rather than set at once, so the request runs after the
        /// visibility change has been processed.
        /// </summary>
        private void EnterPasswordView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox.Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                new ThreadStart(delegate
                {
                    Keyboard.Focus(PasswordBox);
                }));
        }

        private void ShowPassword()
        {
            // The plain-text copy exists only while the password is shown.
            TextBox.Text = PasswordBox.Password;
            TextBox.Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                new ThreadStart(delegate
                {
                    Keyboard.Focus(TextBox);
                }));
        }

        private void HidePassword()
        {
            // The text must be copied back before the TextBox is cleared, or any edits made while
            // the password was visible are lost.
            PasswordBox.Password = TextBox.Text;
            TextBox.Text = string.Empty;
            PasswordBox.Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                new ThreadStart(delegate
                {
                    Keyboard.Focus(PasswordBox);
                }));
        }

        private void DisplayPassword(object sender, MouseEventArgs e)
        {
            // This goes through the dependency property, so OnIsPasswordVisibleChanged does the
            // actual swap.
            IsPasswordVisible = true;
            var style = MainStyles.GetResource<Style>("ClosedEyeButtonStyle");
            ShowPasswordButton.Style = style;
        }

        private void HidePassword(object sender, MouseEventArgs e)
        {
            IsPasswordVisible = false;
            var style = MainStyles.GetResource<Style>("EyeButtonStyle");
            ShowPasswordButton.Style = style;
        }
    }
}
