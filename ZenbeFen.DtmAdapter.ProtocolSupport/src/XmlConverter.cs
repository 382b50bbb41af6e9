/*
 * Converts DeviceSupportLevel values into the lowerCamelCase strings used as XML values, through
 * an extension method.
 */
using System;

using Fdt.Dtm;

namespace ZenbeFen.DtmAdapter.ProtocolSupport
{
    public static class XmlConverter
    {
        #region snippet method-ToXml
        /// <summary>
        /// Each of the five named enum members maps to its own string; any other value, such as an
        /// undefined integer cast to the enum, throws ArgumentOutOfRangeException carrying that
        /// value.
        /// </summary>
        public static string ToXml(this DeviceSupportLevel deviceSupportLevel)
        {
            switch (deviceSupportLevel)
            {
                case DeviceSupportLevel.GenericSupport:
                    return "genericSupport";
                case DeviceSupportLevel.ProfileSupport:
                    return "profileSupport";
                case DeviceSupportLevel.BlockspecificProfileSupport:
                    return "blockspecificProfileSupport";
                case DeviceSupportLevel.SpecificSupport:
                    return "specificSupport";
                case DeviceSupportLevel.IdentSupport:
                    return "identSupport";
                default:
                    throw new ArgumentOutOfRangeException("deviceSupportLevel", deviceSupportLevel, null);

            }
        }
        #endregion

    }
}
