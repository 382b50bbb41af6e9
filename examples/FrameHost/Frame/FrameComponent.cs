// Stand-in for the FDT 2 Common Components' hosting of one DTM instance (IDtmComponent and its runtime
// information): what a frame application hands a DeviceModel when it initializes it. The operation controller is
// the Common Components' DtmOperationManager (of the FDT stand-in).
using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Frame;
using Fdt.Frame.Storage;

namespace FrameHost.Frame
{
    public sealed class FrameComponent : IDtmComponent, IDtmRuntimeInformation, IDtmCustomSettings
    {
        private readonly Dictionary<Guid, ITypeConfiguration> _DeviceTypes = new Dictionary<Guid, ITypeConfiguration>();

        public FrameComponent(string dtmRootPath, Guid activeDeviceType, ParentChannel parentChannel, IDtmLogger logger)
        {
            DtmRootPath = dtmRootPath;
            ActiveDeviceType = activeDeviceType;
            Channel = parentChannel;
            Logger = logger;
            DtmOperation = new DtmOperationManager(logger, null, false);
        }

        public Guid DtmSystemTag { get; } = Guid.NewGuid();
        public string DtmRootPath { get; }
        public Guid ActiveDeviceType { get; set; }
        public UserInfo UserInfo { get; } = new UserInfo { Name = "engineer", Level = UserInfo.UserLevel.PlanningEngineer };
        public DtmApplicationState DtmState => default(DtmApplicationState);
        public OnlineState DtmOnlineState => OnlineState.Offline;
        public IDtmCustomSettings CustomSettings => this;
        public string DtmInitData => null;

        public IDtmRuntimeInformation RuntimeInformation => this;
        public IDtmLogger Logger { get; }
        public IDtmOperationController DtmOperation { get; }
        public Dataset Dataset { get; set; } = new Dataset();
        IDataset IDtmComponent.Dataset => Dataset;
        public FrameApplication Frame { get; } = new FrameApplication();
        public Fdt.Dtm.Functions.IFunctionController Functions => Frame;
        public IFrame FrameApplication => Frame;
        public ParentChannel Channel { get; }
        public ICommunicationChannel ParentCommunicationChannel => Channel;

        /// <summary>Keeps the device types the DTM type offered (its catalog), as a frame does.</summary>
        public void AddDeviceTypes(IEnumerable<TypeConfiguration> deviceTypes)
        {
            foreach (var deviceType in deviceTypes)
            {
                _DeviceTypes[deviceType.Identity.Id] = (ITypeConfiguration)deviceType;
            }
        }

        public ITypeConfiguration GetDeviceType(Guid deviceTypeId)
        {
            _DeviceTypes.TryGetValue(deviceTypeId, out var deviceType);
            return deviceType;
        }
    }
}
