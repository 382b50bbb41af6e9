/*
 * Read-only view of a function's identity, display text and online flag.
 */
namespace ZenbeFen.FdiDtm.FunctionManagement
{
    public interface IDtmFunction
    {
        int Id { get; }
        string Label { get; }
        string ToolTip { get; }
        bool IsOnline { get; }
        string EntityName { get; }
    }
}
