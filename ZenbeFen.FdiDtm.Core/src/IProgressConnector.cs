namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>Reports the progress of a running DTM operation to whoever started it.</summary>
    public interface IProgressConnector
    {
        void Update(int progressInPercent, string message);
    }
}
