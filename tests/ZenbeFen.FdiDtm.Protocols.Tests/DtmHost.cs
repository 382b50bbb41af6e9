using System;
using FrameHost.Frame;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.Tests;

namespace ZenbeFen.FdiDtm.Protocols.Tests
{
    /// <summary>
    /// What the DTM's protocol providers run in: the DTM behind its licence check (<see cref="Dtm"/>: a data folder
    /// whose catalog holds the device types the tests add), the environment the DTM makes for an instance, with a
    /// device stand-in and a user stand-in in its container in place of the DTM's communication manager and user
    /// interface, and a frame component that knows the device types as the DTM type gives them to the frame. DTM
    /// instances made by <see cref="Dtm"/> are the DTM's own.
    /// </summary>
    internal sealed class DtmHost : IDisposable
    {
        public DtmHost()
        {
            var getIoC = DtmTestEnvironment.GetIoC;
            DtmTestEnvironment.GetIoC = id =>
            {
                var ioc = getIoC(id);
                ioc.RegisterInstance<ICommunicationProvider>(Device);
                ioc.RegisterInstance<ISlowCommunicationProtectorProvider>(User);
                return ioc;
            };
            Environment = DtmEnvironment.NewInstance();
            DtmTestEnvironment.GetIoC = getIoC;
        }

        public Dtm Dtm { get; } = new Dtm();

        public IDtmEnvironment Environment { get; }

        public FrameComponent Component { get; private set; }

        public Device Device { get; } = new Device();

        public User User { get; } = new User();

        /// <summary>Stores a device type as a package import does; a document is a file of the type's package folder.</summary>
        public EddGuid AddDeviceType(CommunicationProtocol protocol, int manufacturer, int deviceTypeCode, string communicationProfile, string[] revisions,
            string documentName = null, string documentText = null)
        {
            var deviceType = Dtm.Catalog.AddDeviceType(protocol, manufacturer, deviceTypeCode, communicationProfile, "1.0", revisions);
            if (documentName != null)
            {
                Dtm.Catalog.AddDocument(deviceType, 4, documentName, documentText);
            }
            return deviceType;
        }

        public void SetOption(string name, string value)
        {
            Dtm.Catalog.Execute("INSERT INTO Option (OptionName, OptionValue) VALUES (@Name, @Value)", ("@Name", name), ("@Value", value));
        }

        /// <summary>Makes <paramref name="deviceType"/> the active device type of the environment's component.</summary>
        public void Activate(EddGuid deviceType)
        {
            Component = Dtm.NewComponent(deviceType: deviceType);
            Environment.DtmComponent = Component;
        }

        public void Dispose()
        {
            Environment.Release();
            Dtm.Dispose();
        }
    }
}
