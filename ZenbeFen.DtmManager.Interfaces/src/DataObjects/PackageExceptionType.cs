namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
    using System;

    /// <summary>
    /// Bits of PackageException.ExceptionType: the checks a listed package is excused from.
    /// </summary>
    [Flags]
    public enum PackageExceptionType
    {
        None = 0,

        /// <summary>
        /// The package may lack device revisions.
        /// </summary>
        MissingDeviceRevision = 1
    }
}
