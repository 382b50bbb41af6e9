/*
 * Reads a PrmText block into a PrmText. The header value becomes the reference number, and each
 * following Text line becomes a PrmTextItem holding its offset and string, kept in file order.
 * Reading stops at EndPrmText or at the end of the stream.
 */
using System.IO;
using ZenbeFen.FdiDtm.Common.Extensions;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    internal class PrmTextItem
    {
        public PrmTextItem(int offset, string value)
        {
            this.Offset = offset;
            this.Value = value;
        }

        public int Offset { get; set; }
        public string Value { get; set; }
    }

    internal class PrmText
    {
        public int ReferenceNumber { get; set; }
        /// <summary>
        /// Has only a getter, so the list instance is fixed by the constructor, though items can
        /// still be added to it.
        /// </summary>
        public System.Collections.Generic.List<PrmTextItem> TextItems { get; }

        public PrmText()
        {
            TextItems = new System.Collections.Generic.List<PrmTextItem>();
        }
    }

    internal static class PrmTextParser
    {
        /// <summary>
        /// The header value and each item offset must parse as decimal integers, or int.Parse
        /// throws and the block is abandoned. Duplicate offsets are kept as separate items. Comment
        /// lines and lines claimed by Parser.IsHandlingMultiLineParameters are skipped.
        /// </summary>
        public static PrmText Parse(string line, StreamReader reader)
        {
            // PrmText = 1
            //  Text(0) = "Input filter 1"
            //  Text(12) = "1000 ms"
            // EndPrmText

            PrmText prmText = new PrmText();
            GsdPropertyInfo propertyInfo = GsdPropertyInfo.GetGsdPropertyInfo(line);
            prmText.ReferenceNumber = int.Parse(propertyInfo.Value);

            while (true)
            {
                line = Parser.NormalizeLine(reader.ReadLine());
                if (reader.EndOfStream || line.EqualIgnoreCase("EndPrmText"))
                    break;
                if (Parser.IsCommentLine(line) || Parser.IsHandlingMultiLineParameters(line, out line))
                    continue;

                GsdPropertyInfo propertyInfo2 = GsdPropertyInfo.GetGsdPropertyInfo(line);
                int offset = int.Parse(propertyInfo2.Offset);

                prmText.TextItems.Add(new PrmTextItem(offset, propertyInfo2.Value));
            }
            return prmText;
        }
    }
}
