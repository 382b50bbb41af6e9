/*
 * Attached properties that let a PasswordBox password be bound as a SecureString. Setting Attach
 * to true subscribes to the box's PasswordChanged event, which copies SecurePassword into the
 * Password property. A Password change that comes from elsewhere is pushed back into the box
 * through its non-public SetSecurePassword method. The private IsUpdating flag marks changes that
 * originate in the box itself, so they are not written back into it.
 */
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace ZenbeFen.DtmManager.Environment.AttachedProperties
{
	public static class PasswordBoxProperties
	{
		public static readonly DependencyProperty PasswordProperty =
			DependencyProperty.RegisterAttached( "Password",
				typeof( SecureString ), typeof( PasswordBoxProperties ),
				new FrameworkPropertyMetadata( null, OnPasswordPropertyChanged ) );

		public static readonly DependencyProperty AttachProperty =
			DependencyProperty.RegisterAttached( "Attach", typeof( bool ), typeof( PasswordBoxProperties ), new PropertyMetadata( false, Attach ) );

		private static readonly DependencyProperty IsUpdatingProperty =
			DependencyProperty.RegisterAttached( "IsUpdating", typeof( bool ), typeof( PasswordBoxProperties ) );

		public static void SetAttach( DependencyObject dp, bool value )
		{
			dp.SetValue( AttachProperty, value );
		}

		public static bool GetAttach( DependencyObject dp )
		{
			return ( bool )dp.GetValue( AttachProperty );
		}

		public static SecureString GetPassword( DependencyObject dp )
		{
			return ( SecureString )dp.GetValue( PasswordProperty );
		}

		public static void SetPassword( DependencyObject dp, SecureString value )
		{
			dp.SetValue( PasswordProperty, value );
		}

		private static bool GetIsUpdating( DependencyObject dp )
		{
			return ( bool )dp.GetValue( IsUpdatingProperty );
		}

		private static void SetIsUpdating( DependencyObject dp, bool value )
		{
			dp.SetValue( IsUpdatingProperty, value );
		}

		private static void OnPasswordPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			// The sender is assumed to be a PasswordBox. The handler is removed while the box is
			// updated, so setting its password doesn't raise PasswordChanged back into this
			// property, and it is then added again.
			var passwordBox	= sender as PasswordBox;
			passwordBox.PasswordChanged	-= PasswordChanged;

			// Only update password box if change is initiated from somewhere else
			if( !GetIsUpdating( passwordBox ) )
				SetSecurePassword( passwordBox, ( SecureString )e.NewValue );

			passwordBox.PasswordChanged	+= PasswordChanged;
		}

		private static void Attach( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var passwordBox = sender as PasswordBox;

			if( passwordBox == null )
				return;

			// Attach turning true subscribes to PasswordChanged, and turning false unsubscribes;
			// targets that aren't a PasswordBox are ignored.
			if( (bool)e.OldValue )
				passwordBox.PasswordChanged	-= PasswordChanged;

			if( (bool)e.NewValue )
				passwordBox.PasswordChanged	+= PasswordChanged;
		}

		private static void PasswordChanged( object sender, RoutedEventArgs e )
		{
			var passwordBox	= sender as PasswordBox;

			// IsUpdating is set around the write so that OnPasswordPropertyChanged sees the change
			// came from the box and doesn't write it back.
			SetIsUpdating( passwordBox, true );
			SetPassword( passwordBox, passwordBox.SecurePassword );
			SetIsUpdating( passwordBox, false );
		}

		private static void SetSecurePassword( PasswordBox passwordBox, SecureString secureString )
		{
			// The method is found by reflection as a non-public instance method taking a
			// SecureString; if none is found, the box is left unchanged.
			var method = passwordBox.GetType().GetMethod( "SetSecurePassword",
				BindingFlags.NonPublic | BindingFlags.Instance, null, new[] {typeof( SecureString )}, null );

			// No such method exists
			if( method == null )
				return;

			// Invoke the method
			method.Invoke( passwordBox, new object[] {secureString} );
		}
	}
}
