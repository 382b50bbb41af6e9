using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using FrameHost.Frame;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Data.Tests;
using ZenbeFen.FdiDtm.FunctionManagement;

namespace ZenbeFen.FdiDtm.Tests
{
    /// <summary>
    /// The DTM behind its licence check: a DTM data folder whose catalog (a copy of the build's template) holds one
    /// HART device type, and the test hooks of the DTM (DtmTestEnvironment) handing each new DTM object a container
    /// with product settings made here (no signed ProductSettings.idtml) and an environment that takes them from the
    /// container. A frame stand-in (examples/FrameHost) hosts the instances, with the stand-in HART device behind
    /// its parent channel.
    /// </summary>
    internal sealed class Dtm : IDisposable
    {
        public const byte Manufacturer = 0x26;
        public const byte DeviceTypeCode = 0x10;

        public Dtm()
        {
            Directory.CreateDirectory(RootPath);
            DeviceType = Catalog.AddDeviceType(CommunicationProtocol.HART, Manufacturer, DeviceTypeCode, "hart_fsk", "7.0", "1.0");
            DtmTestEnvironment.GetIoC = id => NewContainer();
            DtmTestEnvironment.GetDtmDataPath = id => DataPath;
        }

        /// <summary>The DTM data folder with its catalog.</summary>
        public CatalogFolder Catalog { get; } = new CatalogFolder(withTransmitter: false);

        public string DataPath => Catalog.Path;

        public string RootPath => Path.Combine(DataPath, "FDT", "DTMs", "iDTM-FDI");

        public EddGuid DeviceType { get; }

        /// <summary>The product settings the DTM objects get (a licence for every device type unless a test says otherwise).</summary>
        public ProductSettings Settings { get; } = new ProductSettings { DeviceTypeLicense = "any" };

        public HartDevice Device { get; } = new HartDevice(Manufacturer, DeviceTypeCode, 1);

        public ConsoleLogger Logger { get; } = new ConsoleLogger { Level = 1 };

        /// <summary>The DTM type, as the frame creates it.</summary>
        public IDtmConfiguration NewConfiguration() => new DeviceModelConfiguration();

        /// <summary>
        /// A frame component for a new instance of a catalog device type, the HART one behind its device unless given (the
        /// frame knows the DTM type's device types).
        /// </summary>
        public FrameComponent NewComponent(Fdt.Dtm.CommonComponent.Contract.DatasetState state = default, FrameHost.Frame.Dataset dataset = null,
            EddGuid? deviceType = null, ParentChannel channel = null)
        {
            var component = new FrameComponent(RootPath, (Guid)(deviceType ?? DeviceType), channel ?? new ParentChannel(Device), Logger);
            component.Frame.Quiet = true;
            component.AddDeviceTypes(NewConfiguration().GetDeviceTypes(null));
            if (dataset != null)
            {
                component.Dataset = dataset;
            }
            return component;
        }

        /// <summary>A DTM instance initialized by <paramref name="component"/>.</summary>
        public IDeviceModel NewInstance(FrameComponent component, DatasetState state = DatasetState.New)
        {
            IDeviceModel deviceModel = new DeviceModel();
            deviceModel.Initialize(component, state, null, null);
            return deviceModel;
        }

        public static void Release(IDeviceModel deviceModel)
        {
            deviceModel.EndRelease(deviceModel.BeginRelease(false, null, null, null));
        }

        /// <summary>Sends one request as the DTM's user interface (part 016) does and gives the answer it carries.</summary>
        public static T Send<T>(IDeviceModel deviceModel, Fdt.Dtm.DtmRequestMessage request)
        {
            var connector = deviceModel.UserInterfaceConnector;
            var response = connector.EndProcessMessages(connector.BeginProcessMessages(new[] { request }, null, null, null)).Single();
            return ((FunctionManagement.Messages.FdiDeviceModelSignalResponseMessage<T>)response).SignalResult;
        }

        /// <summary>Starts communication (stay connected) and waits until the device is online for the DTM.</summary>
        public static void GoOnline(IDeviceModel deviceModel, FrameComponent component)
        {
            deviceModel.CommunicationController.StartCommunication(ConnectMode.StayConnected);
            if (!WaitFor(() => component.Channel.IsConnected && component.Channel.DeviceTypeCheckResults.Count > 0 && IsOnline(deviceModel)))
            {
                throw new TimeoutException("The DTM did not go online.");
            }
        }

        private static bool IsOnline(IDeviceModel deviceModel)
        {
            var manager = ((CommunicationManager)((FdtLayer.CommunicationControllerProxy)deviceModel.CommunicationController).CommunicationController);
            return manager.IsOnline && manager.IsDmsStarted;
        }

        /// <summary>Waits until <paramref name="condition"/> holds (at most 20 s).</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        private IServiceContainer NewContainer()
        {
            var ioc = DtmServiceContainer.CreateNew();
            ioc.Register<IDtmEnvironment, Environment>(new PerContainerLifetime());
            ioc.RegisterInstance(Settings);
            return ioc;
        }

        public void Dispose()
        {
            DtmTestEnvironment.Cleanup();
            Catalog.Dispose();
        }

        /// <summary>
        /// The DTM's environment in a test: as the DTM's own (DtmEnvironment), but the product settings are not read from
        /// the data folder: they come from the container.
        /// </summary>
        private sealed class Environment : DtmServiceEnvironment, IDtmEnvironment
        {
            private IDtmComponent _DtmComponent;

            public Environment([ZenbeFen.Infrastructure.LightInject.Inject] IServiceContainer ioc) : base(ioc)
            {
                // The DTM type gets its logger from IDtmConfiguration.Initialize, which the licence check stops.
                Logger = new ConsoleLogger { Level = 1 };
            }

            public DtmInitData DtmInitData { get; set; }

            public EddGuid ActiveDeviceType { get; private set; }

            public ITypeConfiguration ActiveDeviceTypeInfo { get; private set; }

            public IDtmComponent DtmComponent
            {
                get => _DtmComponent;
                set
                {
                    _DtmComponent = value;
                    DtmSystemTag = value.RuntimeInformation.DtmSystemTag;
                    DtmRootPath = value.RuntimeInformation.DtmRootPath;
                    DtmDataPath = DtmDataPath ?? DtmRootPath.ToDtmDataPath();
                    Logger = value.Logger;
                    AsyncOperation = value.DtmOperation;
                    DtmInitData = DtmInitData.Parse(value.RuntimeInformation.CustomSettings);
                    ActiveDeviceType = (EddGuid)value.RuntimeInformation.ActiveDeviceType;
                    DtmLanguage = DtmLocalization.DetectDtmLanguage(this);
                    ActiveDeviceTypeInfo = value.RuntimeInformation.GetDeviceType(ActiveDeviceType);
                }
            }
        }
    }
}
