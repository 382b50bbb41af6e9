/*
 * Turns one GSD Module block into a Module. The header line gives the name and the config octets,
 * and the lines up to EndModule give the module ID and its keyword properties. ParseModuleConfig
 * decodes the config octets into input and output signals. It handles the one-octet compact form
 * itself; for the extended form it reads the length octets and passes the type octets to
 * AddModuleConfigSignals. That helper uses GetModuleConfigDataType to map each type octet to a
 * datatype and byte length, then splits the block length into signals. The StreamReader is shared
 * with the caller and is left just after the last line read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using Fdt.Datatypes.Profibus;
using ZenbeFen.FdiDtm.Common.Extensions;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    internal static class ModuleParser
    {
        /// <summary>
        /// Expects line to be the Module header. The name is taken between the first two double
        /// quotes after the first '=', and the rest is treated as comma-separated hex bytes. It
        /// then reads lines until the EndModule line or the end of the stream; a line read as the
        /// stream runs out ends the loop without being handled.
        /// </summary>
        public static Module Parse(string line, StreamReader reader)
        {
            Module module = new Module();
            // Module = "Some name" 0, 16#20, 16#20

            int firstEqualSignIndex = line.IndexOf('=');
            string afterEqualSign = line.Substring(firstEqualSignIndex + 1, line.Length - firstEqualSignIndex - 1).Trim();

            int firstQuoteMarkIndex = afterEqualSign.IndexOf('"');
            int secondQuoteMarkIndex = afterEqualSign.IndexOf('"', firstQuoteMarkIndex + 1);
            module.Name = afterEqualSign.Substring(firstQuoteMarkIndex + 1, secondQuoteMarkIndex - firstQuoteMarkIndex - 1);

            string[] configHexOctets = afterEqualSign.Substring(secondQuoteMarkIndex + 1, afterEqualSign.Length - secondQuoteMarkIndex - 1).Split(',');
            foreach (string configHexOctet in configHexOctets)
            {
                string normalized = configHexOctet.Trim();
                if (normalized.StartsWith("0x"))
                {
                    normalized = normalized.Substring(2); // Remove leading 0x
                }
                module.ConfigHexOctets.Add(normalized);
            }

            // byte.Parse with HexNumber throws for a token that is not hex or is above FF. A
            // header with nothing after the name yields one empty token and fails the same way.
            // The text form stays in ConfigHexOctets next to the bytes.
            module.ConfigOctets = module.ConfigHexOctets.Select(b => byte.Parse(b, NumberStyles.HexNumber)).ToArray();
            // Signals are derived before the body is read, so an inconsistent config throws before
            // any further line is consumed.
            ParseModuleConfig(module.ConfigOctets, module.InputSignals, module.OutputSignals);

            // Stays false until the first body line has been taken as the module ID.
            bool readUnitParameters = false;
            while (true)
            {
                line = Parser.NormalizeLine(reader.ReadLine());
                if (reader.EndOfStream || line.EqualIgnoreCase("EndModule"))
                    break;
                // Skipped lines never count as the ID line, so the ID is the first line that gets
                // past these checks.
                if (Parser.IsCommentLine(line) || Parser.IsHandlingMultiLineParameters(line, out line))
                    continue;
                if (!readUnitParameters)
                {
                    // The first parameter is the ID
                    readUnitParameters = true;
                    // int.Parse throws if this line is not a plain integer.
                    module.ID = int.Parse(line);
                }
                else
                {
                    GsdPropertyInfo propertyInfo = GsdPropertyInfo.GetGsdPropertyInfo(line);
                    // The first two branches test the parsed keyword with StartsWith and the last
                    // two test the raw line, so a keyword followed by more text still matches. Any
                    // other keyword aborts the whole parse with ArgumentException.
                    if (propertyInfo.Keyword.StartsWith(Module.Keywords.Info_Text))
                    {
                        module.Info_Text = propertyInfo.Value;
                    }
                    else if (propertyInfo.Keyword.StartsWith(Module.Keywords.Ext_Module_Prm_Data_Len))
                    {
                        // byte.Parse limits the declared length to 0..255 and throws outside that
                        // range.
                        module.Ext_Module_Prm_Data_Len = byte.Parse(propertyInfo.Value);
                    }
                    else if (line.StartsWith(Module.Keywords.Ext_User_Prm_Data_Ref))
                    {
                        // propertyInfo.Offset must hold a decimal number, or int.Parse throws.
                        int offset = int.Parse(propertyInfo.Offset);
                        int reference = int.Parse(propertyInfo.Value);
                        AddExtUserParamData(module, new ExtUserParamDataRef(offset, reference));
                    }
                    else if (line.StartsWith(Module.Keywords.Ext_User_Prm_Data_Const))
                    {
                        int offset = int.Parse(propertyInfo.Offset);
                        byte[] value = Parser.ParseByteArrayProperty(propertyInfo.Value);
                        AddExtUserParamData(module, new ExtUserParamDataConst(offset, value));
                    }
                    else
                    {
                        // Unknown keyword
                        throw new ArgumentException("Unknown keyword in line " + line);
                    }
                }
            }
            return module;
        }

        /// <summary>
        /// Follows the same rule as GsdDocument.AddExtUserParamData, but on the module's own list.
        /// An entry whose Offset already exists is replaced in place, so the later line in the
        /// block wins.
        /// </summary>
        private static void AddExtUserParamData(Module module, IExtUserParamData param)
        {
            int foundAt = module.Ext_User_Prm_Data.FindIndex(p => p.Offset == param.Offset);
            if (foundAt != -1)
            {
                module.Ext_User_Prm_Data[foundAt] = param;
            }
            else
            {
                module.Ext_User_Prm_Data.Add(param);
            }
        }

        /// <summary>
        /// Throws on a null or empty array. If bit 4 or bit 5 of the first octet is set, the
        /// compact form is used. Otherwise the first octet is a header: bit 7 announces an output
        /// length octet, bit 6 an input length octet, and the low nibble counts the type octets
        /// that follow. The total must then match the array length exactly.
        /// </summary>
        private static void ParseModuleConfig(byte[] moduleConfigOctets, System.Collections.Generic.List<ProfibusDatatypeInfo> inputSignals, System.Collections.Generic.List<ProfibusDatatypeInfo> outputSignals)
        {
            if (moduleConfigOctets == null || moduleConfigOctets.Length == 0)
            {
                throw new ArgumentException("GSD module config is empty");
            }

            int moduleConfigPos = 0;
            // First byte determines the format
            byte moduleConfigCode = moduleConfigOctets[0];

            // Either bit 4 (input) or bit 5 (output) is enough to take this branch; when both are
            // set, the same signal layout goes to both lists.
            if ((moduleConfigCode & 0x30) != 0)
            {
                // When Bit 4 and Bit 5 is set then the compact format is in use
                moduleConfigPos = 1;
                // The signal count is the low nibble plus one. For example, 0x13 gives four
                // one-byte input signals, and 0x73 gives four two-byte signals for both input and
                // output.
                int setSpecial_Identifier_Format = (moduleConfigCode & 0x0f) + 1;
                bool input = (moduleConfigCode & 0x10) != 0;
                bool output = (moduleConfigCode & 0x20) != 0;
                bool lenIsInWords = (moduleConfigCode & 0x40) != 0; // Each of the input/output blocks has a length of 2 bytes

                // The compact form allows no further octets, so the array must be exactly one byte
                // long.
                if (moduleConfigPos != moduleConfigOctets.Length)
                    throw new ArgumentException("GSD module config is inconsistent");

                // In Compact Format only a Byte, Short or Word per Compact element possible
                IEnumerable<ProfibusDatatypeInfo> signals = CreateCompactFormatSpecialCaseSignals(moduleConfigCode);
                // The fallback uses a lazy Select, so each AddRange below enumerates it anew and
                // input and output get separate signal objects.
                if (signals == null)
                {
                    signals = Enumerable.Range(0, setSpecial_Identifier_Format).Select(i => new ProfibusDatatypeInfo { Datatype = ProfibusDatatype.Short, ByteLength = lenIsInWords ? (uint)2 : (uint)1 });
                }

                if (input)
                    inputSignals.AddRange(signals);
                if (output)
                    outputSignals.AddRange(signals);
            }
            else
            {
                // The extended form is laid out as the header, then the output length octet if bit
                // 7 is set, then the input length octet if bit 6 is set, then configLen type
                // octets. Example: 0xC2 0x41 0x03 0x05 0x06 expects 1 + 1 + 1 + 2 = 5 octets,
                // which matches.
                moduleConfigPos = 1;
                int configLen = moduleConfigCode & 0x0F;
                bool inputConfigPresent = (moduleConfigCode & 0x40) != 0;
                bool outputConfigPresent = (moduleConfigCode & 0x80) != 0;

                // If the input is present, it has one extra byte
                if (inputConfigPresent)
                    moduleConfigPos++;

                // If the output is present, it has one extra byte
                if (outputConfigPresent)
                    moduleConfigPos++;

                moduleConfigPos += configLen;

                if (moduleConfigPos != moduleConfigOctets.Length)
                    throw new ArgumentException("GSD module config is inconsistent");


                // Starts at the first length octet; after the length octets it points at the first
                // type octet and is shared by both signal calls.
                int configPos = 1;

                int outputLen = 0;
                int inputLen = 0;

                if (outputConfigPresent)
                {
                    byte bout = moduleConfigOctets[configPos++];
                    // The length is the low six bits plus one, doubled when bit 6 marks word
                    // units. In the example, 0x41 gives (1 + 1) * 2 = 4 output bytes and 0x03
                    // gives 4 input bytes.
                    outputLen = (bout & 0x3F) + 1;
                    if ((bout & 0x40) != 0)
                        outputLen *= 2;
                }

                if (inputConfigPresent)
                {
                    byte bin = moduleConfigOctets[configPos++];
                    inputLen = (bin & 0x3F) + 1;
                    if ((bin & 0x40) != 0)
                        inputLen *= 2;
                }

                // Output signals are taken first, and input signals continue from wherever the
                // output call stopped, so both use the one run of type octets. In the example,
                // output consumes 0x05 (1 byte) and 0x06 (2 bytes), then pads the last byte with a
                // one-byte Short. Input then finds no type octets left and becomes a single
                // four-byte Short.
                if (outputConfigPresent)
                {
                    AddModuleConfigSignals(outputSignals, outputLen, moduleConfigOctets, ref configPos);
                }

                if (inputConfigPresent)
                {
                    AddModuleConfigSignals(inputSignals, inputLen, moduleConfigOctets, ref configPos);
                }
            }
        }

        /// <summary>
        /// Returns a fixed Long of 4 bytes plus a Short of 1 byte for the header 0x94, and null for
        /// every other header, in which case the caller builds the generic compact layout. 0x94 has
        /// only the input bit set, so this layout goes to the input list alone.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ProfibusDatatypeInfo> CreateCompactFormatSpecialCaseSignals(byte moduleConfigCode)
        {
            System.Collections.Generic.IEnumerable<ProfibusDatatypeInfo> signals = null;

            // When exactly 0x94 0x01/41 the padding byte must be ignored (compatibility issue)
            if (moduleConfigCode == 0x94)
            {
                signals = new System.Collections.Generic.List<ProfibusDatatypeInfo> { new ProfibusDatatypeInfo { Datatype = ProfibusDatatype.Long, ByteLength = 4 }, new ProfibusDatatypeInfo { Datatype = ProfibusDatatype.Short, ByteLength = 1 } };
            }

            return signals;
        }

        /// <summary>
        /// Consumes type octets from moduleConfigPos until ioDataLength bytes are covered or the
        /// array ends, and advances moduleConfigPos for the caller. Unknown codes are skipped
        /// without adding a signal. A code with length 0 takes all remaining bytes. A code longer
        /// than what remains becomes a Short of the remaining length and is left unconsumed, so the
        /// next block starts with it. Example: with 4 bytes left, code 0x07 (4 bytes) fits exactly;
        /// with 2 left, the same code adds a 2-byte Short and is read again by the input call.
        /// </summary>
        private static void AddModuleConfigSignals(System.Collections.Generic.List<ProfibusDatatypeInfo> signals, int ioDataLength, byte[] moduleConfigOctets, ref int moduleConfigPos)
        {
            int remainingDataOfIoBlock = ioDataLength;

            while (moduleConfigPos < moduleConfigOctets.Length)
            {
                if (GetModuleConfigDataType(moduleConfigOctets[moduleConfigPos++], out ProfibusDatatype dataType, out int byteLength))
                {
                    if (byteLength == 0)
                    {
                        byteLength = remainingDataOfIoBlock;
                    }

                    if (remainingDataOfIoBlock < byteLength)
                    {
                        // The last signal left over is awlays of kind dunsigned8.
                        --moduleConfigPos;
                        byteLength = remainingDataOfIoBlock;
                        signals.Add(new ProfibusDatatypeInfo { Datatype = ProfibusDatatype.Short, ByteLength = (uint)byteLength });
                    }
                    else
                    {
                        signals.Add(new ProfibusDatatypeInfo { Datatype = dataType, ByteLength = (uint)byteLength });
                    }

                    remainingDataOfIoBlock -= byteLength;

                    if (remainingDataOfIoBlock < 0)
                    {
                        var signal = signals.Last();
                        signal.ByteLength += (uint)remainingDataOfIoBlock;
                    }

                    // Stops as soon as the block is filled, leaving any later type octets for the
                    // next call.
                    if (remainingDataOfIoBlock == 0)
                        break;
                }
            }

            // If this is not true, then the GSD file is inconsistent, use a ASCII section for the data
            if (remainingDataOfIoBlock > 0)
            {
                // Bytes not covered by type octets become one trailing Short of that length.
                signals.Add(new ProfibusDatatypeInfo { Datatype = ProfibusDatatype.Short, ByteLength = (uint)remainingDataOfIoBlock });
            }
        }

        /// <summary>
        /// Maps a type octet to a datatype and byte length and returns true for the listed codes.
        /// For any other code it returns false with OctetString and 0, which AddModuleConfigSignals
        /// skips. A byteLength of 0, as for 0x09 and 0x0a, tells that helper to use all bytes still
        /// left in the block.
        /// </summary>
        private static bool GetModuleConfigDataType(byte code, out ProfibusDatatype dataType, out int byteLength)
        {
            bool isDefined = true;
            switch (code)
            {
                case 0x01:
                    dataType = ProfibusDatatype.OctetString;
                    byteLength = 1;
                    break;
                case 0x02:
                    dataType = ProfibusDatatype.UnsignedInteger8;
                    byteLength = 1;
                    break;
                case 0x03:
                    dataType = ProfibusDatatype.UnsignedInteger8;
                    byteLength = 2;
                    break;
                case 0x04:
                    dataType = ProfibusDatatype.UnsignedInteger8;
                    byteLength = 4;
                    break;

                case 0x05:
                    dataType = ProfibusDatatype.Short;
                    byteLength = 1;
                    break;
                case 0x06:
                    dataType = ProfibusDatatype.Short;
                    byteLength = 2;
                    break;
                case 0x07:
                    dataType = ProfibusDatatype.Short;
                    byteLength = 4;
                    break;

                case 0x08:
                    dataType = ProfibusDatatype.Long;
                    byteLength = 4;
                    break;

                case 0x09:
                    dataType = ProfibusDatatype.VisibleString;
                    byteLength = 0;
                    break;

                case 0x0a:
                    dataType = ProfibusDatatype.BitString;
                    byteLength = 0;
                    break;

                case 0x0b:
                    dataType = ProfibusDatatype.Date;
                    byteLength = 7;
                    break;
                case 0x0c:
                    dataType =ProfibusDatatype.UnsignedInteger16;
                    byteLength = 4;
                    break;
                case 0x0d:
                    dataType =ProfibusDatatype.UnsignedInteger32;
                    byteLength = 4;
                    break;
                case 0x0e:
                    dataType = ProfibusDatatype.UnsignedInteger16;
                    byteLength = 6;
                    break;
                case 0x0f:
                    dataType = ProfibusDatatype.UnsignedInteger32;
                    byteLength = 6;
                    break;

                case 0x32:
                    dataType = ProfibusDatatype.Date;
                    byteLength = 7;
                    break;
                case 0x34:
                    dataType = ProfibusDatatype.UnsignedInteger16;
                    byteLength = 4;
                    break;
                case 0x35:
                    dataType = ProfibusDatatype.UnsignedInteger32;
                    byteLength = 6;
                    break;
                case 0x36:
                    dataType = ProfibusDatatype.UnsignedInteger32;
                    byteLength = 4;
                    break;
                case 0x37:
                    dataType = ProfibusDatatype.Integer64;
                    byteLength = 8;
                    break;
                case 0x38:
                    dataType = ProfibusDatatype.UnsignedInteger32;
                    byteLength = 8;
                    break;

                case 0x81:
                    dataType = ProfibusDatatype.Long;
                    byteLength = 4;
                    break;
                case 0x82:
                    dataType = ProfibusDatatype.Long;
                    byteLength = 4;
                    break;
                case 0x83:
                    dataType = ProfibusDatatype.Short;
                    byteLength = 1;
                    break;
                case 0x84:
                    dataType = ProfibusDatatype.Short;
                    byteLength = 1;
                    break;
                case 0x85:
                    dataType = ProfibusDatatype.Long;
                    byteLength = 4;
                    break;
                case 0x86:
                    dataType = ProfibusDatatype.Long;
                    byteLength = 4;
                    break;
                default:
                    isDefined = false;
                    dataType = ProfibusDatatype.OctetString;
                    byteLength = 0;
                    break;
            }

            return isDefined;
        }
    }
}
