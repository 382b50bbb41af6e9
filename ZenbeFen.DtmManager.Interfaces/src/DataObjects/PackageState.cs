/*
 * Package states; the read-result names reuse the first values.
 */
namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
    public enum PackageState
    {
        Unknown,

        Valid,

        Invalid,

        Broken,

        InvalidStructure,

        // Results of reading a package.
        ValidNotImported = Valid,
        InvalidPackage = Invalid,
        NotAnEddPackage = InvalidStructure,
        ParseError = Broken,
        /// <summary>
        /// Set to 5, so Success is 6 and WithErrors is 7.
        /// </summary>
        UnknownArchiveError = 5,
        Success,
        WithErrors
    }
}
