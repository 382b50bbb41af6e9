// Own replacement for System.Windows.Interactivity.Behavior<T> (Blend SDK, not served on NuGet): the base of the
// behaviors in Behaviors/ (their element and the two overridable steps); nothing attaches them.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
