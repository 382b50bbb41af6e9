/*
 * Reads one Module block of a GSD text file, from its header line to the EndModule line. It takes
 * further lines straight from the caller's StreamReader, so the caller resumes after the block.
 * The header gives the name and a comma-separated list of identifiers, and the first data line
 * after it is the numeric ID. Later lines set the info text, the parameter length and per-byte
 * user parameter entries, and any keyword outside the handled set throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd
{
    class Module
    {
        class Keywords
        {
            public const string Info_Text = "Info_Text";
            public const string Ext_Module_Prm_Data_Len = "Ext_Module_Prm_Data_Len";
            public const string X_Ext_Module_Prm_Data_Len = "X_Ext_Module_Prm_Data_Len";
            public const string Module = "Module";
            public const string EndModule = "EndModule";
            public const string IO_Direction = "IO_Direction";
            public const string Related_CFG_Identifier = "Related_CFG_Identifier";
            public const string Length = "Length";
            public const string Ext_User_Prm_Data_Ref = "Ext_User_Prm_Data_Ref";
            public const string Ext_User_Prm_Data_Const = "Ext_User_Prm_Data_Const";
        }

        /// <summary>
        /// One user parameter entry at a byte offset; IsConst separates Ext_User_Prm_Data_Const
        /// entries from Ext_User_Prm_Data_Ref ones, and constant entries carry a null Comment.
        /// </summary>
        public class UserPrmData
        {
            public bool IsConst { get; private set; }
            public string Value { get; private set; }
            public string Comment { get; private set; }

            public UserPrmData(string value, string comment, bool isConst)
            {
                this.Value = value;
                this.Comment = comment;
                this.IsConst = isConst;
            }
        }

        public string Name { get; private set; }
        public string Info_Text { get; private set; }
        public byte Ext_Module_Prm_Data_Len { get; private set; }
        // One list per byte offset, as several bit-field parameters can share a byte.
        public List<UserPrmData>[] Ext_User_Prm_Data { get; private set; }
        public byte X_Ext_Module_Prm_Data_Len { get; private set; }
        public int ID { get; private set; }
        public int Type { get; private set; }
        public List<string> IDs { get; private set; }

        public Module()
        {
            IDs = new List<string>();
        }

        public void Parse(string line, StreamReader reader)
        {
            // For a header value of "AI 2" 0x51,0x52, Name becomes AI 2 and IDs become the strings
            // 0x51 and 0x52; the key must be exactly Module, or ParseLine throws.
            string moduleLine = Parser.ParseLine(Keywords.Module, line);

            // name of module
            int start     = moduleLine.IndexOf('"');
            int stop      = moduleLine.IndexOf('"', start + 1);
            this.Name     = moduleLine.Substring(start + 1, stop - (start + 1));

            // module IDs
            int index       = moduleLine.IndexOf(' ', stop + 1) + 1;
            string  tokens  = moduleLine.Substring(index, moduleLine.Length - index);
            string[] ids    = tokens.Split(',');
            foreach (string id in ids)
            {
                this.IDs.Add(id);
            }

            // Marks whether the ID line, the first non-blank, non-comment line of the body, has
            // been read.
            bool first = false;
            while (true)
            {
                string gsdLine = reader.ReadLine();

                // The block ends at a line that is EndModule once trimmed. Reaching the end of the
                // stream also ends it, and the last line read is then not processed.
                if (reader.EndOfStream || gsdLine.Trim() == Keywords.EndModule)
                {
                    break;
                }

                gsdLine = gsdLine.Trim();
                if (gsdLine.Length == 0 || gsdLine.StartsWith(";"))
                {
                    continue;
                }

                if (first == false)
                {
                    first = true;
                    // int.Parse with default settings takes decimal digits only, so 17 is read but
                    // 0x11 throws FormatException.
                    this.ID = int.Parse(gsdLine);
                    continue;
                }

                if (gsdLine.StartsWith(Keywords.Info_Text))
                {
                    string text = Parser.ParseLine(Keywords.Info_Text, gsdLine);
                    // Drops the first and last characters, the quotes, so a value of "Temp" gives
                    // Temp.
                    this.Info_Text = text.Substring(1, text.Length - 2);
                    continue;
                }

                if (gsdLine.StartsWith(Keywords.Ext_Module_Prm_Data_Len))
                {
                    byte dataLen = byte.Parse(Parser.ParseLine(Keywords.Ext_Module_Prm_Data_Len, gsdLine));
                    this.Ext_Module_Prm_Data_Len = dataLen;
                    // Allocates one empty list per parameter byte, so a length of 4 gives lists at
                    // offsets 0 to 3; Ref and Const lines index this array, so this line must
                    // precede them and their offsets must stay below the length.
                    this.Ext_User_Prm_Data = Enumerable.Range(0, dataLen).Select(i => new List<UserPrmData>()).ToArray();
                    continue;
                }

                if (gsdLine.StartsWith(Keywords.IO_Direction))
                {
                    // The call only checks the key; the direction value is discarded.
                    Parser.ParseLine(Keywords.IO_Direction, gsdLine);
                    continue;
                }

                if (gsdLine.StartsWith(Keywords.Ext_User_Prm_Data_Ref))
                {
                    byte offset;
                    string value;
                    string comment;
                    Parser.ParseLine(Keywords.Ext_User_Prm_Data_Ref, gsdLine, out offset, out value, out comment);
                    this.Ext_User_Prm_Data[offset].Add(new UserPrmData(value, comment, false));
                    continue;
                }

                if (gsdLine.StartsWith(Keywords.Ext_User_Prm_Data_Const))
                {
                    byte offset;
                    string value;
                    string comment;
                    Parser.ParseLine(Keywords.Ext_User_Prm_Data_Const, gsdLine, out offset, out value, out comment);
                    // The parsed comment is dropped for constant entries.
                    this.Ext_User_Prm_Data[offset].Add(new UserPrmData(value, null, true));
                    continue;
                }

                // A line whose keyword matches none of the checks above ends up here, and the
                // whole module parse fails.
                throw new ArgumentException("Unknown keyword in line " + gsdLine);
            }
        }
    }
}
