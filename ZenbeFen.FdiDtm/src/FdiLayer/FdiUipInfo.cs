/*
 * Serializable description of one user-interface plugin for a device type. It carries identity,
 * labels, assembly path, style, runtime and version, plus an error message that starts empty.
 */
namespace ZenbeFen.FdiDtm.FdiLayer
{
    using System;
    using System.Runtime.Serialization;
    using ZenbeFen.FdiDtm.Common;

    /// <summary>
    /// Holds all info to show uip in rp.
    /// </summary>
    [DataContract]
    internal class FdiUipInfo
    {
        [DataMember]
        public Guid UipId { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string Help { get; set; }

        [DataMember]
        public string AssemblyPath { get; set; }

        [DataMember]
        public string SystemLabel { get; set; }

        [DataMember]
        public string DeviceTypeName { get; set; }

        [DataMember]
        public UipStyle Style { get; set; }

        [DataMember]
        public bool IsRestricted { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string Runtime { get; set; }

        [DataMember]
        public string UipVersion { get; set; }

        /// <summary>
        /// Derived from Style and carries no DataMember attribute, so it is not serialized but is
        /// recomputed after deserialization.
        /// </summary>
        public bool RequiresModalUi
        {
            // Only the Dialog style counts as modal; every other UipStyle value yields false.
            get => Style == UipStyle.Dialog;
        }

        public FdiUipInfo(Guid uipId, string label, string help, string assemblyPath, string systemLabel, string deviceTypeName, UipStyle style, bool isRestricted, string runtime, string uipVersion)
        {
            this.UipId = uipId;
            this.Label = label;
            this.Help = help;
            this.AssemblyPath = assemblyPath;
            this.SystemLabel = systemLabel;
            this.DeviceTypeName = deviceTypeName;
            this.Style = style;
            this.IsRestricted = isRestricted;
            // The constructor never sets an error; a message can be attached later only through
            // the public setter.
            this.ErrorMessage = null;
            this.Runtime = runtime;
            this.UipVersion = uipVersion;
        }
    }
}
