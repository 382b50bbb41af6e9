using System.Windows.Controls;

namespace ZenbeFen.DtmAdapter.UserInterface;

/// <summary>
/// Holds the element handed out of the GUI AppDomain; the function view is set as its content once the UI function is initialized.
/// </summary>
internal sealed class GuiAdapterHost
{
    public ContentControl AdapterView { get; } = new ContentControl();
}
