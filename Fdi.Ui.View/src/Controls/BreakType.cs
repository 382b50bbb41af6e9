namespace Fdi.Ui.View.Controls
{
    /// <summary>What a UidBreak forces in a panel: a new row or the next column.</summary>
    public enum BreakType
    {
        ColumnBreak,
        RowBreak
    }
}
