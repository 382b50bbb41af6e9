namespace ZenbeFen.DtmManager.Interfaces.Services
{
    /// <summary>
    /// Unknown is zero and so is the default value.
    /// </summary>
    public enum TriState
    {
        Unknown = 0,
        Allow,
        Deny,

        // Names the conflict questions and the import view use: unanswered, yes, no.
        Empty = Unknown,
        None = Unknown,
        NotSelected = Unknown,
        True = Allow,
        Selected = Allow,
        False = Deny,
        Neither = Deny
    }
}
