namespace ZenbeFen.DtmManager.Interfaces.DataBaseStructure
{
    /// <summary>
    /// Marks a type that a query maps its result rows into.
    /// </summary>
    public interface IQueryResult
    {
    }
}
