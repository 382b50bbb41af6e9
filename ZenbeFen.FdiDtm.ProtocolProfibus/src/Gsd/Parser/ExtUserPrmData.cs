/*
 * Parses one parameter definition block of a GSD file into a name, a reference number, a value
 * type description and an optional text reference. Parse takes the opening line and reads further
 * lines from the shared reader until the closing keyword. It dispatches each data type line, by
 * its leading type name, to a typed parser. Each typed parser takes the default value and hands
 * the range token to ParseRange, which fills either a min/max range or a list of allowed values.
 */
using System;
using System.IO;
using System.Linq;
using ZenbeFen.FdiDtm.Common.Extensions;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    internal class GsdRange<T>
    {
        public T MinValue { get; set; }

        public T MaxValue { get; set; }
    }

    /// <summary>
    /// T is the value type of the definition; Range and AllowedValues are alternatives, and
    /// ParseRange leaves the unused one null.
    /// </summary>
    internal class GsdExtParam<T> : IGsdExtParam
    {
        public GsdParamTypeEnum ParamType { get; set; }

        public T DefaultValue { get; set; }

        public GsdRange<T> Range { get; set; }

        public System.Collections.Generic.List<T> AllowedValues { get; set; }
    }

    internal class BitExtParam : GsdExtParam<Byte>
    {
        public Byte Offset { get; set; }

        public BitExtParam()
        {
            ParamType = GsdParamTypeEnum.Bit;
        }
    }

    internal class BitAreaExtParam : GsdExtParam<Byte>
    {
        public Byte StartBit { get; set; }

        public Byte EndBit { get; set; }

        public BitAreaExtParam()
        {
            ParamType = GsdParamTypeEnum.BitArea;
        }
    }

    /// <summary>
    /// ReferenceNumber is the key that GsdDocumentHelper looks entries up by; PrmTextRef stays null
    /// unless a Prm_Text_Ref line appears in the block.
    /// </summary>
    internal class ExtUserPrmDataInfo
    {
        public string Name { get; set; }

        public int ReferenceNumber { get; set; }

        public IGsdExtParam Value { get; set; }

        public int? PrmTextRef { get; set; }
    }

    internal static class ExtUsrPrmDataParser
    {
        /// <summary>
        /// The quoted part of the opening line becomes Name, and its value, parsed as Int32,
        /// becomes the reference number, so a non-numeric value throws FormatException.
        /// </summary>
        public static ExtUserPrmDataInfo Parse(string line, StreamReader reader)
        {
            var prmData = new ExtUserPrmDataInfo();

            var gsdPropertyInfo = GsdPropertyInfo.GetGsdPropertyInfo(line);
            prmData.Name = gsdPropertyInfo.Name;
            prmData.ReferenceNumber = Int32.Parse(gsdPropertyInfo.Value);

            while (true)
            {
                var curLine = Parser.NormalizeLine(reader.ReadLine());

                // The end check follows the read, so the loop stops at the closing keyword and
                // also as soon as a read leaves the stream exhausted.
                if (reader.EndOfStream || curLine.EqualIgnoreCase("EndExtUserPrmData"))
                {
                    break;
                }

                if (Parser.IsCommentLine(curLine))
                {
                    continue;
                }

                string nextLine;
                // When the helper returns true, the line needs no further handling here; otherwise
                // its out value, not curLine, is the line interpreted below.
                if (Parser.IsHandlingMultiLineParameters(curLine, out nextLine))
                {
                    continue;
                }

                if (nextLine.StartsWith("Prm_Text_Ref"))
                {
                    var refPrmText = GsdPropertyInfo.GetGsdPropertyInfo(nextLine);
                    prmData.PrmTextRef = Int32.Parse(refPrmText.Value);
                    continue;
                }

                // Each data type line replaces Value, so if a block has several, the last one
                // wins.
                prmData.Value = ParseDataType(nextLine);

            }

            return prmData;
        }

        private static IGsdExtParam ParseDataType(string line)
        {
            // BitArea must be tested before Bit, because every BitArea line also starts with Bit.
            if (line.StartsWith("BitArea"))
            {
                return ParseBitAreaDataType(line);
            }

            if (line.StartsWith("Bit"))
            {
                return ParseBitDataType(line);
            }

            if (line.StartsWith("Signed8"))
            {
                return ParseExtParam<sbyte>(line, GsdParamTypeEnum.Signed8);
            }

            if (line.StartsWith("Unsigned8"))
            {
                return ParseExtParam<byte>(line, GsdParamTypeEnum.Unsigned8);
            }

            if (line.StartsWith("Signed16"))
            {
                return ParseExtParam<short>(line, GsdParamTypeEnum.Signed16);
            }

            if (line.StartsWith("Unsigned16"))
            {
                return ParseExtParam<ushort>(line, GsdParamTypeEnum.Unsigned16);
            }

            if (line.StartsWith("Signed32"))
            {
                return ParseExtParam<int>(line, GsdParamTypeEnum.Signed32);
            }

            if (line.StartsWith("Unsigned32"))
            {
                return ParseExtParam<uint>(line, GsdParamTypeEnum.Unsigned32);
            }

            // Reached for any other leading type name, and it aborts the whole Parse call.
            throw new InvalidOperationException("Unsupported ExtUserParamData type.");
        }

        private static BitExtParam ParseBitDataType(string line)
        {
            var startBits = line.IndexOf('(');
            var endBits = line.IndexOf(')');

            // For "Bit(3) 1 0-1" the offset is "3" and the rest splits into "1" and "0-1", giving
            // default 1 and range 0 to 1; default and range must be separated by a single space.
            var offset = line.Substring(startBits + 1, endBits - startBits - 1).Trim();
            var lineSplit = line.Substring(endBits + 1, line.Length - endBits - 1).Trim().Split(' ');

            GsdRange<byte> range;
            System.Collections.Generic.List<byte> allowedRanges;
            ParseRange(lineSplit[1], out range, out allowedRanges);

            var bitExtParm = new BitExtParam
            {
                Offset = byte.Parse(offset), 
                DefaultValue = byte.Parse(lineSplit[0]), 
                Range = range,
                AllowedValues = allowedRanges
            };

            return bitExtParm;
        }

        private static BitAreaExtParam ParseBitAreaDataType(string line)
        {
            var startBits = line.IndexOf('(');
            var endBits = line.IndexOf(')');

            // For "BitArea(4-7) 2 0-3" the bits split on '-' into start 4 and end 7, then default
            // 2 and range 0 to 3 follow as in the Bit case.
            var lineSplitPart1 = line.Substring(startBits + 1, endBits - startBits - 1).Split('-');
            var lineSplit = line.Substring(endBits + 1, line.Length - endBits - 1).Trim().Split(' ');

            GsdRange<byte> range;
            System.Collections.Generic.List<byte> allowedRanges;
            ParseRange(lineSplit[1], out range, out allowedRanges);

            var bitAreaExtParm = new BitAreaExtParam()
            {
                StartBit = byte.Parse(lineSplitPart1[0].Trim()), 
                EndBit = byte.Parse(lineSplitPart1[1].Trim()), 
                DefaultValue = byte.Parse(lineSplit[0]), 
                Range = range,
                AllowedValues = allowedRanges
            };

            return bitAreaExtParm;
        }

        private static GsdExtParam<T> ParseExtParam<T>(string line, GsdParamTypeEnum gsdTypeEnum) where T:struct 
        {
            // Splitting on single spaces puts the type name at index 0, the default at 1 and the
            // range or set at 2; for example, "Unsigned8 5 0-10" gives default 5 and range 0 to
            // 10.
            var lineSplit = line.Split(' ');

            GsdRange<T> range;
            System.Collections.Generic.List<T> allowedRanges;
            ParseRange(lineSplit[2], out range, out allowedRanges);

            var extParam = new GsdExtParam<T>
            {
                ParamType = gsdTypeEnum,
                DefaultValue = (T)Parser.ParsePropertyValue<T>(lineSplit[1]),
                Range = range,
                AllowedValues = allowedRanges
            };

            return extParam;
        }

        /// <summary>
        /// Fills exactly one of range and allowedValues and leaves the other null; each value is
        /// parsed as T through Parser.ParsePropertyValue.
        /// </summary>
        private static void ParseRange<T>(string line, out GsdRange<T> range, out System.Collections.Generic.List<T> allowedValues) where T:struct
        {
            range = null;
            allowedValues = null;

            var dashIndex = line.IndexOf('-');
            // Range OR Set
            // if "-" found and not in this format, for example, 0,3...1,2
            // remember that the first character is not important (following the GSD scheme)
            if (dashIndex > 0 && !line.Substring(1).Contains(","))
            {
                // more than 1 dash "-" (for example, -1--3)
                var dashIndexSecond = line.IndexOf('-', dashIndex + 1);
                if(dashIndexSecond > 0)
                {
                    range = new GsdRange<T>
                    {
                        MinValue = (T)Parser.ParsePropertyValue<T>(line.Substring(0, dashIndexSecond)), 
                        MaxValue = (T)Parser.ParsePropertyValue<T>(line.Substring(dashIndexSecond+1))
                    };
                }
                // regular "-" (for example 0-10)
                else
                {
                    // For "0-10" the split gives minimum 0 and maximum 10.
                    var splitRange = line.Split('-');
                    range = new GsdRange<T>
                    {
                        MinValue = (T)Parser.ParsePropertyValue<T>(splitRange[0].Trim()), 
                        MaxValue = (T)Parser.ParsePropertyValue<T>(splitRange[1].Trim())
                    };
                }
            }
            else
            {
                // Handles a comma list such as "0,3,7", giving allowed values 0, 3 and 7. A value
                // whose only dash is its first character also lands here, so "-5" yields the
                // single allowed value -5.
                allowedValues = line.Split(',').Select(v => (T)Parser.ParsePropertyValue<T>(v.Trim())).ToList();
            }
        }
    }
}
