/*
 * Builds the cyclic I/O signal list of a PROFIBUS DP/V1 device from its slot configuration, and
 * keeps each slot's chosen module and lock state. The constructor takes the initial slots from the
 * GSD document, or none, and lays out every selected module's input and output signals in one
 * pass. Each signal gets a bit position in a running input or output image and an id of the form
 * S{slot}M{module}P{index}. ProcessDataInfo is assigned only in the constructor, so later module
 * changes made through UpdateProcessData leave that signal list as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt;
using Fdt.Datatypes.Profibus;
using Fdt.Dtm.IO;
using Fdt.Dtm.IO.Profibus;
using ZenbeFen.FdiDtm.ProtocolProfibus.Gsd;
using ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.FdiDtm.ProtocolProfibus
{
    internal class ProcessDataManager : IProcessDataManager
    {
        public ProcessDataInfo ProcessDataInfo { get; private set; }
        public List<SlotData> SlotData { get; private set; }

        /// <summary>
        /// Each read builds a new array of slot and selected-module pairs, so the result is a
        /// snapshot of the selections at that moment.
        /// </summary>
        public IEnumerable<KeyValuePair<Slot, Module>> SlotActiveModules =>
            SlotData
            .Select(s => new KeyValuePair<Slot, Module>(s.Slot, s.SelectedModule))
            .ToArray();

        /// <summary>
        /// Sizes in bytes of the input and output images, rounded up from the bit totals; every
        /// call to CreateDeviceProcessDataItems sets them.
        /// </summary>
        public ushort CurrentInputLen { get; private set; }
        public ushort CurrentOutputLen { get; private set; }

        /// <summary>
        /// Gives each listed GSD parameter type a PROFIBUS datatype and byte length, e.g. Signed16
        /// maps to Integer with 2 bytes; bit types take a whole byte.
        /// </summary>
        private readonly Dictionary
            <
                GsdParamTypeEnum,
                Tuple
                <
                    ProfibusDatatype /* ProfibusDatatype */,
                    uint /* ByteLength */
                >
            > paramTypeMapping = new Dictionary<GsdParamTypeEnum, Tuple<ProfibusDatatype, uint>>
            {
                { GsdParamTypeEnum.Bit, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Integer, 1) },
                { GsdParamTypeEnum.BitArea, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Integer, 1) },
                { GsdParamTypeEnum.Signed8, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Integer, 1) },
                { GsdParamTypeEnum.Signed16, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Integer, 2) },
                { GsdParamTypeEnum.Signed32, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Integer, 4) },
                { GsdParamTypeEnum.Unsigned8, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Unsigned, 1) },
                { GsdParamTypeEnum.Unsigned16, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Unsigned, 2) },
                { GsdParamTypeEnum.Unsigned32, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Unsigned, 4) },
                { GsdParamTypeEnum.Boolean, new Tuple<ProfibusDatatype, uint>(ProfibusDatatype.Integer, 1) },
            };

        public ProcessDataManager(GsdDocument gsdData)
        {
            // With no GSD document there are no slots, so the process data has no items and both
            // lengths are 0.
            if (gsdData == null)
            {
                SlotData = Enumerable.Empty<SlotData>().ToList();
            }
            else
            {
                  var gsdDocumentHelper = new GsdDocumentHelper(gsdData);
                  SlotData = gsdDocumentHelper.GetInitialSlotConfiguration();
            }

            // SlotData must be set first, since the layout is computed from each slot's selected
            // module.
            CreateProcessData();
        }

        public void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked)
        {
            if (ProcessDataInfo.ProcessDataItems == null) return;

            // First throws when no item has this id; ids are built in
            // CreateModuleProcessDataItems, so the caller must pass one in
            // S{slot}M{module}P{index} form.
            var ioSignalInfo = (IOSignalInfo)ProcessDataInfo.ProcessDataItems.First(item => ((IOSignalInfo)item).Id == id);
            ioSignalInfo.IsLocked = isLocked;
            ioSignalInfo.FrameApplicationTag = frameApplicationTag;
            // The owning slot's lock state follows the signal's lock state.
            UpdateSlotDataLockState(id, isLocked);
        }

        private void UpdateSlotDataLockState(string id, bool isLocked)
        {
            // format is SnMnPn
            var sIndex = id.IndexOf('S');
            var mIndex = id.IndexOf('M');
            var pIndex = id.IndexOf('P');
            // Example: for "S3M12P0" the S, M and P indexes are 0, 2 and 5, so the slot text is
            // "3" and the module text is "12". An id lacking any of the letters makes Substring or
            // int.Parse throw.
            int slotId = int.Parse(id.Substring(sIndex + 1, mIndex - sIndex - 1));
            int moduleId = int.Parse(id.Substring(mIndex + 1, pIndex - mIndex - 1));

            // Locks the slot with this number when it allows the module, so one signal changes
            // the lock state of its own slot only.
            SlotData
                .Where(s => s.Slot.Number == slotId && s.AllowedModules.Any(m => m.ID == moduleId))
                .ToList()
                .ForEach(s => s.IsLocked = isLocked);

        }

        private void CreateProcessData()
        {
            var processDataItems = new FdtList<ProcessDataItem>();
            processDataItems.AddRange(CreateDeviceProcessDataItems(SlotData));
            // An empty layout yields a ProcessDataInfo whose ProcessDataItems is never assigned,
            // which is what SetIOSignalInfo checks before searching.
            ProcessDataInfo = processDataItems.Count == 0 ? new ProcessDataInfo() : new ProcessDataInfo
            {
                ProcessDataItems = processDataItems
            };
        }

        // Helper function that finds the SlotData of each parameter
        // and updates its active module (from module/slot pair in parameter)
        // and its lock state
        public void UpdateProcessData(List<UiParameterData> parameters)
        {
            parameters
            .ForEach(p =>
            {
                // p.Id holds a slot number and p.SelectedId a module ID; Single throws unless
                // exactly one slot and exactly one allowed module match.
                var sDataToUpdate = SlotData.Single(s => s.Slot.Number == int.Parse(p.Id));
                sDataToUpdate.SelectedModule = sDataToUpdate.AllowedModules.Single(am => am.ID == int.Parse(p.SelectedId));
                sDataToUpdate.IsLocked = p.IsLocked;
            });
        }

        public IEnumerable<ProcessDataItem> CreateDeviceProcessDataItems(List<SlotData> slotsData)
        {
            // One offset object is shared by all slots, so bit positions run on across modules,
            // counted separately for inputs and outputs.
            var ioDataOffset = new IODataOffset();

            // ToArray runs the lazy SelectMany now; without it the offsets would still be 0 when
            // the lengths are computed below.
            var ret = slotsData
                .SelectMany(slotData => CreateSlotProcessDataItems(ioDataOffset, slotData))
                .ToArray();

            // Adding 7 rounds up to whole bytes, e.g. 20 bits give (20+7)/8 = 3 bytes, and 48 bits
            // give 6.
            CurrentInputLen = (ushort)((ioDataOffset.InputBitPosition + 7) / 8);
            CurrentOutputLen = (ushort)((ioDataOffset.OutputBitPosition + 7) / 8);

            return ret;
        }

        private IEnumerable<ProcessDataItem> CreateSlotProcessDataItems(IODataOffset ioDataOffset, SlotData slotData)
        {
            // The slot number is cast to byte and serves as the slot in each signal's id and DP/V1
            // info.
            return CreateModuleProcessDataItems(
                ioDataOffset,
                slotData.Slot.Name,
                (byte)slotData.Slot.Number,
                slotData.SelectedModule);
        }

        private IEnumerable<ProcessDataItem> CreateModuleProcessDataItems(IODataOffset ioDataOffset, string slotName, byte slotOffset, Module module)
        {
            var ret = new List<ProcessDataItem>();
            // One index runs across inputs and then outputs, so a module with two inputs and one
            // output gets P0 and P1 for the inputs and P2 for the output.
            var index = (byte)0;
            ret.AddRange(CreateModuleProcessDataItems(ioDataOffset, ref index, slotName, slotOffset, module.ID, SignalType.Input, module.InputSignals));
            ret.AddRange(CreateModuleProcessDataItems(ioDataOffset, ref index, slotName, slotOffset, module.ID, SignalType.Output, module.OutputSignals));
            return ret;
        }

        private IEnumerable<ProcessDataItem> CreateModuleProcessDataItems(
            IODataOffset ioDataOffset,
            ref byte index,
            string slotName,
            byte slotOffset,
            int moduleId,
            SignalType signalType,
            IEnumerable<ProfibusDatatypeInfo> signalDataTypes)
        {
            // A lambda cannot capture a ref parameter, so the index is copied to a local and
            // written back once the signals are built.
            var currentIndex = index;

            var ret = signalDataTypes
                .Select(signal =>
                {
                    var byteLength = signal.ByteLength;
                    // Signals take whole bytes, so a 4-byte signal spans 32 bits and every bit
                    // position is a multiple of 8.
                    var bitLength = (int)byteLength * 8;
                    var bitPosition = 0;

                    // The signal starts at the current end of its image, which then grows by the
                    // signal's length; a type that is neither input nor output keeps position 0
                    // and moves neither image.
                    if (signalType == SignalType.Input)
                    {
                        bitPosition = ioDataOffset.InputBitPosition;
                        ioDataOffset.InputBitPosition += bitLength;
                    }

                    if (signalType == SignalType.Output)
                    {
                        bitPosition = ioDataOffset.OutputBitPosition;
                        ioDataOffset.OutputBitPosition += bitLength;
                    }

                    var profibusSignalInfo = new Dpv1IOSignalInfo
                    {
                        Slot = slotOffset,
                        Index = currentIndex++,
                        Api = 0,
                        DatatypeInfo = signal,
                        BitPosition = (uint)bitPosition,
                        BitLength = (uint)bitLength
                    };

                    // UpdateSlotDataLockState parses this id format back into slot and module
                    // numbers.
                    return new IOSignalInfo<Dpv1IOSignalInfo>
                    {
                        Id = $"S{slotOffset}M{moduleId}P{profibusSignalInfo.Index}",
                        Descriptor = slotName,
                        Label = slotName,
                        SignalType = signalType,
                        ProtocolSpecificInfo = profibusSignalInfo
                    };
                })
                .ToArray();

            // The ToArray above has already run the lambda for every signal, so currentIndex holds
            // the next free index here.
            index = currentIndex;

            return ret;
        }

        /// <summary>
        /// Looks up the parameter's type in paramTypeMapping and throws ArgumentOutOfRangeException
        /// for any type not listed there.
        /// </summary>
        private Tuple<ProfibusDatatype, uint> GetProfibusDatatype(GsdParam gsdParam)
        {
            if (paramTypeMapping.TryGetValue(gsdParam.ParamInfo.Value.ParamType, out Tuple<ProfibusDatatype, uint> mapping))
            {
                return mapping;
            }

            throw new ArgumentOutOfRangeException("ParamType", "Unsupported GSD param type.");
        }

        /// <summary>
        /// A class rather than a struct, so every helper that receives it advances the same shared
        /// positions.
        /// </summary>
        private class IODataOffset
        {
            public int InputBitPosition;
            public int OutputBitPosition;
        }
    }
}
