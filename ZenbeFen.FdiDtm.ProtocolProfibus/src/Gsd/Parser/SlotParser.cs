/*
 * Reads the entries of a slot definition block from the reader that Parser.ParseLine hands over
 * right after the SlotDefinition line, and returns one Slot per entry in file order. Each line is
 * normalized, filtered with Parser's comment test and passed through Parser's shared continuation
 * state, so only a completed entry is split at '='. The left side supplies the offset; the right
 * side supplies the name, the default module and the allowed modules. Reading stops at
 * EndSlotDefinition, or as soon as the reader is at end of stream after a read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZenbeFen.FdiDtm.Common.Extensions;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    internal static class SlotParser
    {
        public static List<Slot> Parse(StreamReader reader)
        {
            var slots = new List<Slot>();
            while (true)
            {
                var line = Parser.NormalizeLine(reader.ReadLine());
                // The end-of-stream test comes after the read, so the loop stops as soon as the
                // line just read leaves the reader at its end.
                if (reader.EndOfStream || line.EqualIgnoreCase("EndSlotDefinition"))
                {
                    break;
                }

                if (Parser.IsCommentLine(line)) continue;
                if (!Parser.IsHandlingMultiLineParameters(line, out line))
                {
                    // An entry without '=' makes IndexOf return -1, so Substring throws and the
                    // whole parse stops.
                    int equationSignIndex = line.IndexOf('=');
                    var leftSide = line.Substring(0, equationSignIndex).Trim();
                    var rightSide = line.Substring(equationSignIndex + 1, line.Length - equationSignIndex - 1).Trim();
                    int offset = ParseOffset(leftSide);
                    ParseValue(rightSide, out var name, out var defaultModule, out var availableModules);

                    var slot = new Slot(offset)
                    {
                        Name = name,
                        DefaultModule = defaultModule,
                        AllowedModules = availableModules
                    };

                    slots.Add(slot);
                }
            }

            return slots;
        }

        /// <summary>
        /// Takes the number between the first '(' and the first ')', so "Slot(2)" gives 2. Without
        /// a '(' the offset is 0.
        /// </summary>
        private static int ParseOffset(string equationLeftSide)
        {
            int offset = 0;
            var offsetStartIndex = equationLeftSide.IndexOf('(');
            if (offsetStartIndex != -1)
            {
                var offsetEndIndex = equationLeftSide.IndexOf(')');
                offset = int.Parse(equationLeftSide.Substring(offsetStartIndex + 1, offsetEndIndex - offsetStartIndex - 1).Trim());
            }

            return offset;
        }

        /// <summary>
        /// Expects a quoted name starting at position 0, then the default module and a comma list
        /// separated by one space. For "Slot 1" 3 1,2,3 the closing quote is at index 7, giving
        /// name "Slot 1", then "3 1,2,3" splits into default 3 and allowed [1, 2, 3]. A doubled
        /// space produces an empty part, and int.Parse throws.
        /// </summary>
        private static void ParseValue(string equationRightSide, out string name, out int defaultModule, out List<int> availableModules)
        {
            int endIndexOfName = equationRightSide.IndexOf('\"', 1);
            name = equationRightSide.Substring(1, endIndexOfName - 1);
            endIndexOfName += 1;
            var configurationPart = equationRightSide.Substring(endIndexOfName, equationRightSide.Length - endIndexOfName)
                                                     .Trim()
                                                     .Split(' ');
            defaultModule = int.Parse(configurationPart[0]);
            availableModules = configurationPart[1]
                               .Split(',')
                               .Select(p => int.Parse(p))
                               .ToList();
        }
    }
}
