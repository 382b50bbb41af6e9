/*
 * Holds what the GSD parser collects: network data, modules and slots, all three created empty so
 * callers can add to them at once. ToProcessDataInfo builds process data from the slot list alone,
 * giving one IO signal item per slot, named after that slot.
 */
using Fdt.Dtm.IO;
using Fdt.Dtm.IO.Profibus;
using Fdt.Dtm.Network.Profibus;
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd
{
    class GsdData
    {
        public ProfibusNetworkData NetworkData { get; set; }
        public List<Slot> SlotList;
        public List<Module> ModuleList;

        public GsdData()
        {
            this.SlotList = new List<Slot>();
            this.ModuleList = new List<Module>();
            this.NetworkData = new ProfibusNetworkData();
        }

        public ProcessDataInfo ToProcessDataInfo()
        {
            ProcessDataInfo processDataInfo = new ProcessDataInfo();

            // loop through the slots and add them into the ProcessDataInfo as process data items
            processDataInfo.ProcessDataItems
            = new Fdt.FdtList<ProcessDataItem>();
            // Items follow slot-list order, and with no slots the result holds an empty list
            // rather than null.
            foreach (Slot slot in this.SlotList)
            {
                IOSignalInfo<Dpv1IOSignalInfo> ioSignalInfo = new IOSignalInfo<Dpv1IOSignalInfo>()
                {
                    Descriptor = slot.Name,
                    Label = slot.Name
                };

                processDataInfo.ProcessDataItems.Add(ioSignalInfo);
            }

            return processDataInfo;
        }
    }
}
