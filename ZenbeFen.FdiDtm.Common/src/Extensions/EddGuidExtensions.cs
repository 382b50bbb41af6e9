namespace ZenbeFen.FdiDtm.Common.Extensions
{
    /// <summary>
    /// Provides extension methods for <see cref="String"/>.
    /// </summary>
    public static class EddGuidExtensions
    {
        /// <summary>
        /// Creates an <see cref="EddGuid"/> structure from the given guid string.
        /// </summary>
        /// <param name="eddGuid">The EDD guid string.</param>
        /// <returns>
        /// The generated <see cref="EddGuid"/>.
        /// </returns>
        public static EddGuid ToEddGuid(this string eddGuid)
        {
            return new EddGuid(eddGuid);
        }

        /// <summary>
        /// Converts the guid string to the DeviceType guid (which may be a copy of a Dataset format identifier).
        /// </summary>
        /// <param name="eddGuid">The EDD guid string.</param>
        /// <param name="eddGuidType">The type of the edd GUID.</param>
        /// <returns>
        /// The corresponding device type guid.
        /// </returns>
        public static EddGuid ToEddGuid(this string eddGuid, EddGuidType eddGuidType)
        {
            // Parses the string first, then wraps that result with the given type.
            return new EddGuid(eddGuid.ToEddGuid(), eddGuidType);
        }
    }
}
