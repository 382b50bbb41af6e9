// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Contract: what the Common Components give a DTM
// (its component, runtime information and custom settings).
namespace Fdt.Dtm.CommonComponent.Contract
{
    using System;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;

    /// <summary>The DTM instance as the Common Components host it.</summary>
    public interface IDtmComponent
    {
        IDtmRuntimeInformation RuntimeInformation { get; }
        IDtmLogger Logger { get; }
        IDtmOperationController DtmOperation { get; }
        Fdt.Frame.Storage.IDataset Dataset { get; }
        Fdt.Dtm.Functions.IFunctionController Functions { get; }
        Fdt.Frame.IFrame FrameApplication { get; }
        Fdt.Communication.ICommunicationChannel ParentCommunicationChannel { get; }
    }

    /// <summary>Settings the frame gave the DTM.</summary>
    public interface IDtmRuntimeInformation
    {
        Guid DtmSystemTag { get; }
        string DtmRootPath { get; }
        IDtmCustomSettings CustomSettings { get; }
        Guid ActiveDeviceType { get; }
        ITypeConfiguration GetDeviceType(Guid deviceTypeId);
        UserInfo UserInfo { get; }
        DtmApplicationState DtmState { get; }
        Fdt.Dtm.OnlineState DtmOnlineState { get; }
    }

    /// <summary>DTM-specific settings, among them the init data (a JSON text).</summary>
    public interface IDtmCustomSettings
    {
        string DtmInitData { get; }
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
    using System.Collections.Generic;
    /// <summary>A device type a DTM supports.</summary>
    public interface ITypeConfiguration
    {
        IdentityInfo Identity { get; }
        FdtList<BusCategory> BusCategories { get; }
        DatasetFormatId DatasetFormatId { get; }
        IEnumerable<Fdt.Dtm.DeviceIdentInfo> GetDeviceIdentInfos(BusCategory busCategory);
    }
}
