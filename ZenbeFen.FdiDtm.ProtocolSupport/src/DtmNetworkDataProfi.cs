/*
 * Extends DtmNetworkData with storage for a single protocol's address data and network data.
 * Subclasses pass formatters and factories into the protected Internal methods. Reads check the
 * protocol id against the one given at construction and return clones. Writes validate and clone
 * the input, store it, then raise change events naming item reference "1". The subclass must
 * assign _NetworkDataContainer before any of these methods run, since none of them creates it.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Fdi.DeviceModelServices.Managed;
    using Fdt;
    using Fdt.Attributes;
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Common;
    using Fdt.Dtm.CommonComponent.Contract.Internal;
    using Fdt.Dtm.Network;
    using INetworkData = Fdt.Dtm.Network.INetworkData;

#pragma warning disable 1591

    internal abstract class DtmNetworkDataProfi : DtmNetworkData
    {
        protected NetworkData _NetworkData;
        protected NetworkDataContainer _NetworkDataContainer;
        private readonly Guid _ExpectedProtocolId;
        /// <summary>
        /// Always the single reference "1", sent with every address and network-data change event.
        /// </summary>
        private readonly FdtList<IdReference> _NetworkDataItems;
        /// <summary>
        /// Throws FdtInvalidValueException for any id other than the expected one, so each instance
        /// serves exactly one protocol.
        /// </summary>
        private static void CheckProtocolId(Guid protocolId, Guid expectedProtocolId)
        {
            if (protocolId != expectedProtocolId)
            {
                throw new FdtInvalidValueException(string.Format($"Protocol '{protocolId}' not supported. Expected '{expectedProtocolId}"));
            }
        }
        protected DtmNetworkDataProfi(IDtmLogger logger, Guid dtmSystemTag, IEnumerable<BusCategory> supportedBusCategories, Guid expectedProtocolId)
            : base(logger, dtmSystemTag, supportedBusCategories)
        {
            _NetworkData = null;
            _ExpectedProtocolId = expectedProtocolId;
            _NetworkDataItems = new FdtList<IdReference>(new IdReference("1"));
        }

        protected AddressInfo GetAddressInfoInternal(Guid protocolId, Action<AddressInfo, StringBuilder> logBuilder)
        {
            LogGetAddressInfoEnter(protocolId);

            // The id is checked before stored data is touched. A stored AddressInfo must exist,
            // and the result is a clone, so callers cannot change the stored entry.
            CheckProtocolId(protocolId, _ExpectedProtocolId);

            // Clone for cross-thread access
            var result = _NetworkDataContainer.AddressInfo.Clone();

            LogGetAddressInfoExit(result, logBuilder);

            return result;
        }

        /// <summary>
        /// Accepts a non-null address info whose first device address has Id 0 or 1; later entries
        /// are not checked. For example, ids [1, 5] pass and [2] throws. The factory turns the
        /// clone into one DeviceAddress, which replaces the stored address info under the input's
        /// ProtocolId.
        /// </summary>
        protected void SetAddressInfoInternal(AddressInfo addressInfo, Action<AddressInfo, StringBuilder> logBuilder, Func<AddressInfo, DeviceAddress> addressInfoCreator)
        {
            LogSetAddressInfoEnter(addressInfo, logBuilder);

            if (addressInfo == null)
            {
                throw new FdtInvalidValueException("Expected addressInfo not null");
            }

            // Cloning first means later changes made by the caller do not reach the stored value.
            var addressInfoClone = addressInfo.Clone();
            if (addressInfoClone.DeviceAddresses == null)
            {
                throw new FdtInvalidValueException("Expected addressInfo.DeviceAddresses not null");
            }

            if (addressInfoClone.DeviceAddresses.Count == 0)
            {
                throw new FdtInvalidValueException("Expected addressInfo.DeviceAddresses count grater than 0");
            }

            switch (addressInfoClone.DeviceAddresses[0].Id)
            {
                case 0:
                case 1:
                    {
                        var setDeviceInfo = addressInfoCreator(addressInfoClone);

                        _NetworkDataContainer.AddressInfo = new AddressInfo
                        {
                            ProtocolId = addressInfoClone.ProtocolId,
                            DeviceAddresses = new FdtList<DeviceAddress>(setDeviceInfo)
                        };
                    }

                    break;
                default:
                    throw new FdtInvalidValueException("Expected addressInfo.DeviceAddresses[0].Id either 0 or 1");
            }

            // Both change events fire after storing: the per-protocol event with the fixed item
            // reference, and the list event with only the new entry.
            var changedAddressInfo = _NetworkDataContainer.AddressInfo;
            RaiseAddressInfoChanged(changedAddressInfo.ProtocolId, _NetworkDataItems);
            var changedAddressInfoList = new List<AddressInfo>
            {
                changedAddressInfo
            };
            RaiseAddressInfoListChanged(changedAddressInfoList);

            LogSetAddressInfoExit();
        }

        /// <summary>
        /// Builds the network data info only on the first call or when forceUpdate is set, taking
        /// the items from the factory and the label as _Label stands at that moment. Later label
        /// changes show only after a forced rebuild.
        /// </summary>
        protected NetworkDataInfo GetNetworkDataInfoInternal(Guid protocolId,
                                                             Func<FdtList<NetworkDataItem>> networkDataItemCreator,
                                                             Action<NetworkDataInfo, StringBuilder> logBuilder,
                                                             bool forceUpdate = false)
        {
            LogNetworkDataInfoEnter(protocolId);

            CheckProtocolId(protocolId, _ExpectedProtocolId);

            if (forceUpdate || _NetworkDataContainer.NetworkDataInfo == null)
            {
                var networkDataItems = networkDataItemCreator();

                _NetworkDataContainer.NetworkDataInfo = new NetworkDataInfo
                {
                    ProtocolId = protocolId,
                    SupportsNetworkInfoValidation = false,
                    NetworkDataItems = networkDataItems,
                    Label = _Label
                };
            }

            // Clone for cross-thread access
            var result = _NetworkDataContainer.NetworkDataInfo.Clone();

            LogNetworkDataInfoExit(result, logBuilder);

            return result;
        }

        /// <summary>
        /// Stores a clone of the network data. Id 0 is stored as 1, and any Id other than 0 or 1
        /// throws, so the stored Id is always 1. Example: an input with Id 0 gives a stored Id of
        /// 1, and the caller's object is unchanged.
        /// </summary>
        protected void SetNetworkDataInternal(NetworkData networkData, Action<NetworkData, StringBuilder> logBuilder)
        {
            LogSetNetworkDataEnter(networkData, logBuilder); ;

            if (networkData == null)
            {
                throw new FdtInvalidValueException("Expected networkData not null");
            }

            var clone = networkData.Clone() as NetworkData;
            if (clone.Id != 0 && clone.Id != 1)
            {
                throw new FdtInvalidValueException("Expected networkData.Id either 0 or 1. Was " + clone.Id);
            }

            switch (clone.Id)
            {
                case 0:
                    _NetworkData = clone;
                    _NetworkData.Id = 1;
                    break;
                case 1:
                    _NetworkData = clone;
                    break;
            }

            // Uses the protocol of the stored address info for the event, or the expected protocol
            // when no address info has been set.
            var protocolId = _NetworkDataContainer.AddressInfo?.ProtocolId ?? _ExpectedProtocolId;
            RaiseNetworkDataInfoChanged(protocolId, _NetworkDataItems);
            LogSetNetworkDataExit();
        }
    }
}
