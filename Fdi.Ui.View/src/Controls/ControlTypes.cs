namespace Fdi.Ui.View.Controls
{
    /// <summary>
    /// The kind of a control placed in a panel cell, as far as its width is concerned: a group is
    /// as wide as its content panel plus its frame; every other control is as wide as its parts.
    /// </summary>
    public enum ControlTypes
    {
        Control,
        Group
    }
}
