/*
 * Splits one GSD keyword line into keyword, parenthesised offset, value, quoted name and trailing
 * comment, all kept as strings. The part left of the first '=' yields keyword and offset, and the
 * part right of it yields value, name and comment.
 */
using System;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    internal class GsdPropertyInfo
    {

        public GsdPropertyInfo(string keyword, string value, string name, string offset, string comment)
        {
            Keyword = keyword;
            Value = value;
            Name = name;
            Offset = offset;
            Comment = comment;
        }

        public string Keyword { get; set; }
        public string Value { get; set; }
        public string Name { get; set; }
        public string Offset { get; set; }
        public string Comment { get; set; }

        public static GsdPropertyInfo GetGsdPropertyInfo(string line)
        {
            // A line without '=' gives -1 here, and the Substring below then throws
            // ArgumentOutOfRangeException.
            var equationSplit = line.IndexOf('=');
            var equationLeftSide = line.Substring(0, equationSplit).Trim();
            var equationRightSide = line.Substring(equationSplit + 1, line.Length - equationSplit - 1).Trim();

            string keyward, offset, value, name, comment;
            ParseKeywardParts(equationLeftSide, out keyward, out offset);
            ParseValueParts(equationRightSide, out value, out name, out comment);

            return new GsdPropertyInfo(keyward, value, name, offset, comment);
        }

        private static void ParseKeywardParts(string equationLeftSide, out string keyward, out string offset)
        {
            keyward = equationLeftSide;
            offset = String.Empty;

            // For "Key(3)" the offset becomes "3" and the keyword "Key"; without '(' the offset
            // stays empty and the keyword is the whole trimmed left side.
            var keyWordArg1 = keyward.IndexOf('(');
            if (keyWordArg1 != -1)
            {
                var keyWordArg2 = keyward.IndexOf(')');
                offset = keyward.Substring(keyWordArg1 + 1, keyWordArg2 - keyWordArg1 - 1);
                keyward = keyward.Substring(0, keyWordArg1);
            }
        }

        private static void ParseValueParts(string equationRightSide, out string value, out string name, out string comment)
        {
            name = String.Empty;
            comment = String.Empty;

            var commentIndex = equationRightSide.IndexOf(';');
            var nameFlag = equationRightSide.IndexOf('"');
            // A quote after the ';' belongs to the comment and is not treated as the start of a
            // name.
            if (commentIndex != -1 && nameFlag > commentIndex)
            {
                nameFlag = -1;
            }

			//Found empty name (e.g. "")
            if (nameFlag == 0) 
            {
				nameFlag++;
	            // Here the quoted text itself becomes the value and the name stays empty, so
	            // "Label" gives the value Label.
	            var secondQuotationFlag = equationRightSide.IndexOf('"', nameFlag) + 1;

				value = equationRightSide.Substring(nameFlag, secondQuotationFlag - nameFlag - 1).Trim();
            }
            else if (nameFlag != -1)
            {
                // For 1 "Name" ; c the value is 1, the text before the quote, and the name is
                // Name.
                nameFlag++;
                var secondQuotationFlag = equationRightSide.IndexOf('"', nameFlag) + 1;

                value = equationRightSide.Substring(0, nameFlag - 1).Trim();
                name = equationRightSide.Substring(nameFlag, secondQuotationFlag - nameFlag - 1).Trim();
            }
            else
            {
                // Without a quote, the value is everything before the first ';', e.g. 5 for 5 ; c.
                value = equationRightSide.Split(new char[] { ';' })[0].Trim();
            }
            
            if (commentIndex != -1)
            {
                // The comment keeps its leading ';', so 5 ; c gives "; c".
                comment = equationRightSide.Substring(commentIndex, equationRightSide.Length - commentIndex);
            }
        }
    }
}
