/*
 * Holds one slot's configuration: its allowed modules, its default module, the selected module
 * (which starts as the default), its built parameters and a lock flag. Only members marked
 * DataMember take part in data contract serialization, so GsdParams and IsLocked are left out.
 */
using System.Runtime.Serialization;
using ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser;
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd
{
    [DataContract]
    internal class SlotData
    {
        public SlotData(Slot slot, List<Module> allowedModules, Module defaultModule, List<GsdParam> gsdParams)
        {
            Slot = slot;
            AllowedModules = allowedModules;
            DefaultModule = defaultModule;
            SelectedModule = defaultModule;
            GsdParams = gsdParams;
        }

        [DataMember]
        public Slot Slot { get; set; }

        [DataMember]
        public List<Module> AllowedModules { get; set; }

        [DataMember] 
        public Module DefaultModule { get; set; }

        [DataMember]
        public Module SelectedModule { get; set; }

        public List<GsdParam> GsdParams { get; set; }

		public bool IsLocked { get; set; }

	}
}
