namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
    /// <summary>
    /// Values follow declaration order from 0, so insert new members only at the end.
    /// </summary>
    public enum DocumentType
    {
        PNG,
        BMP,
        PDF,
        TXT,
        GSD,
        XML,

        /// <summary>
        /// A file of another type.
        /// </summary>
        Other,

        /// <summary>
        /// A protocol support file.
        /// </summary>
        Support
    }
}
