namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    /// <summary>
    /// Waiting is the default value, so a fresh entry shows as waiting.
    /// </summary>
    public enum ImportPackageImage
    {
        Waiting,
        Warning,
        Failed,
        Canceled,
        Success,

        /// <summary>
        /// No image: the import of the package has not shown a result.
        /// </summary>
        None,
    }
}
