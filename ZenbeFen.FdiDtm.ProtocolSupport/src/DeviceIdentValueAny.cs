namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using Fdt;
    using Fdt.Dtm;

    /// <summary>
    /// Provides device values that are always matching.
    /// </summary>
    public static class DeviceIdentValueAny
    {
        /// <summary>
        /// device value that is always matching.
        /// </summary>
        public static readonly DeviceIdentValue<int?> Int = new DeviceIdentValue<int?>
        {
            RegularExpressions = new FdtList<RegularExpression>(new RegularExpression(".*"))
        };

        /// <summary>
        /// device value that is always matching.
        /// </summary>
        public static readonly DeviceIdentValue<string> String = new DeviceIdentValue<string>
        {
            RegularExpressions = new FdtList<RegularExpression>(new RegularExpression(".*"))
        };

        /// <summary>
        /// device value that is always matching.
        /// </summary>
        public static readonly DeviceIdentValue<ushort?> UInt16 = new DeviceIdentValue<ushort?>
        {
            RegularExpressions = new FdtList<RegularExpression>(new RegularExpression(".*"))
        };

        /// <summary>
        /// device value that is always matching.
        /// </summary>
        public static readonly DeviceIdentValue<ushort> UShort = new DeviceIdentValue<ushort>
        {
            RegularExpressions = new FdtList<RegularExpression>(new RegularExpression(".*"))
        };

        /// <summary>
        /// device value that is always matching.
        /// </summary>
        public static readonly DeviceIdentValue<uint> UInt32 = new DeviceIdentValue<uint>
        {
            RegularExpressions = new FdtList<RegularExpression>(new RegularExpression(".*"))
        };
    }
}
