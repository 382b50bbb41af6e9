/*
 * Shell window that can reveal its BulletHole element and show an exception's message in it.
 */
using System;
using System.Windows;

namespace ZenbeFen.DtmManager.Application.Views {
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Window {
        public ShellView() {
            InitializeComponent();
        }

        /// <summary>
        /// A null exception leaves the label text null.
        /// </summary>
        public void ShowBulletHole(Exception exception) {
            BulletHole.Visibility = Visibility.Visible;
            BulletHoleLabel.Text = exception?.Message;
        }
    }
}
