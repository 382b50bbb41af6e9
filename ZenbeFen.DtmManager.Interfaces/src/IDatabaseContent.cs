namespace ZenbeFen.DtmManager.Interfaces
{
    /// <summary>
    /// Marks the content a migration step reads from a database and hands on to the next step.
    /// </summary>
    public interface IDatabaseContent
    {
    }
}
