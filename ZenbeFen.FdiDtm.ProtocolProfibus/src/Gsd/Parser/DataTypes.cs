/*
 * Defines the serializable records for a GSD slot and a GSD module. Both are marked with
 * DataContract, so only their DataMember properties take part in serialization. A Module holds its
 * name, its config octets (as hex text and as bytes), the input and output signals derived from
 * those bytes, and its extended user parameter entries. Both constructors start their lists empty,
 * so parsers can add to them directly.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Datatypes.Profibus;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    [DataContract]
    internal class Slot
    {
        [DataMember]
        public int Number { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int DefaultModule { get; set; }
        [DataMember]
        public List<int> AllowedModules { get; set; }
        /// <summary>
        /// Only Number and AllowedModules are set here; Name stays null and DefaultModule stays 0
        /// until they are assigned.
        /// </summary>
        public Slot(int number)
        {
            this.Number = number;
            this.AllowedModules = new List<int>();
        }

    }

    [DataContract]
    internal class Module
    {
        /// <summary>
        /// Holds the keyword constants that are matched against GSD lines; as a static nested class
        /// it is not part of the serialized data.
        /// </summary>
        public static class Keywords
        {
            public const string Info_Text = "Info_Text";
            public const string Ext_Module_Prm_Data_Len = "Ext_Module_Prm_Data_Len";
            public const string Module = "Module";
            public const string EndModule = "EndModule";
            public const string Ext_User_Prm_Data_Ref = "Ext_User_Prm_Data_Ref";
            public const string Ext_User_Prm_Data_Const = "Ext_User_Prm_Data_Const";
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Info_Text { get; set; }
        [DataMember]
        public byte Ext_Module_Prm_Data_Len { get; set; }
        [DataMember]
        public List<IExtUserParamData> Ext_User_Prm_Data { get; set; }

        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public List<string> ConfigHexOctets { get; set; }
        [DataMember]
        public byte[] ConfigOctets { get; set; }

        [DataMember]
        public List<ProfibusDatatypeInfo> InputSignals { get; set; }
        [DataMember]
        public List<ProfibusDatatypeInfo> OutputSignals { get; set; }

        /// <summary>
        /// True when no input and no output signals were derived. It reads both lists, which the
        /// constructor creates so they are not null.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.InputSignals.Count == 0 && this.OutputSignals.Count == 0;
            }
        }

        /// <summary>
        /// ConfigOctets is left null until the module config line is parsed.
        /// </summary>
        public Module()
        {
            this.ConfigHexOctets = new List<string>();
            this.InputSignals = new List<ProfibusDatatypeInfo>();
            this.OutputSignals = new List<ProfibusDatatypeInfo>();
            this.Ext_User_Prm_Data = new List<IExtUserParamData>();
        }
    }
}
