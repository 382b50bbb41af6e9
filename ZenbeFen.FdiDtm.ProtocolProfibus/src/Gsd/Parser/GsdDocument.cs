/*
 * Holds what is read from a GSD device description. Device-wide flags, limits and identifiers are
 * plain properties, and modules, slots, extended user parameter entries, their info records and
 * parameter text tables are kept in lists. The constructor creates the five lists so callers can
 * add to them at once. DeviceDescriptionReference and the two byte arrays stay null until they are
 * set. Entries added through AddExtUserParamData are kept at most one per offset.
 */
using System;
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    internal class GsdDocument
    {
        public Uri DeviceDescriptionReference { get; set; }
        /// <summary>
        /// When filled through AddExtUserParamData, entries are ordered by the first appearance of
        /// each offset; adding to the list directly skips the offset check.
        /// </summary>
        public List<IExtUserParamData> ExtUserParamDataCollection { get; set; }
        public List<Module> ModuleList { get; set; }
        public List<Slot> SlotList { get; set; }
        public List<ExtUserPrmDataInfo> ExtUserPrmDataInfos { get; set; }
        public List<PrmText> PrmTexts { get; set; }
        public bool ExtraAlarmSapSupp { get; set; }
        public bool Dpv1DataTypes { get; set; }
        public bool Dpv1Slave { get; set; }
        public bool PublisherSupp { get; set; }
        public bool FailSafe { get; set; }
        public bool FailSafeRequired { get; set; }
        public byte MaxDiagDataLen { get; set; }
        public bool DiagnosticAlarmSupp { get; set; }
        public bool ProcessAlarmSupp { get; set; }
        public bool PullPlugAlarmSupp { get; set; }
        public bool StatusAlarmSupp { get; set; }
        public bool UpdateAlarmSupp { get; set; }
        public bool ManufacturerSpecificAlarmSupp { get; set; }
        public bool AlarmTypeModeSupp { get; set; }
        public UInt16 MaxDataLen { get; set; }
        public byte C1MaxDataLen { get; set; }
        public byte DiagUpdateDelay { get; set; }
        public byte AlarmSequenceModeCount { get; set; }
        public UInt16 C1ResponseTimeout { get; set; }
        public bool SyncModeSupp { get; set; }
        public UInt16 IdentNumber { get; set; }
        public bool WDBase1msSupp { get; set; }
        public bool C1ReadWriteSupp { get; set; }
        public bool CheckCfgMode { get; set; }
        public bool PrmBlockStructureSupp { get; set; }
        public bool IsochronModeSupp { get; set; }
        public bool PrmCmdSupp { get; set; }
        public bool ModularStation { get; set; }
        public byte MaxModule { get; set; }
        public byte MaxInputLen { get; set; }
        public byte MaxOutputLen { get; set; }
        public byte MaxUserPrmDataLen { get; set; }
        public bool FreezeModeSupport { get; set; }
        public bool UpdateAlarmRequired { get; set; }
        public bool StatusAlarmRequired { get; set; }
        public bool ManufacturerSpecificAlarmRequired { get; set; }
        public bool DiagnosticAlarmRequired { get; set; }
        public bool ProcessAlarmRequired { get; set; }
        public bool PullPlugAlarmRequired { get; set; }
        public bool PrmBlockStructureRequired { get; set; }
        public bool IsochronModeRequired { get; set; }
        /// <summary>
        /// Both arrays are null after construction; nothing in this class allocates them.
        /// </summary>
        public byte[] UsrPrmData { get; set; }
        public byte[] SlaveUserData { get; set; }

        public GsdDocument()
        {
            this.SlotList = new List<Slot>();
            this.ModuleList = new List<Module>();
            this.ExtUserParamDataCollection = new List<IExtUserParamData>();
            this.ExtUserPrmDataInfos = new List<ExtUserPrmDataInfo>();
            this.PrmTexts = new List<PrmText>();
        }

        /// <summary>
        /// Replaces the entry with the same Offset in place, or appends if there is none, so a
        /// later definition wins while the first entry's position stays. Example: adding offsets 0,
        /// 2 and then 0 again leaves two entries, and the first is the one added last for offset 0.
        /// Matching looks only at Offset and not at the entry type, so a reference entry can
        /// replace a constant one.
        /// </summary>
        public void AddExtUserParamData(IExtUserParamData param)
        {
            int foundAt = this.ExtUserParamDataCollection.FindIndex(p => p.Offset == param.Offset);
            if (foundAt != -1)
            {
                this.ExtUserParamDataCollection[foundAt] = param;
            }
            else
            {
                this.ExtUserParamDataCollection.Add(param);
            }
        }
    }
}
