// Stands in for: members of FDT 2 .NET standard and Common Components types that the DTM adapter (001) reads: the
// device type information it hands its managers, dataset formats, an operation's failure state.
namespace Fdt.Dtm
{
    using System;
    using System.Runtime.Serialization;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;

    /// <summary>A device type as a frame's user interface shows it.</summary>
    public partial class DeviceTypeInfo
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public string ProductName { get; set; }
        [DataMember] public string ProductRevision { get; set; }
        [DataMember] public string ProductManufacturerName { get; set; }
        [DataMember] public CommunicationCapability CommunicationSupport { get; set; }
        [DataMember] public FdtList<BusCategory> BusCategories { get; set; }
        [DataMember] public DatasetFormats DatasetFormats { get; set; }
        [DataMember] public FdtList<Guid> Roles { get; set; }
        [DataMember] public string Date { get; set; }
        [DataMember] public string Descriptor { get; set; }
        [DataMember] public FdtList<Document> Documents { get; set; }
        [DataMember] public FdtList<FdtBitmapInfo> Bitmaps { get; set; }
        [DataMember] public FdtList<FdtIconInfo> Icons { get; set; }
        [DataMember] public int DtmCategory { get; set; }
        [DataMember] public FdtList<DeviceClassification> DeviceClassifications { get; set; }
    }

    /// <summary>The dataset formats a device type's data can be stored in.</summary>
    public partial class DatasetFormats
    {
        public DatasetFormats(params DatasetFormat[] formats)
        {
            Formats = new FdtList<DatasetFormat>(formats);
        }

        [DataMember] public FdtList<DatasetFormat> Formats { get; set; }
    }

    public partial class DatasetFormat
    {
        public DatasetFormat(Guid id)
        {
            Id = id;
        }

        [DataMember] public Guid Id { get; set; }
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
    using System.Runtime.Serialization;

    public partial class DeviceTypeConfiguration
    {
        /// <summary>The device type's classifications (this stand-in holds one).</summary>
        public FdtList<Fdt.Dtm.DeviceClassification> DeviceClassifications =>
            DeviceClassification == null ? new FdtList<Fdt.Dtm.DeviceClassification>() : new FdtList<Fdt.Dtm.DeviceClassification>(DeviceClassification);

        /// <summary>How the device type communicates (the communication capability under the name the frame side reads).</summary>
        public CommunicationCapability CommunicationSupport => CommunicationCapability;
    }
}

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
    public partial class DtmOperation
    {
        /// <summary>True once the operation ended with an exception (not cancelled).</summary>
        public bool IsFailed => Status == DtmOperationStatus.Failed;
    }
}
