/*
 * Turns a GSD text file into a GsdData by reading it line by line, trimming each line and skipping
 * those that begin with ';'. Each remaining line goes to a dispatcher that tracks whether it is
 * inside the SlotDefinition section and reads C1_Response_Timeout into the network data. The
 * dispatcher hands Module lines, together with the shared reader, to Module.Parse, which consumes
 * the whole block. The two static ParseLine overloads split a Keyword(index) = value line, and
 * Module uses them as well.
 */
using Fdt.Datatypes;
using System;
using System.IO;
using System.Reflection;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd
{
    sealed class Parser
    {
        public class Keywords
        {
            public const string DPV1_Slave              = "DPV1_Slave";
            public const string C1_Read_Write_supp      = "C1_Read_Write_supp";
            public const string C2_Read_Write_supp      = "C2_Read_Write_supp";
            public const string C1_Max_Data_Len         = "C1_Max_Data_Len";
            public const string C2_Max_Data_Len         = "C2_Max_Data_Len";
            public const string C1_Response_Timeout     = "C1_Response_Timeout";
            public const string C2_Response_Timeout     = "C2_Response_Timeout";
            public const string Max_Initiate_PDU_Length = "Max_Initiate_PDU_Length";
            public const string DPV1_Data_Types         = "DPV1_Data_Types";
            public const string WD_Base_1ms_supp        = "WD_Base_1ms_supp";
        }

        readonly StreamReader   _StreamReader;
        readonly GsdData        _GsdData;
        /// <summary>
        /// True between a SlotDefinition line and the next EndSlotDefinition line; Slot( lines are
        /// read only while it is set.
        /// </summary>
        bool                    _ReadingSlots;

        /// <summary>
        /// Returns the trimmed text after the '=', once the key, with any (index) removed, equals
        /// keyword. A trailing ';' comment is dropped, but not a ';' inside a leading quoted text.
        /// For example, "Info_Text = \"abc\" ; note" gives "\"abc\"". If the key does not match,
        /// it throws ArgumentException.
        /// </summary>
        public static string ParseLine(string keyword, string line)
        {
            // Splitting on every '=' means only the text between the first and second '=' becomes
            // the value.
            string[] tokenArray = line.Split('=');
            string keywordInLine = tokenArray[0].Trim();

            // remove the brackets in: Keyword(index) = value
            int tmpIndex = keywordInLine.IndexOf('(');
            if (tmpIndex != -1)
            {
                keywordInLine = keywordInLine.Substring(0, tmpIndex);
            }

            if (keyword != keywordInLine)
            {
                throw new ArgumentException("Line no keyword '" + keyword + "' found in line '" + line);
            }
            string value = tokenArray[1].Trim();
            // For a quoted value the ';' search starts at the closing quote, so a ';' inside the
            // quotes is kept; with no closing quote, IndexOf returns -1 and Math.Max turns it into
            // 0. For example, "a;b" ; x keeps "a;b".
            int searchStart = value.StartsWith("\"") ? Math.Max(value.IndexOf('"', 1), 0) : 0;
            int commentIndex = value.IndexOf(';', searchStart);
            if (commentIndex != -1)
            {
                value = value.Substring(0, commentIndex).Trim();
            }
            return value;

        }

        /// <summary>
        /// Splits a Keyword(index) = value ; comment line. The index is 0 when there are no
        /// brackets and goes through byte.Parse, so it must lie from 0 to 255. Unlike the other
        /// overload, this one splits value and comment at the first ';' even inside quotes, and
        /// comment stays null when there is no ';'. For example, Ext_User_Prm_Data_Ref(2) = 5 ;
        /// Mode gives index 2, value 5 and comment Mode.
        /// </summary>
        public static void ParseLine(string keyword, string line, out byte index, out string value, out string comment)
        {
            index = 0;

            string[] tokenArray = line.Split('=');
            string keywordInLine = tokenArray[0].Trim();

            // only for parameter index, e.g. in Ext_User_Prm_Data_Const(0), the index equals '0'
            int openIndex = keywordInLine.IndexOf('(');
            if (openIndex != -1)
            {
                int closeIndex = keywordInLine.IndexOf(')', openIndex + 1);
                string str = keywordInLine.Substring(openIndex + 1, closeIndex - (openIndex + 1));
                index = byte.Parse(str);
            }

            // Get back the keyword from the array
            keywordInLine = tokenArray[0].Trim();

            // remove the brackets in: Keyword(index) = value
            int tmpIndex = keywordInLine.IndexOf('(');
            if (tmpIndex != -1)
            {
                keywordInLine = keywordInLine.Substring(0, tmpIndex);
            }

            if (keyword != keywordInLine)
            {
                throw new ArgumentException("Line no keyword '" + keyword + "' found in line '" + line);
            }

            value = tokenArray[1].Trim();

            // Only for GSD line which have a comment
            string fullLine = tokenArray[1].Trim();
            comment = null;
            int newIndex = fullLine.IndexOf(';');
            if (newIndex != -1)
            {
                comment = fullLine.Substring(newIndex + 1, fullLine.Length - (newIndex + 1)).Trim();
                value = fullLine.Substring(0, newIndex).Trim();
            }
        }

        public Parser(StreamReader reader)
        {
            this._StreamReader = reader;
            this._ReadingSlots = false;
            this._GsdData = new GsdData();
        }

        public GsdData Parse()
        {
            // read the whole gsd file line by line
            while (this._StreamReader.EndOfStream == false)
            {
                // ReadLine advances the same reader that Module.Parse reads from, so lines
                // consumed by a module block are not seen here again.
                string line = this._StreamReader.ReadLine().Trim();

                // Blank lines are still dispatched, but they match nothing.
                if (line.StartsWith(";") == false)
                {
                    this.ParseLine(line);
                }
            }

            return this._GsdData;
        }

        private void ParseLine(string line)
        {
            // The section markers must make up the whole trimmed line; they only toggle the flag
            // and then fall through to checks they do not match.
            switch (line)
            {
                case "SlotDefinition":
                    this._ReadingSlots = true;
                    break;
                case "EndSlotDefinition":
                    this._ReadingSlots = false;
                    break;
            }

            if (line.StartsWith("C1_Response_Timeout"))
            {
                string tmpStr = Parser.ParseLine(Keywords.C1_Response_Timeout, line);
                // byte.Parse accepts 0 to 255 in decimal; other text throws.
                this._GsdData.NetworkData.C1ResponseTimeout = byte.Parse(tmpStr);
            }

            // read modules
            if (line.StartsWith("Module"))
            {
                Module module = new Module();
                module.Parse(line, this._StreamReader);
                this._GsdData.ModuleList.Add(module);
                // Returning skips the slot check, because the line was a module header.
                return;
            }

            // read slots
            if (this._ReadingSlots && line.StartsWith("Slot("))
            {
                Slot slot = Slot.Parse(line);
                this._GsdData.SlotList.Add(slot);
            }
        }
    }
}
