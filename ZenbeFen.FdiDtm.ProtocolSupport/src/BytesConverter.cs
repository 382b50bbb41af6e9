/*
 * Reads the first two bytes of a buffer as a big-endian unsigned 16-bit value, so {0x12, 0x34}
 * gives 0x1234.
 */
using System;

namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    internal static class BytesConverter
    {
        public static UInt16 ToUShort(byte[] communicationData)
        {
            return (UInt16)((communicationData[0] << 8) | communicationData[1]);
        }
    }
}
