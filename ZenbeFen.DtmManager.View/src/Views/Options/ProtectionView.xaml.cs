/*
 * Options view for password protection. The password grid's enabled state is bound to
 * IsPasswordUsed, and the two custom password boxes are bound to Password and PasswordConfirmation
 * on the view model. Focus moves to the first box when the view becomes visible or the grid
 * becomes enabled, so the user can type immediately.
 */
using ZenbeFen.DtmManager.Environment.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Options;
using System.Windows;

namespace ZenbeFen.DtmManager.View.Views.Options
{
    internal partial class ProtectionView : DraggableUserControl
    {
        public ProtectionView(ProtectionViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            PasswordGrid.SetBinding(IsEnabledProperty, "IsPasswordUsed");
            PasswordBox1.SetBinding(CustomPasswordBox.PasswordProperty, "Password");
            PasswordBox2.SetBinding(CustomPasswordBox.PasswordProperty, "PasswordConfirmation");
            IsVisibleChanged += SettingsView_IsVisibleChanged;
            PasswordGrid.IsEnabledChanged += PasswordGrid_IsEnabledChanged;
        }

        private void PasswordGrid_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only enabling moves focus. Disabling leaves focus where it is.
            if ((bool)e.NewValue)
            {
                PasswordBox1.Focus();
            }
        }

        private void SettingsView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only showing the view moves focus. Hiding does nothing.
            if ((bool)e.NewValue)
            {
                PasswordBox1.Focus();
            }
        }
    }
}
