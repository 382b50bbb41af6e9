namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
    /// <summary>
    /// Stored as int in Document.DocumentSource. Unknown is 0, the default for an unset field.
    /// </summary>
    public enum DocumentSource
    {
        Unknown,
        Documents,
        CommunicationProfileSupportFiles,
        Images,
        ManufacturerImage
    }
}
