/*
 * Converts Profibus slave network data to and from a bus master configuration part held as an
 * uppercase hex string, and builds FDT channel-parameter XML for a single IO signal. Encoding
 * packs boolean flags into bytes and writes a fixed 28-byte header with big-endian 16-bit fields.
 * The user parameter bytes follow, then four blocks that each carry their own length prefix, and
 * the whole list is hex-encoded. Decoding reverses this with the same byte offsets and block
 * order, after checking the declared lengths. The channel XML relies on the "SxMyPz" channel id
 * parser and on the datatype-to-name mapping.
 */
namespace ZenbeFen.DtmAdapter.ProtocolProfibus
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using Fdt.Datatypes.Profibus;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.IO.Profibus;
    using Fdt.Dtm.Network.Profibus;
    using Fdt.Transformers;

    /// <summary>
    /// Private helpers below are shared by the encoder and the decoder, so any change to byte order
    /// or length prefixes must stay symmetric on both sides.
    /// </summary>
    internal static class ProtocolProviderProfibusExtensions
    {
        /// <summary>
        /// Each byte becomes two uppercase hex digits, looked up by nibble in the table; for
        /// example 0x3C yields "3C". An empty sequence yields an empty string.
        /// </summary>
        private static string ToBmcpString(this IEnumerable<byte> bytes)
        {
            StringBuilder s = new StringBuilder(bytes.Count() * 2);
            string table = "0123456789ABCDEF";
            foreach (byte b in bytes)
            {
                s.Append(table[b >> 4]);// high nibble
                s.Append(table[b & 0x0f]);// low nibble
            }

            return s.ToString();
        }

        /// <summary>
        /// Inverse of ToBmcpString: it reads two characters per byte, so "3C01" yields {0x3C,
        /// 0x01}. Convert.ToByte with base 16 accepts either letter case and throws FormatException
        /// on non-hex characters.
        /// </summary>
        private static byte[] ToBmcpBytes(string hexString)
        {
            if (string.IsNullOrEmpty(hexString))
            {
                throw new ArgumentException("Provided string is invalid. Empty string or null can't be converted.");
            }

            if (hexString.Length % 2 != 0)
            {
                throw new ArgumentException("Provided string is invalid. The number of chars has to be dividable by 2.");
            }

            int count = hexString.Length / 2;
            byte[] bytes = new byte[count];
            for (int i = 0; i < count; i++)
            {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// Adds the value of every pair whose flag is true onto initialValue, then truncates to a
        /// byte; for example (true,2),(false,4),(true,8) gives 10. Because the values are added
        /// rather than ORed, each value must be a distinct bit that is not already set in
        /// initialValue.
        /// </summary>
        private static byte FlagsToByteCustom(this IEnumerable<(bool, uint)> flags, uint initialValue = 0)
        {
            return (byte)flags.Aggregate<(bool, uint), uint>(initialValue, (acc, v) => v.Item1 ? acc + v.Item2 : acc);
        }

        /// <summary>
        /// Splits a 16-bit value into big-endian order, high byte first: 0x1234 becomes {0x12,
        /// 0x34}.
        /// </summary>
        private static byte[] ToByteSize(this ushort value)
        {
            return new byte[] { (byte)((value & 0xff00) >> 8), (byte)(value & 0x00ff) };
        }

        /// <summary>
        /// Reads a big-endian 16-bit value and requires exactly two bytes; callers get those bytes
        /// with Skip/Take, so a short input array also ends up here as an ArgumentException.
        /// </summary>
        private static ushort SizeFromBytes(this IEnumerable<byte> bytes)
        {
            byte[] byteArray = bytes.ToArray();
            if (byteArray.Length != 2)
            {
                throw new ArgumentException("Unexpected size length");
            }

            return (ushort)((byteArray[0] << 8) | byteArray[1]);
        }

        /// <summary>
        /// True when any bit of value is set in flags; callers pass single-bit masks.
        /// </summary>
        private static bool CheckFlag(this byte flags, uint value)
        {
            return (flags & value) > 0;
        }

        /// <summary>
        /// Prefixes the data with a 16-bit length that counts the two prefix bytes themselves: a
        /// 3-byte array becomes {0x00, 0x05, d0, d1, d2}, and null or empty becomes just {0x00,
        /// 0x02}.
        /// </summary>
        private static List<byte> ToSizedCollection(this byte[] existingCollection)
        {
            List<byte> list = new List<byte>();
            ushort size = (ushort)((existingCollection?.Length ?? 0) + 2);
            list.AddRange(ToByteSize(size));
            if (existingCollection != null && existingCollection.Any())
            {
                list.AddRange(existingCollection);
            }

            return list;
        }

        /// <summary>
        /// Reads one block written by ToSizedCollection that starts at position and returns its
        /// payload without the prefix. For the prefix 0x0005 it returns the next 3 bytes and sets
        /// nextPosition to position + 5. A prefix of 2 returns null, so an empty array round-trips
        /// as null. When position is not below maxLength it returns null and still advances
        /// nextPosition by 2.
        /// </summary>
        private static byte[] FromSizedCollection(this IEnumerable<byte> bytes, int position, ushort maxLength, out int nextPosition)
        {
            nextPosition = position + 2;
            if (maxLength > position)
            {
                int length = bytes.Skip(position).Take(2).SizeFromBytes() - 2;
                nextPosition = nextPosition + length;
                if (length != 0)
                {
                    return bytes.Skip(position + 2).Take(length).ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Null input gives an empty string instead of a header.
        /// </summary>
        internal static string ToBusMasterConfigurationPart(this ProfibusNetworkData networkData)
        {
            if (networkData is null)
            {
                return string.Empty;
            }

            // Total length including these two size bytes: 28 header bytes (dest[0]..dest[27])
            // plus 2 prefix bytes for each of the four length-prefixed blocks gives 36, and the
            // payload lengths are added to that. For example, 3 user parameter bytes, 2 CfgData
            // bytes and the other arrays null give 41. The cast to ushort truncates totals above
            // 65535.
            ushort size = (ushort)new List<byte[]>()
            {
                networkData.PrmDataUsrPrmData,
                networkData.CfgData,
                networkData.AddTabData,
                networkData.SlaveUserData,
                networkData.ExtPrmData,
            }.Aggregate(36, (acc, d) => d != null ? acc + d.Length : acc);

            // Bit 0 is never set here, and the decoder ignores it too.
            byte fdtSupportFlags = new[]
            {
                (networkData.SlaveFlagExtraAlarmSap, 2u),
                (networkData.SlaveFlagDpv1DataTypes, 4u),
                (networkData.SlaveFlagDpv1Slave, 8u),
                (networkData.SlaveFlagPublisherSupport, 16u),
                (networkData.SlaveFlagFailSafe, 32u),
            }.FlagsToByteCustom();

            byte fdtConfState = new[]
            {
                (networkData.SlaveFlagNaToAbort, 1u),
                (networkData.SlaveFlagIgnoreAutoClear, 2u),
            }.FlagsToByteCustom();

            // Counts dest[16] through dest[27] (12 bytes) plus the user parameter bytes that
            // follow them; the decoder uses this value to find where the length-prefixed blocks
            // start.
            ushort prmDataLen = (ushort)(networkData.PrmDataUsrPrmData != null ? networkData.PrmDataUsrPrmData.Length + 12 : 12);

            byte prmDataFlags = new[]
            {
                (networkData.PrmDataWdOn, 8u),
                (networkData.PrmDataFreezeMode, 16u),
                (networkData.PrmDataSyncMode, 32u),
                (networkData.PrmDataLockReq, 64u),
                (networkData.PrmDataUnlockReq, 128u),
            }.FlagsToByteCustom();

            byte prmDataFlags2 = new[]
            {
                (networkData.PrmDataWdBase1ms, 4u),
                (networkData.PrmDataFailSafe, 64u),
                (networkData.PrmDataDpv1Enable, 128u),
            }.FlagsToByteCustom();

            byte prmDataFlags3 = new[]
            {
                (networkData.PrmDataCheckCfgMode, 0x01u),
                (networkData.PrmDataUpdateAlarm, 0x04u),
                (networkData.PrmDataStatusAlarm, 0x08u),
                (networkData.PrmDataManufacturerSpecificAlarm, 0x010u),
                (networkData.PrmDataDiagnosticAlarm, 0x020u),
                (networkData.PrmDataProcessAlarm, 0x040u),
                (networkData.PrmDataPullPlugAlarm, 0x080u),
            }.FlagsToByteCustom();

            // The low three bits carry AlarmMode, masked so that its upper bits cannot collide
            // with the 0x08, 0x10 and 0x80 flags added on top.
            byte prmDataAlarmMode = new[]
            {
                (networkData.PrmDataBlockStructureRequired, 0x08u),
                (networkData.PrmDataIsochronModeRequired, 0x010u),
                (networkData.PrmDataPrmCmd, 0x080u),
            }.FlagsToByteCustom((uint)(networkData.AlarmMode & 0x07u));

            // Offsets in the trailing comments match the indices the decoder reads, so the order
            // of these Add calls is fixed.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(size.ToByteSize());// dest[0] + dest[1]
            bytes.Add(fdtSupportFlags);// dest[2]
            bytes.Add(0x00);// dest[3]
            bytes.Add(networkData.MaxDiagDataLen);// dest[4]
            bytes.Add(networkData.MaxAlarmLen);// dest[5]
            bytes.Add(networkData.MaxChannelDataLen);// dest[6]
            bytes.Add(networkData.DiagUpdateDelay);// dest[7]
            // The full AlarmMode byte is also written here, but the decoder takes AlarmMode only
            // from the low bits of dest[27].
            bytes.Add(networkData.AlarmMode);// dest[8]
            bytes.Add(fdtConfState);// dest[9]
            bytes.AddRange(networkData.C1ResponseTimeout.ToByteSize());// dest[10] + dest[11]
            bytes.Add(0x00);// dest[12]
            bytes.Add(0x00);// dest[13]
            bytes.Add(0x00);// dest[14]
            bytes.Add(0x00);// dest[15]
            bytes.AddRange(prmDataLen.ToByteSize());// dest[16] + dest[17]
            bytes.Add(prmDataFlags);// dest[18]
            bytes.Add(networkData.PrmDataWdFact1);// dest[19]
            bytes.Add(networkData.PrmDataWdFact2);// dest[20]
            bytes.Add(networkData.PrmDataMinTsdr);// dest[21]
            bytes.AddRange(networkData.PrmDataIdentNumber.ToByteSize());// dest[22] + dest[23]
            bytes.Add(networkData.PrmDataGroupIdent);// dest[24]
            bytes.Add(prmDataFlags2);// dest[25]
            bytes.Add(prmDataFlags3);// dest[26]
            bytes.Add(prmDataAlarmMode);// dest[27]
            // The user parameter bytes carry no prefix of their own; their length is known only
            // through prmDataLen at dest[16].
            if (networkData.PrmDataUsrPrmData != null && networkData.PrmDataUsrPrmData.Any())
            {
                bytes.AddRange(networkData.PrmDataUsrPrmData);
            }

            // The blocks are written in a fixed order (CfgData, AddTabData, SlaveUserData,
            // ExtPrmData), which the decoder reads back by position.
            bytes.AddRange(networkData.CfgData.ToSizedCollection());
            bytes.AddRange(networkData.AddTabData.ToSizedCollection());
            bytes.AddRange(networkData.SlaveUserData.ToSizedCollection());
            bytes.AddRange(networkData.ExtPrmData.ToSizedCollection());
            return bytes.ToBmcpString();
        }

        /// <summary>
        /// Parses a hex string produced by ToBusMasterConfigurationPart; it throws
        /// ArgumentException on a null, empty, odd-length or inconsistent string and
        /// FormatException on non-hex characters.
        /// </summary>
        internal static ProfibusNetworkData FromBusMasterConfigurationPart(this string busMasterConfigurationPart)
        {
            byte[] byteArray = ToBmcpBytes(busMasterConfigurationPart);
            ushort totalSize = byteArray.Take(2).SizeFromBytes();
            // The declared total must match the actual byte count, and at least 28 bytes are
            // needed because the header is read up to index 27.
            if (totalSize != byteArray.Length || totalSize < 28)
            {
                throw new ArgumentException("Unexpected length in BMCP");
            }

            ushort prmLength = byteArray.Skip(16).Take(2).SizeFromBytes();
            // prmLength covers the 12 bytes at index 16 onward plus the user data, so a total of
            // at least prmLength + 16 guarantees that the user parameter bytes lie inside the
            // array.
            if (prmLength < 12 || totalSize < prmLength + 16)
            {
                throw new ArgumentException("Unexpected Length of Prm_Data_Len in BMCP");
            }

            byte flags = byteArray[2];
            // dest[3] and dest[8] are not read back.
            byte flags2 = byteArray[9];
            byte prmFlags = byteArray[18];
            byte prmFlags2 = byteArray[25];
            byte prmFlags3 = byteArray[26];
            byte prmFlags4 = byteArray[27];
            byte[] prmData = byteArray.Skip(28).Take(prmLength - 12).ToArray();
            // Equal to 16 + prmLength: the first byte after the user parameter data, where the
            // CfgData block starts.
            int position = 28 + (prmLength - 12);
            // Each call passes back the position after its block. Once that position reaches
            // totalSize, the remaining blocks come back null, so a string without trailing blocks
            // still decodes.
            byte[] cfgData = byteArray.FromSizedCollection(position, totalSize, out position);
            byte[] dtConfData = byteArray.FromSizedCollection(position, totalSize, out position);
            byte[] slaveUserData = byteArray.FromSizedCollection(position, totalSize, out position);
            byte[] extraPrmData = byteArray.FromSizedCollection(position, totalSize, out position);
            return new ProfibusNetworkData()
            {
                SlaveFlagExtraAlarmSap = flags.CheckFlag(0x1 << 1),
                SlaveFlagDpv1DataTypes = flags.CheckFlag(0x1 << 2),
                SlaveFlagDpv1Slave = flags.CheckFlag(0x1 << 3),
                SlaveFlagPublisherSupport = flags.CheckFlag(0x1 << 4),
                SlaveFlagFailSafe = flags.CheckFlag(0x1 << 5),

                MaxDiagDataLen = byteArray[4],
                MaxAlarmLen = byteArray[5],
                MaxChannelDataLen = byteArray[6],
                DiagUpdateDelay = byteArray[7],

                SlaveFlagNaToAbort = flags2.CheckFlag(0x1 << 0),
                SlaveFlagIgnoreAutoClear = flags2.CheckFlag(0x1 << 1),
                C1ResponseTimeout = byteArray.Skip(10).Take(2).SizeFromBytes(),

                // dest[12] & dest[13] & dest[14] & dest[15] are reserved bytes which are ignored

                PrmDataWdOn = prmFlags.CheckFlag(0x1 << 3),
                PrmDataFreezeMode = prmFlags.CheckFlag(0x1 << 4),
                PrmDataSyncMode = prmFlags.CheckFlag(0x1 << 5),
                PrmDataLockReq = prmFlags.CheckFlag(0x1 << 6),
                PrmDataUnlockReq = prmFlags.CheckFlag(0x1 << 7),

                PrmDataWdFact1 = byteArray[19],
                PrmDataWdFact2 = byteArray[20],
                PrmDataMinTsdr = byteArray[21],
                PrmDataIdentNumber = byteArray.Skip(22).Take(2).SizeFromBytes(),
                PrmDataGroupIdent = byteArray[24],

                PrmDataWdBase1ms = prmFlags2.CheckFlag(0x1 << 2),
                PrmDataFailSafe = prmFlags2.CheckFlag(0x1 << 6),
                PrmDataDpv1Enable = prmFlags2.CheckFlag(0x1 << 7),

                PrmDataCheckCfgMode = prmFlags3.CheckFlag(0x01u),
                PrmDataUpdateAlarm = prmFlags3.CheckFlag(0x04u),
                PrmDataStatusAlarm = prmFlags3.CheckFlag(0x08u),
                PrmDataManufacturerSpecificAlarm = prmFlags3.CheckFlag(0x010u),
                PrmDataDiagnosticAlarm = prmFlags3.CheckFlag(0x020u),
                PrmDataProcessAlarm = prmFlags3.CheckFlag(0x040u),
                PrmDataPullPlugAlarm = prmFlags3.CheckFlag(0x080u),

                AlarmMode = (byte)(prmFlags4 & 0x07),
                PrmDataBlockStructureRequired = prmFlags4.CheckFlag(0x08u),
                PrmDataIsochronModeRequired = prmFlags4.CheckFlag(0x010u),
                PrmDataPrmCmd = prmFlags4.CheckFlag(0x080u),

                PrmDataUsrPrmData = prmData.Any() ? prmData : null,
                CfgData = cfgData,
                AddTabData = dtConfData,
                SlaveUserData = slaveUserData,
                ExtPrmData = extraPrmData,
            };
        }

        /// <summary>
        /// Maps the Profibus datatype enum to FDT attribute names. Any value without its own case,
        /// including values added to the enum later, becomes "dtmSpecific".
        /// </summary>
        internal static string ToFdtDataType(this ProfibusDatatypeInfo profibusDatatypeInfo)
        {
            string strDatatype;
            switch (profibusDatatypeInfo.Datatype)
            {
                case ProfibusDatatype.Byte:
                    strDatatype = "byte";
                    break;
                case ProfibusDatatype.Int:
                    strDatatype = "int";
                    break;
                case ProfibusDatatype.Unsigned:
                    strDatatype = "unsigned";
                    break;
                case ProfibusDatatype.Float:
                    strDatatype = "float";
                    break;
                case ProfibusDatatype.Double:
                    strDatatype = "double";
                    break;
                case ProfibusDatatype.Ascii:
                    strDatatype = "ascii";
                    break;
                case ProfibusDatatype.Binary:
                    strDatatype = "binary";
                    break;
                case ProfibusDatatype.Date:
                    strDatatype = "date";
                    break;
                case ProfibusDatatype.Time:
                    strDatatype = "time";
                    break;
                case ProfibusDatatype.DateAndTime:
                    strDatatype = "dateAndTime";
                    break;
                case ProfibusDatatype.Duration:
                    strDatatype = "duration";
                    break;
                default:
                    strDatatype = "dtmSpecific";
                    break;
            }

            return strDatatype;
        }

        /// <summary>
        /// Splitting "S1M2P3" on the three letters gives {"", "1", "2", "3"}; index 0 is empty
        /// because the id starts with 'S'. Any failure, such as a null id, too few segments or a
        /// non-numeric part, is rethrown as an ArgumentException that wraps the original exception.
        /// Segments beyond the fourth are ignored.
        /// </summary>
        internal static (int SlotId, int SubmoduleId, int ChannelIndex) FromChannelId(this string channelId)
        {
            try
            {
                // Channel Ids are of format "SxMyPz"
                string[] values = channelId.Split('S', 'M', 'P');
                int slotId = int.Parse(values[1]);
                int submoduleId = int.Parse(values[2]);
                int channelIndex = int.Parse(values[3]);
                return (slotId, submoduleId, channelIndex);
            }
            catch (Exception e)
            {
                throw new ArgumentException($"Failed to parse channelId. {channelId} is not a valid channelId", e);
            }
        }

        /// <summary>
        /// Builds an FDT document whose root holds an FDTChannelType with version information,
        /// followed by one FDTChannel with a DpAddress child. The channel id must parse with
        /// FromChannelId, otherwise ArgumentException propagates.
        /// </summary>
        internal static string CreateChannelParametersXml(this IOSignalInfo<Dpv1IOSignalInfo> channelData, IdentityInfo versionInfo)
        {
            (int slotId, int submoduleIndex, int channelIndex) = channelData.Id.FromChannelId();
            // The tag leaves out the submodule: for the id "S1M2P3" and the descriptor "Temp" it
            // is "S1P3 Temp", and the number attribute becomes "3".
            string genericName = $"S{slotId}P{channelIndex} {channelData.Descriptor}";
            string protectedByLock = channelData.IsLocked ? "1" : "0";
            Dpv1IOSignalInfo dpv1Info = channelData.ProtocolSpecificInfo;
            string strDatatype = dpv1Info.DatatypeInfo.ToFdtDataType();
            // The enum member name is lowercased, so the attribute value follows the enum's
            // naming.
            string signalType = channelData.SignalType.ToString().ToLower();

            // Channel elements use this schema namespace, while tag, id, dataType, signalType and
            // VersionInformation use the FDT namespace, declared on the root with the "fdt"
            // prefix.
            XNamespace fdtNamespace = "x-schema:FDTProfibusChannelParameterSchema.xml";
            XElement fdtRootElement = new XElement(
                fdtNamespace + "FDT",
                new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));

            XElement fdtChannelTypeElement = new XElement(fdtNamespace + "FDTChannelType");

            XElement fdtChannelElement = new XElement(
                fdtNamespace + "FDTChannel",
                new XAttribute(Fdt121Schema.NsFdt + "tag", genericName),
                new XAttribute(Fdt121Schema.NsFdt + "id", channelData.Id),
                new XAttribute("protectedByChannelAssignment", protectedByLock),
                new XAttribute("number", channelIndex.ToString()),
                new XAttribute(Fdt121Schema.NsFdt + "dataType", strDatatype),
                new XAttribute(Fdt121Schema.NsFdt + "signalType", signalType));

            // The order of the Add calls fixes the child order: FDTChannelType is placed before
            // FDTChannel.
            fdtRootElement.Add(fdtChannelTypeElement);
            fdtRootElement.Add(fdtChannelElement);

            XElement versionInformation = new XElement(
                Fdt121Schema.NsFdt + "VersionInformation",
                new XAttribute("name", versionInfo.Name),
                new XAttribute("vendor", versionInfo.Vendor),
                new XAttribute("version", versionInfo.Version));

            fdtChannelTypeElement.Add(versionInformation);

            // Bit position and bit length come directly from the DPV1 signal info, and their
            // attribute text is formatted by XAttribute.
            XElement fdtDpAddress = new XElement(
                fdtNamespace + "DpAddress",
                new XAttribute("bitPosition", dpv1Info.BitPosition),
                new XAttribute("bitLength", dpv1Info.BitLength));

            fdtChannelElement.Add(fdtDpAddress);

            return fdtRootElement.ToString();
        }
    }
}
