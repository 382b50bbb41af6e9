namespace ZenbeFen.DtmAdapter.UserInterface;

/// <summary>
/// The view of the hosted UI function; the container builds it with the <see cref="GuiFunctionAdapterViewModel"/> as DataContext.
/// </summary>
internal sealed class GuiFunctionAdapterView : GuiAdapterView
{
}
