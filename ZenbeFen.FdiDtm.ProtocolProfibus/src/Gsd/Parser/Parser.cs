/*
 * Reads a GSD text file line by line into a GsdDocument. Each line is cut at its first semicolon
 * and trimmed, blank and '#' lines are skipped, and a line ending in a backslash is buffered in a
 * static PartialLineContext until a line without one completes the entry. SlotDefinition, Module,
 * ExtUserPrmData and PrmText headers hand the same StreamReader to a sub-parser that reads on from
 * there. Other keyword = value lines go to the Ext_User_Prm_Data handling and to a keyword table
 * of typed setters. The continuation state is static and also used by SlotParser, so two parses
 * must not run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    /// <summary>
    /// Class that parses the gsd file.
    /// </summary>
    internal static class Parser
    {
        /// <summary>
        /// Maps each recognized keyword to a setter that converts the value text and assigns one
        /// GsdDocument property. Lookup uses the default case-sensitive comparer, so a keyword
        /// spelled with different case is silently ignored. Each cast must name the same type as
        /// the ParsePropertyValue type argument, because the boxed result is unboxed and any other
        /// type throws InvalidCastException.
        /// </summary>
        private static readonly Dictionary<string, Action<GsdDocument, string>> PropertyKeyActionMap;
        /// <summary>
        /// Holds continuation state between calls, and SlotParser uses it too. It is non-null only
        /// from a backslash-ended line up to the first later line that completes the entry, so
        /// lines must arrive in file order from a single parse.
        /// </summary>
        private static PartialLineContext partialLineHandler = null;

        static Parser()
        {
            // The static constructor runs before Parser is first used, so the table is complete
            // before any line is parsed. The byte-array entries pass an empty array as the
            // fallback, so a malformed User_Prm_Data or SlaveUserData ends up with zero length
            // rather than stopping the parse.
            PropertyKeyActionMap = new Dictionary<string, Action<GsdDocument, string>>
            {
                {
                    "Extra_Alarm_SAP_supp",
                    (gsdDocument, valueString) => { gsdDocument.ExtraAlarmSapSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "DPV1_Data_Types",
                    (gsdDocument, valueString) => { gsdDocument.Dpv1DataTypes = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "DPV1_Slave",
                    (gsdDocument, valueString) => { gsdDocument.Dpv1Slave = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Publisher_supp",
                    (gsdDocument, valueString) => { gsdDocument.PublisherSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Fail_Safe",
                    (gsdDocument, valueString) => { gsdDocument.FailSafe = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Fail_Safe_required",
                    (gsdDocument, valueString) => { gsdDocument.FailSafeRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Max_Diag_Data_Len",
                    (gsdDocument, valueString) => { gsdDocument.MaxDiagDataLen = (byte) ParsePropertyValue<byte>(valueString); }
                },
                {
                    "Diagnostic_Alarm_supp",
                    (gsdDocument, valueString) => { gsdDocument.DiagnosticAlarmSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Process_Alarm_supp",
                    (gsdDocument, valueString) => { gsdDocument.ProcessAlarmSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Pull_Plug_Alarm_supp",
                    (gsdDocument, valueString) => { gsdDocument.PullPlugAlarmSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Status_Alarm_supp",
                    (gsdDocument, valueString) => { gsdDocument.StatusAlarmSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Update_Alarm_supp",
                    (gsdDocument, valueString) => { gsdDocument.UpdateAlarmSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Manufacturer_Specific_Alarm_supp",
                    (gsdDocument, valueString) => { gsdDocument.ManufacturerSpecificAlarmSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Alarm_Type_Mode_supp",
                    (gsdDocument, valueString) => { gsdDocument.AlarmTypeModeSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Max_Data_Len",
                    (gsdDocument, valueString) => { gsdDocument.MaxDataLen = (ushort) ParsePropertyValue<ushort>(valueString); }
                },
                {
                    "C1_Max_Data_Len",
                    (gsdDocument, valueString) => { gsdDocument.C1MaxDataLen = (byte) ParsePropertyValue<byte>(valueString); }
                },
                {
                    "Diag_Update_Delay",
                    (gsdDocument, valueString) => { gsdDocument.DiagUpdateDelay = (byte) ParsePropertyValue<byte>(valueString); }
                },
                {
                    "Alarm_Sequence_Mode_Count",
                    (gsdDocument, valueString) => { gsdDocument.AlarmSequenceModeCount = (byte) ParsePropertyValue<byte>(valueString); }
                },
                {
                    "C1_Response_Timeout",
                    (gsdDocument, valueString) => { gsdDocument.C1ResponseTimeout = (ushort) ParsePropertyValue<ushort>(valueString); }
                },
                {
                    "Sync_Mode_supp",
                    (gsdDocument, valueString) => { gsdDocument.SyncModeSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Ident_Number",
                    (gsdDocument, valueString) => { gsdDocument.IdentNumber = (ushort) ParsePropertyValue<ushort>(valueString); }
                },
                {
                    "WD_Base_1ms_supp",
                    (gsdDocument, valueString) => { gsdDocument.WDBase1msSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "C1_Read_Write_supp",
                    (gsdDocument, valueString) => { gsdDocument.C1ReadWriteSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Check_Cfg_Mode",
                    (gsdDocument, valueString) => { gsdDocument.CheckCfgMode = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Prm_Block_Structure_supp",
                    (gsdDocument, valueString) => { gsdDocument.PrmBlockStructureSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Isochron_Mode_supp",
                    (gsdDocument, valueString) => { gsdDocument.IsochronModeSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "PrmCmd_supp",
                    (gsdDocument, valueString) => { gsdDocument.PrmCmdSupp = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Modular_Station",
                    (gsdDocument, valueString) => { gsdDocument.ModularStation = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Max_Module",
                    (gsdDocument, valueString) => { gsdDocument.MaxModule = (byte) ParsePropertyValue<byte>(valueString); }
                },
                {
                    "Max_Input_Len",
                    (gsdDocument, valueString) => { gsdDocument.MaxInputLen = (byte) ParsePropertyValue<byte>(valueString); }
                },
                {
                    "Max_Output_Len",
                    (gsdDocument, valueString) => { gsdDocument.MaxOutputLen = (byte) ParsePropertyValue<byte>(valueString); }
                },
                {
                    "Max_User_Prm_Data_Len",
                    (gsdDocument, valueString) => { gsdDocument.MaxUserPrmDataLen = (byte) ParsePropertyValue<byte>(valueString); }
                },
                {
                    "Freeze_Mode_supp",
                    (gsdDocument, valueString) => { gsdDocument.FreezeModeSupport = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Update_Alarm_required",
                    (gsdDocument, valueString) => { gsdDocument.UpdateAlarmRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Status_Alarm_required",
                    (gsdDocument, valueString) => { gsdDocument.StatusAlarmRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Manufacturer_Specific_Alarm_required",
                    (gsdDocument, valueString) => { gsdDocument.ManufacturerSpecificAlarmRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Diagnostic_Alarm_required",
                    (gsdDocument, valueString) => { gsdDocument.DiagnosticAlarmRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Process_Alarm_required",
                    (gsdDocument, valueString) => { gsdDocument.ProcessAlarmRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Pull_Plug_Alarm_required",
                    (gsdDocument, valueString) => { gsdDocument.PullPlugAlarmRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Prm_Block_Structure_req",
                    (gsdDocument, valueString) => { gsdDocument.PrmBlockStructureRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "Isochron_Mode_required",
                    (gsdDocument, valueString) => { gsdDocument.IsochronModeRequired = (bool) ParsePropertyValue<bool>(valueString); }
                },
                {
                    "User_Prm_Data",
                    (gsdDocument, valueString) => { gsdDocument.UsrPrmData = (byte[]) ParsePropertyValue<byte[]>(valueString, new byte[] { }); }
                },
                {
                    "SlaveUserData",
                    (gsdDocument, valueString) => { gsdDocument.SlaveUserData = (byte[]) ParsePropertyValue<byte[]>(valueString, new byte[] { }); }
                }
            };
        }

        /// <summary>
        /// Returns null for a null or empty path. Otherwise the path also becomes a Uri for
        /// DeviceDescriptionReference, so it must be a form the Uri constructor accepts, such as an
        /// absolute file path, or that constructor throws before the file is opened.
        /// </summary>
        public static GsdDocument Parse(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var gsdDocument = new GsdDocument { DeviceDescriptionReference = new Uri(path) };

            using (var reader = new StreamReader(path))
            {
                // Block sub-parsers read from this same reader. When ParseLine returns, the
                // position is therefore already past any block it handled, and this loop resumes
                // with the next top-level line.
                while (!reader.EndOfStream)
                {
                    string currentLine = NormalizeLine(reader.ReadLine());
                    // The comment test runs first, so an empty line inside an open continuation is
                    // skipped without closing it. When a continuation completes, the out argument
                    // replaces currentLine with the joined text, which then goes to ParseLine.
                    if (IsCommentLine(currentLine) || IsHandlingMultiLineParameters(currentLine, out currentLine))
                    {
                        continue;
                    }

                    ParseLine(reader, currentLine, gsdDocument);
                }
            }
            return gsdDocument;
        }

        /// <summary>
        /// Returns true while a continuation is still open, which tells the caller to skip the
        /// line. Otherwise it returns false, with fullContent set either to the unchanged line or
        /// to all buffered parts joined. Example: "User_Prm_Data = 0x01,\" returns true, then
        /// "0x02" returns false with "User_Prm_Data = 0x01,0x02".
        /// </summary>
        public static bool IsHandlingMultiLineParameters(string line, out string fullContent)
        {
            fullContent = line;
            if (IsPartialStringLine(line) && partialLineHandler == null)
            {
                //Extra_Alarm_Sap_supp = 0, \ 1 is supported in state machine "Not Connected"
                //Extra_Alarm_Sap_supp = 0, \ 0 n/a in state machine "Run"
                //Extra_Alarm_Sap_supp = 0, \ 0 n/a in state machine "Clear"
                //Extra_Alarm_Sap_supp = 0 ; 0 n/a in state machine "Offline"
                partialLineHandler = new PartialLineContext();
            }

            // Once a context exists, every following line is handed to it, whether or not it ends
            // in a backslash; AddContent alone decides when the entry is complete.
            if (partialLineHandler != null)
            {
                partialLineHandler.AddContent(line);
                if (!partialLineHandler.IsCompleted) return true;
                fullContent = partialLineHandler.FullContent;
                // Clearing the field lets the next backslash line open a fresh context instead of
                // appending to a finished one.
                partialLineHandler = null;
            }

            return false;
        }

        /// <summary>
        /// Block headers are matched by prefix before the '=' test, so a line with one of these
        /// prefixes is never treated as a keyword assignment even if it contains '='. Each branch
        /// returns at once, so a line is handled by exactly one path.
        /// </summary>
        private static void ParseLine(StreamReader reader, string line, GsdDocument gsdDocument)
        {
            if (line.StartsWith("SlotDefinition"))
            {
                // A second SlotDefinition block replaces the earlier slot list instead of adding
                // to it.
                var slots = SlotParser.Parse(reader);
                gsdDocument.SlotList = slots;
                return;
            }

            if (line.StartsWith("Module"))
            {
                // Gets the header line together with the reader so the sub-parser can go on
                // reading; modules are appended in the order they appear in the file.
                var module = ModuleParser.Parse(line, reader);
                gsdDocument.ModuleList.Add(module);
                return;
            }

            if (line.StartsWith("ExtUserPrmData"))
            {
                // Appended in file order, like modules, and the reader is shared in the same way.
                var extUserPrmDataInfo = ExtUsrPrmDataParser.Parse(line, reader);
                gsdDocument.ExtUserPrmDataInfos.Add(extUserPrmDataInfo);
                return;
            }

            if (line.StartsWith("PrmText"))
            {
                // Appended in file order, like modules, and the reader is shared in the same way.
                var prmText = PrmTextParser.Parse(line, reader);
                gsdDocument.PrmTexts.Add(prmText);
                return;
            }

            if (line.Contains("="))
            {
                var gsdPropInfo = GsdPropertyInfo.GetGsdPropertyInfo(line);
                // A line whose extracted keyword is empty is dropped without error.
                if (string.IsNullOrEmpty(gsdPropInfo.Keyword)) return;

                // Offset comes from the entry's Offset part, bytes from its value: "0x" entries
                // are hex, others decimal. A bad byte throws out of Parse, while a bad offset
                // quietly becomes 0.
                if (gsdPropInfo.Keyword == "Ext_User_Prm_Data_Const")
                {
                    short offset = (short) ParsePropertyValue<short>(gsdPropInfo.Offset);
                    byte[] bytes = ParseByteArrayProperty(gsdPropInfo.Value);
                    gsdDocument.AddExtUserParamData(new ExtUserParamDataConst(offset, bytes));
                }
                else if (gsdPropInfo.Keyword == "Ext_User_Prm_Data_Ref")
                {
                    short offset = (short) ParsePropertyValue<short>(gsdPropInfo.Offset);
                    // The value is a numeric id parsed like the offset, so text that does not
                    // parse gives id 0.
                    short refId = (short) ParsePropertyValue<short>(gsdPropInfo.Value);
                    gsdDocument.AddExtUserParamData(new ExtUserParamDataRef(offset, refId));
                }

                // Runs for every keyword, including the two handled above; neither has a table
                // entry, so nothing more happens for them.
                ParseGsdSimpleProperty(gsdPropInfo.Keyword, gsdPropInfo.Value, gsdDocument);
            }
        }

        public static string NormalizeLine(string line)
        {
            // Drops everything from the first semicolon on, then trims the line; for example,
            // "Max_Module = 4 ; note" becomes "Max_Module = 4".
            return line.Split(';').First().Trim();
        }

        /// <summary>
        /// Lines that passed through NormalizeLine are already cut at ';', so a ';' comment arrives
        /// here as an empty string. The ';' prefix test matters only for text that was not
        /// normalized first.
        /// </summary>
        public static bool IsCommentLine(string line)
        {
            return string.IsNullOrEmpty(line) || line.StartsWith(";") || line.StartsWith("#");
        }

        private static bool IsPartialStringLine(string line)
        {
            // Callers pass normalized text, so trailing spaces after the backslash are already
            // trimmed and still count as a continuation.
            return line.EndsWith(@"\");
        }

        private static void ParseGsdSimpleProperty(string keyword, string valueStr, GsdDocument gsdDocument)
        {
            // Keywords without a table entry are skipped without error.
            if (PropertyKeyActionMap.TryGetValue(keyword, out var action))
            {
                action(gsdDocument, valueStr);
            }
        }

        /// <summary>
        /// Converts decimal text, or hex text after a "0x" prefix, to byte, sbyte, short, ushort,
        /// int or uint and returns it boxed. Any failure yields 0 of that type, including overflow,
        /// a sign or spaces, since NumberStyles.None allows none of them. Hex uses two's
        /// complement, so "0xFFFF" as short gives -1, while "300" as byte gives 0. The prefix test
        /// is case-sensitive, so "0X10" takes the decimal path and gives 0. Other struct types
        /// return default(T).
        /// </summary>
        public static object ParsePropertyValue<T>(string valueStr) where T : struct
        {
            string stringValue = valueStr;
            NumberStyles style = NumberStyles.None;
            if (valueStr.StartsWith("0x"))
            {
                stringValue = valueStr.Substring(2);
                style = NumberStyles.HexNumber;
            }

            if (typeof(T) == typeof(byte))
            {
                return byte.TryParse(stringValue, style, null, out byte result) ? result : (byte) 0;
            }

            if (typeof(T) == typeof(sbyte))
            {
                return sbyte.TryParse(stringValue, style, null, out sbyte result) ? result : (sbyte) 0;
            }

            if (typeof(T) == typeof(short))
            {
                return short.TryParse(stringValue, style, null, out short result) ? result : (short) 0;
            }

            if (typeof(T) == typeof(ushort))
            {
                return ushort.TryParse(stringValue, style, null, out ushort result) ? result : (ushort) 0;
            }

            if (typeof(T) == typeof(int))
            {
                return int.TryParse(stringValue, style, null, out int result) ? result : 0;
            }

            if (typeof(T) == typeof(uint))
            {
                // Each fallback carries the exact type T, as with 0u here, because callers unbox
                // the result and an int 0 in a uint slot would fail that unboxing.
                return uint.TryParse(stringValue, style, null, out uint result) ? result : 0u;
            }

            if (typeof(T) == typeof(bool))
            {
                // Compares the prefix-stripped text, so "0x1" is true as well as "1"; "true", "01"
                // and everything else give false.
                return stringValue == "1";
            }

            return default(T);
        }

        /// <summary>
        /// Handles only byte arrays: comma-separated hex values with or without a "0x" prefix, so
        /// "0A,0xFF" gives {10, 255}; any bad entry returns defaultValue as a whole.
        /// </summary>
        public static object ParsePropertyValue<T>(string valueStr, T defaultValue)
        {
            if (typeof(T) == typeof(byte[]))
            {
                // An empty value splits into one empty entry, which byte.Parse rejects, so ""
                // yields defaultValue.
                var byteStrings = valueStr.Split(',').Select(v => v.Trim());
                try
                {
                    // Select is lazy, so every parse actually happens inside ToArray. Keeping
                    // ToArray within the try is what routes FormatException and OverflowException
                    // to the fallback.
                    return byteStrings.Select(s => byte.Parse(s.StartsWith("0x") ? s.Substring(2) : s, NumberStyles.HexNumber)).ToArray();
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }

            // For any T other than byte[], valueStr is ignored and the fallback is returned.
            return defaultValue;
        }

        /// <summary>
        /// Unlike the byte[] overload of ParsePropertyValue, entries without "0x" are read as
        /// decimal, and a bad entry throws instead of falling back. So "0x0A, 20" gives {10, 20},
        /// where the other method would read 20 as hex and give 32.
        /// </summary>
        public static byte[] ParseByteArrayProperty(string octetString)
        {
            var byteStrings = octetString.Split(',');
            var byteArray = new byte[byteStrings.Length];
            for (int i = 0; i < byteStrings.Length; i++)
            {
                var byteStr = byteStrings[i].Trim();
                byte byteValue;
                if (byteStr.StartsWith("0x"))
                {
                    byteValue = byte.Parse(byteStr.Substring(2), NumberStyles.HexNumber);
                }
                else
                {
                    // Parses the untrimmed entry, but byte.Parse's default integer style accepts
                    // leading and trailing spaces, so the result matches the trimmed text.
                    byteValue = byte.Parse(byteStrings[i]);
                }

                byteArray[i] = byteValue;
            }

            return byteArray;
        }
    }

    /// <summary>
    /// Collects the pieces of one continued entry for IsHandlingMultiLineParameters. An instance is
    /// used once and discarded as soon as IsCompleted becomes true.
    /// </summary>
    internal class PartialLineContext
    {
        private List<string> Parts = new List<string>();
        public bool IsCompleted = false;

        public void AddContent(string line)
        {
            // Any backslash, not only a trailing one, keeps the context open and drops the text
            // after it. The first line with no backslash is kept whole and completes the entry.
            if (line.Contains("\\"))
            {
                // Keeps the text up to the backslash; for example, "a = 0, \" keeps "a = 0, ".
                Parts.Add(line.Substring(0, line.IndexOf("\\")));
            }
            else
            {
                Parts.Add(line);
                IsCompleted = true;
            }
        }

        public string FullContent
        {
            // Joins the pieces with no separator, so a space left before a backslash is the only
            // gap between one piece and the next.
            get { return string.Join("", Parts.ToArray()); }
        }
    }
}
