using Fdi.Ui.DataModel;

namespace Fdi.Ui.Presentation
{
    /// <summary>
    /// Defines the action type.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// A call to a method that the user explicitly selected to call. This type of method call is
        /// typically made from a user layout item.
        /// </summary>
        UserAction,

        /// <summary>
        /// A call to a method that was implictly invoked by the UID framework when some other activity
        /// occurred. This type of method call is typically made from a process, such as:
        ///     - initializing a menu
        ///     - properties the user has changed
        ///     - uninitialzing a menu.
        /// </summary>
        ImplicitAction,

        /// <summary>
        /// The name the DTM's window factory uses for <see cref="ImplicitAction"/>: actions the
        /// framework runs by itself (such as exit actions while a window closes) are not cancelled
        /// like the user's own.
        /// </summary>
        Read = ImplicitAction,
    }
}
