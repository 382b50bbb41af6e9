/*
 * Implements the PROFINET protocol provider for a DTM. It builds connect and disconnect requests
 * from the first device address held in lazily built network data, and decides after each batch of
 * transaction responses whether to retry or finish. It reports a scanned device from the
 * configured address. It also turns database device types into a single PROFINET bus category and
 * device identification info whose software revisions are matched by major version. Several
 * members return fixed, empty or null results.
 */
using ZenbeFen.Infrastructure.LightInject;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profinet;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profinet;
using Fdt.Dtm.Profinet;
using System;
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.FdiLayer.Extensions;
using ZenbeFen.FdiDtm.Core.Interfaces;
using ZenbeFen.FdiDtm.Data.Queries;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.FdiDtm.ProtocolProfinet
{
    internal class ProtocolProviderProfinet : DtmServiceComponent, ICommunicationProtocolProvider
    {
        /// <summary>
        /// One shared category instance, returned by CreateBusCategories and also used as the key
        /// when PopulateDeviceIdentInfos adds ident info.
        /// </summary>
        private static readonly BusCategory BusCategoryProfinet = new BusCategory(ProfinetInfo.ProtocolId, "PROFINET IO", BusCategory.CategoryType.Device);
        /// <summary>
        /// RetryRequired retries only while currentRetryIndex is below this value, so indices 0 to
        /// 9 can retry and index 10 always finishes.
        /// </summary>
        private const int NumberOfRetries = 10;
        /// <summary>
        /// Starts unset and is created by NetworkData on first read; after that the same instance
        /// is returned.
        /// </summary>
        private DtmNetworkDataProfinet _DtmNetworkDataProfinet;
        private TransactionsConverterProfinet _TransactionsConverter;

        public ProtocolProviderProfinet([Inject] IDtmEnvironment environment)
            : base(environment)
        {
            _DtmNetworkDataProfinet = null;
        }

        public DtmNetworkData NetworkData
        {
            get
            {
                // Built once from the runtime information of the active device type, whose bus
                // categories seed the network data.
                if (_DtmNetworkDataProfinet == null)
                {
                    var dtmRuntimeInformation = DtmComponent.RuntimeInformation;
                    var activeTypeInfo = dtmRuntimeInformation.GetDeviceType(dtmRuntimeInformation.ActiveDeviceType);
                    _DtmNetworkDataProfinet = new DtmNetworkDataProfinet(Env, dtmRuntimeInformation.DtmSystemTag, activeTypeInfo.BusCategories);
                }

                return _DtmNetworkDataProfinet;
            }
        }

        public ITransactionsConverter TransactionsConverter
        {
            // Created on first access with the environment's logger. The cast to
            // IDtmServiceEnvironment throws InvalidCastException if Env does not implement it.
            get { return _TransactionsConverter ?? (_TransactionsConverter = new TransactionsConverterProfinet(((IDtmServiceEnvironment)Env).Logger)); }
        }

        public IProcessDataManager ProcessDataManager => null; // not implemented

        /// <summary>
        /// The network data is read through the NetworkData property, which builds it on first use.
        /// </summary>
        public ConnectRequest NewConnectRequest(Guid dtmSystemTag)
        {
            // Only the first PROFINET device address is used. Casting to the typed address gives
            // the protocol-specific address that goes into the connect request.
            var deviceAddress = ((DtmNetworkDataProfinet)NetworkData).GetAddressInfo(ProfinetInfo.ProtocolId).DeviceAddresses.FirstOrDefault();
            var pnDeviceAddress = deviceAddress as DeviceAddress<PnDeviceAddress>;

            var pnConnectRequest = new PnConnectRequest();
            pnConnectRequest.DtmSystemTag = dtmSystemTag;
            pnConnectRequest.Address = pnDeviceAddress.ProtocolSpecificDeviceAddress;
            // Manufacturer and device type come from the environment's active device type and are
            // cast to ushort to fit the request fields.
            pnConnectRequest.ManufacturerId = (ushort)Env.ActiveDeviceType.Manufacturer;
            pnConnectRequest.DeviceTypeId = (ushort)Env.ActiveDeviceType.DeviceType;
            pnConnectRequest.LocalIndex = 1;

            return pnConnectRequest;
        }

        public DisconnectRequest NewDisconnectRequest(Guid communicationReference)
        {
            return new PnDisconnectRequest(communicationReference, true);
        }

        public void GetPortInfo(ManualDtmOperation<PortInfo> dtmOperation)
        {
            // Completes the operation at once with an empty port list.
            dtmOperation.SetResult(new PortInfo(new FdtList<Port>()));
        }

        public void SetOnlineState(bool isOnline)
        {
        }

        public BusCategory ToBusCategory(Guid protocolId)
        {
            return protocolId.ToProfinetBusCategory();
        }

        /// <summary>
        /// The list is checked as a whole. A timeout in any response below the retry limit calls
        /// onRetry once, and anything else calls onFinished once.
        /// </summary>
        public void RetryRequired(FdtList<TransactionResponse> transactionResponse, int currentRetryIndex, Action onFinished, RetryDelegate onRetry)
        {
            // A null or empty list throws before either callback runs, so a caller never gets
            // neither onRetry nor onFinished without an exception.
            if (transactionResponse == null || transactionResponse.Count == 0)
            {
                throw new ArgumentException("Expected at least one response", "transactionResponse");
            }

            // A null response or null error information counts as not a timeout.
            if (currentRetryIndex < NumberOfRetries && transactionResponse.Any(response => response?.ErrorInformation?.Error == CommunicationErrors.Timeout))
            {
                onRetry.Invoke(null);
            }
            else
            {
                onFinished.Invoke();
            }
        }

        public void CommunicationExceptionOccurred(Exception ex)
        {
            // ignored
        }

        public void HardwareScan(ManualDtmOperation<DeviceScanInfo> dtmOperation, DtmOperationCancellationToken cancellationToken, Guid protocolId, IProgressConnector progressConnector)
        {
            // Any exception while reading the address, including a failed cast or an empty address
            // list, goes to the operation through SetException and is not thrown to the caller.
            try
            {
                var deviceScanInfo = GetDeviceScanInfo();

                dtmOperation.SetResult(deviceScanInfo);
            }
            catch (Exception ex)
            {
                dtmOperation.SetException(ex);
            }
        }

        public DeviceTypeCheckResult GetDeviceTypeCheckResult(DeviceScanInfo deviceScanInfo)
        {
            return DeviceTypeCheckResult.Ok;
        }

        private DeviceScanInfo GetDeviceScanInfo()
        {
            // The network data is resolved from the container here, not taken from the NetworkData
            // property. The first address entry is used.
            var addressInfo = IoC.GetInstance<INetworkData>().GetAddressInfo(ProfinetInfo.ProtocolId);
            var deviceAddress = (addressInfo.DeviceAddresses[0] as DeviceAddress<PnDeviceAddress>).ProtocolSpecificDeviceAddress;

            return new DeviceScanInfo<PnDeviceScanInfo>(new PnDeviceScanInfo
            {
                Address = deviceAddress,
                BusProtocol = PnBusProtocol.Pn,
                BusProtocolId = ProfinetInfo.ProtocolId
            });
        }

        public event ProcessDataChangedEventHandler ProcessDataChanged;

        public ProcessDataInfo GetProcessDataInfo(Guid protocolId)
        {
            return null;
        }

        public void SetIoSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked)
        {
            // ignored
        }

        public List<UiParameterData> GetBusMasterParameters()
        {
            return null;
        }

        public void SetBusMasterParameters(List<UiParameterData> configuration)
        {
            // not implemented
        }

        public BusCategoryList CreateBusCategories(IEnumerable<DbCommunicationInterface> communicationInterfaces)
        {
            // Every interface must map to profinet_io. The first one that does not throws, so no
            // partial list is returned. An empty input still yields the PROFINET category.
            foreach (var communicationInterface in communicationInterfaces)
            {
                if (communicationInterface.Name.ToCommunicationProfile() != CommunicationProfile.profinet_io)
                {
                    throw new ArgumentOutOfRangeException($"CommunicationProfile '{communicationInterface.Name}' not supported.");
                }
            }

            // The result holds exactly one category whatever the number of interfaces.
            var result = new BusCategoryList
            {
                Protocol = CommunicationProtocol.Profinet
            };
            result.Add(BusCategoryProfinet);

            return result;
        }

        public IEnumerable<int> GetDeviceRevisions(IDbDeviceType dbDeviceType)
        {
            yield break;
        }

        public string GetDeviceIdentNumber(IDbDeviceType dbDeviceType)
        {
            return null;
        }

        public void PopulateDeviceIdentInfos(DeviceTypeConfiguration typeConfiguration, IDbDeviceType dbDeviceType)
        {
            // Only the first communication interface decides the profile. First() throws
            // InvalidOperationException when there are none, and a non-PROFINET profile throws in
            // NewDeviceIdentInfo.
            var deviceIdentInfo = NewDeviceIdentInfo(dbDeviceType.ManufacturerCode, dbDeviceType.DeviceTypeCode, dbDeviceType.DeviceRevisions, dbDeviceType.CommunicationInterfaces.First().Name.ToCommunicationProfile());
            typeConfiguration.AddDeviceIdentInfo(BusCategoryProfinet, new DeviceIdentInfo<PnDeviceIdentInfo>(DeviceSupportLevel.NotSupported, (PnDeviceIdentInfo)deviceIdentInfo));
        }

        private ProtocolDeviceIdentInfo NewDeviceIdentInfo(int manufacturerId, int deviceTypeId, IEnumerable<DbDeviceRevision> deviceRevisions, CommunicationProfile communicationProfile)
        {
            PnDeviceIdentInfo result;
            // profinet_io is the only accepted profile; any other value throws
            // ArgumentOutOfRangeException.
            if (communicationProfile == CommunicationProfile.profinet_io)
            {
                result = CreatePnDeviceIdentInfo(manufacturerId, deviceTypeId, deviceRevisions);
            }
            else
            {
                throw new ArgumentOutOfRangeException($"Expected {CommunicationProfile.profinet_io}. Was {communicationProfile}.");
            }

            return result;
        }

        private PnDeviceIdentInfo CreatePnDeviceIdentInfo(int manufacturerId, int deviceTypeId, IEnumerable<DbDeviceRevision> deviceRevisions)
        {
            var softwareRevisions = CreatePnSoftwareRevisionDeviceIdentValue(deviceRevisions);

            // Convert.ToUInt32 throws OverflowException for negative manufacturer or device type
            // codes.
            var result = new PnDeviceIdentInfo(
                ProfinetInfo.ProtocolId,
                new DeviceIdentValue<PnDTMSupportLevel>(PnDTMSupportLevel.NotSupported),
                new DeviceIdentValue<uint>(Convert.ToUInt32(manufacturerId)),
                new DeviceIdentValue<uint>(Convert.ToUInt32(deviceTypeId)),
                new DeviceIdentValue<PnDeviceRole>(PnDeviceRole.PnIODevice),
                DeviceIdentValueAny.String, // PnNetworkComponentDeviceIdentValue
                DeviceIdentValueAny.String, // OrderNumberDeviceIdentValue
                softwareRevisions, // SoftwareRevisionDeviceIdentValue
                DeviceIdentValueAny.String, // HardwareRevisionDeviceIdentValue
                DeviceIdentValueAny.Int,    // InstanceIdentifierDeviceIdentValue
                DeviceIdentValueAny.Int);   // PortCountDeviceIdentValue

            return result;
        }

        /// <summary>
        /// Produces one regular expression per database revision, each matching on the major
        /// version only.
        /// </summary>
        private DeviceIdentValue<string> CreatePnSoftwareRevisionDeviceIdentValue(IEnumerable<DbDeviceRevision> deviceRevisions)
        {
            var result = new DeviceIdentValue<string>()
            {
                RegularExpressions = new FdtList<RegularExpression>()
            };

            // DbDeviceRevision is source format, Profinet is used here target format
            result.RegularExpressions.AddRange(deviceRevisions.Select(rev =>
            {
                // Example: "2.1.3" splits at most once into "2" and "1.3", so majorVersion is 2
                // and the pattern is V2\..* . This matches any revision text starting with "V2.".
                // If the first part is not an integer, TryParse leaves 0 and the pattern becomes
                // V0\..* . Revisions "2.0" and "2.1" give the same pattern twice.
                int.TryParse(rev.DeviceRevision.Split(new[] { '.' }, 2).First(), out var majorVersion);
                return new RegularExpression(String.Format("V{0}\\..*", majorVersion));
            }));

            return result;
        }

        public string GetDeviceTypeInfo(Guid deviceType)
        {
            return null;
        }
    }
}
