namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines the view model of a static text of a layout (its text is the Label).
    /// </summary>
    public interface ITextViewModel : IContentViewModelBase
    {
    }
}
