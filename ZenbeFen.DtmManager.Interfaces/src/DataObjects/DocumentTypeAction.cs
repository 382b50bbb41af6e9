namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
    /// <summary>
    /// Matches the int stored in DocumentType.Action. NotVisible is 0.
    /// </summary>
    public enum DocumentTypeAction
    {
        NotVisible,
        IconOnly,
        ShowImage,
        ShowText,
        Execute,

        // Names the attachments view uses for the stored actions.
        EXECUTABLE = Execute,
        TEXT = ShowText,
        HANDLED_BY_WINDOWS = 5
    }
}
