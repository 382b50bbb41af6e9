/*
 * Turns a parsed GSD document into initial per-slot configuration records. Each slot's default
 * module ID and allowed module IDs are resolved to module objects. The default module's parameter
 * list is built from the document's global parameter entries, and a module entry at the same
 * offset replaces the global one. Reference entries are then resolved to their data info and, when
 * that names one, a text entry. All lookups use First, so an ID or reference number missing from
 * the document throws InvalidOperationException.
 */
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd
{
    internal class GsdDocumentHelper
    {
        private GsdDocument GsdDocument;

        public GsdDocumentHelper(GsdDocument gsdDocument)
        {
            GsdDocument = gsdDocument;
        }

        public List<SlotData> GetInitialSlotConfiguration()
        {
            return GsdDocument.SlotList.Select(s => CreateSlotData(s)).ToList();
        }

        public SlotData CreateSlotData(Slot slot)
        {
            var defaultModule = GetModule(slot.DefaultModule);
            // Parameters are built only for the default module; the allowed modules are resolved
            // but get no parameter list here.
            var gsdParams = GetModuleParams(defaultModule);
            var allowedModules = GetModules(slot.AllowedModules);

            return new SlotData(slot, allowedModules, defaultModule, gsdParams);
        }

        public List<Module> GetModules(List<int> moduelsIds)
        {
            return moduelsIds.Select(m => GetModule(m)).ToList();
        }

        public Module GetModule(int moduleId)
        {
            return GsdDocument.ModuleList.First(m => m.ID == moduleId);
        }

        public ExtUserPrmDataInfo GetParamDataInfo(int referenceNumber)
        {
            return GsdDocument.ExtUserPrmDataInfos.First(p => p.ReferenceNumber == referenceNumber);
        }

        public PrmText GetParamText(int referenceNumber)
        {
            return GsdDocument.PrmTexts.First(p => p.ReferenceNumber == referenceNumber);
        }

        public List<GsdParam> GetModuleParams(Module module)
        {
            return GsdDocument.ExtUserParamDataCollection.Select(p => CreateGsdParam(p, module)).ToList();
        }

        private GsdParam CreateGsdParam(IExtUserParamData globalParam, Module module)
        {
            // The list is driven by the global collection, so a module entry is used only when its
            // offset exactly matches a global one. For example, global offsets 0 and 2 with a
            // module entry at 2 give the global entry for 0 and the module entry for 2.
            var modParam = module.Ext_User_Prm_Data.Find(mp => mp.Offset == globalParam.Offset);
            var param = modParam != null ? modParam : globalParam;

            var gsdParam = new GsdParam(param); 

            if (!param.IsConst)
            {
                // The cast relies on every non-constant entry being an ExtUserParamDataRef; any
                // other implementation with IsConst false throws InvalidCastException.
                var refParam = (ExtUserParamDataRef) param;
                gsdParam.ParamInfo = GetParamDataInfo(refParam.ReferenceNumber);
                if(gsdParam.ParamInfo.PrmTextRef.HasValue)
                {
                    gsdParam.ParamText = GetParamText(gsdParam.ParamInfo.PrmTextRef.Value);
                }
            }

            return gsdParam;
        }
    }
}
