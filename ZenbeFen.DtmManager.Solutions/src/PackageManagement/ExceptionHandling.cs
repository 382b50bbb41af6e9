namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    /// <summary>
    /// Justifications of the code-analysis suppressions in this folder.
    /// </summary>
    internal static class ExceptionHandling
    {
        public const string TryParse = "A package that cannot be read is reported through its state, not thrown.";
    }
}
