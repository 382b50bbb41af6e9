/*
 * Moves focus to the attached element each time it becomes visible: it first makes the element the
 * focused element of its visual parent's scope, then gives it keyboard focus.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace ZenbeFen.DtmManager.Environment.Behaviors
{
	public class FocusOnVisibleBehavior : Behavior<FrameworkElement>
	{
		protected override void OnAttached()
		{
			AssociatedObject.IsVisibleChanged	+= OnIsVisibleChanged;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.IsVisibleChanged	-= OnIsVisibleChanged;
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!AssociatedObject.IsVisible)
				return;

			VisualTreeHelper.GetParent(AssociatedObject).SetValue(FocusManager.FocusedElementProperty, AssociatedObject);
			// Keyboard focus is queued at Input priority, so it runs after the current visibility
			// change has been processed.
			AssociatedObject.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Threading.ThreadStart(() =>
			{
				Keyboard.Focus(AssociatedObject);
			}));
		}
	}
}
