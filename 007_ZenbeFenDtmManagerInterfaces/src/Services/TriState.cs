namespace ZenbeFen.DtmManager.Interfaces.Services
{
    /// <summary>
    /// Unknown is zero and so is the default value.
    /// </summary>
    public enum TriState
    {
        Unknown = 0,
        Allow,
        Deny
    }
}
