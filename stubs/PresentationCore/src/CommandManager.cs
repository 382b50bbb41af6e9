// Stands in for WPF's PresentationCore (System.Windows.Input) under Mono: CommandManager's requery of command states.
namespace System.Windows.Input
{
    public static class CommandManager
    {
        /// <summary>Raised when command sources should ask their commands again whether they can execute.</summary>
        public static event EventHandler RequerySuggested;

        /// <summary>Asks the command sources to requery their commands (raises <see cref="RequerySuggested"/>).</summary>
        public static void InvalidateRequerySuggested()
        {
            RequerySuggested?.Invoke(null, EventArgs.Empty);
        }
    }
}
