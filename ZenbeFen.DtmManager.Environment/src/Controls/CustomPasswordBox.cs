using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace ZenbeFen.DtmManager.Environment.Controls
{
    /// <summary>
    /// A password box whose password (a SecureString) can be bound: each edit sets Password to a copy of the typed
    /// text; setting Password to an empty or null value clears the box.
    /// </summary>
    public class CustomPasswordBox : UserControl
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(SecureString), typeof(CustomPasswordBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        private readonly PasswordBox _Box = new PasswordBox();
        private bool _Updating;

        public CustomPasswordBox()
        {
            Content = _Box;
            Focusable = true;
            _Box.PasswordChanged += (s, e) =>
            {
                _Updating = true;
                Password = _Box.SecurePassword.Copy();
                _Updating = false;
            };
            GotFocus += (s, e) => { if (!_Box.IsFocused) _Box.Focus(); };
        }

        public SecureString Password
        {
            get => (SecureString)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (CustomPasswordBox)d;
            if (box._Updating) return;
            if (e.NewValue is SecureString password && password.Length > 0) return;
            box._Box.Clear();
        }
    }
}
