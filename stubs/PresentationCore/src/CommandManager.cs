// Stands in for WPF's PresentationCore (System.Windows.Input) under Mono: CommandManager's requery of command states.
namespace System.Windows.Input
{
    public static class CommandManager
    {
        /// <summary>Asks the command sources to requery their commands; under Mono there are none (no WPF) to ask.</summary>
        public static void InvalidateRequerySuggested()
        {
        }
    }
}
