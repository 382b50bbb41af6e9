namespace ZenbeFen.FdiDtm.Common.Extensions
{
    /// <summary>
    /// Provides extension methods for working with datasets.
    /// </summary>
    public static class EddGuidExtensions
    {
        /// <summary>
        /// Both overloads wrap the EddGuid constructor; the second first builds a plain EddGuid,
        /// then tags it with a type.
        /// </summary>
        public static EddGuid ToEddGuid(this string eddGuid) => new EddGuid(eddGuid);

        public static EddGuid ToEddGuid(this string eddGuid, EddGuidType eddGuidType) =>
            new EddGuid(eddGuid.ToEddGuid(), eddGuidType);
    }
}
