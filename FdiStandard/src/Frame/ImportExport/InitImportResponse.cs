using System;

namespace Fdi.Frame.ImportExport
{
    /// <summary>
    /// Part of Req: 2.5 
    /// Part of Stk: CR0851,CR0863,CR0885.1
    /// Serves as a class for communication data.
    /// Transferring this data will provideinformation on 
    /// the to import file.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class InitImportResponse : FdiDataType<InitImportResponse>
    {
        /// <summary>
        /// This parameter takes the whole file name of the batch file
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public string FullyQualifiedFileName { get; set; }

        /// <summary>
        /// This parameter gets the filter used to choose the batch file
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public int SelectedFilterIndex { get; set; }

        /// <summary>
        /// This parameter helps to set the file
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public uint FileHandle { get; set; }

    }
}
