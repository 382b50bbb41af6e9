namespace Fdi.Ui.DataModel
{
    /// <summary>
    /// A separator between layout items (UID separator element); the layout views render it as a column break.
    /// The UID data model of Fdi.Ui does not list it among a menu's items, so none arrives until it does.
    /// </summary>
    public partial class SeparatorT
    {
    }
}
