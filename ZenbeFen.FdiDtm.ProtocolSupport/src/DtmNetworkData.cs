/*
 * Implements the shared part of the FDT network-data interface for a DTM: keeping the active
 * protocols, choosing a preferred protocol, raising change events and logging entry and exit.
 * Subclasses supply the address data and network data for each protocol. Interface members are
 * implemented explicitly and forward to public or abstract methods, so calls through the interface
 * and through the class run the same code. Until SetActiveProtocols is called, reads return the
 * supported bus categories, and the preferred protocol is the subclass default.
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

    /// <summary>
    /// A subclass must provide the default and preferred protocol ids, plus the four members that
    /// get and set address data and network data.
    /// </summary>
    internal abstract class DtmNetworkData : INetworkData
    {
        /// <summary>
        /// Identifies this DTM in address and network-data change events.
        /// </summary>
        private readonly Guid _DtmSystemTag;
        /// <summary>
        /// Null until a non-null list is set; while it is null, reads fall back to the supported
        /// categories.
        /// </summary>
        protected Fdt.FdtList<BusCategory> _ActiveProtocols;
        /// <summary>
        /// Set by any SetActiveProtocols call, even one passing null, and never cleared. It
        /// switches GetPreferredProtocol from the default to the active list.
        /// </summary>
        protected bool _SetActiveProtocolsCalled;

        /// <summary>
        /// Starts empty; DtmNetworkDataProfi copies it into the label of the network data info it
        /// builds.
        /// </summary>
        protected string _Label;
        protected readonly List<Guid> _SetAddressInfoCalls;
        protected readonly IEnumerable<BusCategory> _SupportedBusCategories;
        protected readonly IDtmLogger _Logger;

        /// <summary>
        /// Returned by GetPreferredProtocol before any active protocols have been set; if this is
        /// Guid.Empty, that call throws.
        /// </summary>
        protected abstract Guid DefaultProtocolId { get; }

        /// <summary>
        /// Ordered by priority: when several protocols are active, the first id here that is also
        /// active wins.
        /// </summary>
        protected abstract List<Guid> PreferredProtocolIds { get; }


        protected DtmNetworkData(IDtmLogger logger, Guid dtmSystemTag, IEnumerable<BusCategory> supportedBusCategories)
        {
            _Logger = logger;
            _DtmSystemTag = dtmSystemTag;
            _Label = string.Empty;
            _SetAddressInfoCalls = new List<Guid>();
            _SetActiveProtocolsCalled = false;
            _SupportedBusCategories = supportedBusCategories;
        }

        #region INetworkData methods

        /// <summary>
        /// Returns the stored list itself, not a copy, so callers share it with later readers.
        /// </summary>
        public FdtList<BusCategory> GetActiveProtocols()
        {
            if (_Logger.IsLogInfoEnabled)
            {
                _Logger.LogInfo(this, $"--> GetActiveProtocols");
            }

            // With nothing set, builds a fresh list of all supported bus categories on every call,
            // so changes to that list are not kept.
            if (_ActiveProtocols == null)
            {
                var filteredBusCategory = new FdtList<BusCategory>();
                filteredBusCategory.AddRange(_SupportedBusCategories);
                return filteredBusCategory;
            }

            if (_Logger.IsLogInfoEnabled)
            {
                StringBuilder LogMsg = new StringBuilder();
                _ActiveProtocols.AddLogInfo(LogMsg);

                _Logger.LogInfo(this, $"<-- GetActiveProtocols ({LogMsg})");
            }

            return _ActiveProtocols;
        }

        /// <summary>
        /// Stores a clone of the given list with every Radio category changed to Cable, leaving the
        /// caller's list untouched. Passing null clears the stored list back to the
        /// supported-categories fallback, but still counts as a call.
        /// </summary>
        public void SetActiveProtocols(FdtList<BusCategory> activeProtocols)
        {
            if (_Logger.IsLogInfoEnabled)
            {
                StringBuilder LogMsg = new StringBuilder();
                activeProtocols.AddLogInfo(LogMsg);

                _Logger.LogInfo(this, $"--> SetActiveProtocols ({LogMsg})");
            }

            // Set before the null check, so a null list also moves GetPreferredProtocol off the
            // default.
            _SetActiveProtocolsCalled = true;
            var _activeProtocols = activeProtocols;

            if (_activeProtocols != null)
            {
                _activeProtocols = activeProtocols.Clone();
                //clean CommunicationType as masters do not understand radio communication
                foreach (var busCategory in _activeProtocols)
                {
                    if (busCategory.CommunicationType == BusCategory.CategoryType.Radio)
                    {
                        busCategory.CommunicationType = BusCategory.CategoryType.Cable;
                    }
                }
            }

            _ActiveProtocols = _activeProtocols;
            // The event is raised only when a non-null list was stored; clearing raises nothing.
            if (_ActiveProtocols != null)
            {
                RaiseActiveProtocolsChanged(activeProtocols);
            }

            if (_Logger.IsLogInfoEnabled)
            {
                _Logger.LogInfo(this, $"<-- SetActiveProtocols");
            }
        }

        /// <summary>
        /// Picks the protocol to use. Before any SetActiveProtocols call, it returns the default.
        /// When exactly one protocol is active, it returns that one. Otherwise it returns the first
        /// PreferredProtocolIds entry found among the active ids. Example: preferred [A, B] with
        /// active [C, B] gives B; active [C] alone gives C even if C is not preferred. If the
        /// outcome is Guid.Empty, including when there is no match, it throws
        /// FdtInvalidValueException.
        /// </summary>
        public Guid GetPreferredProtocol()
        {
            Guid result = Guid.Empty;

            var activeProtocolIds = new List<Guid>();
            if (!_SetActiveProtocolsCalled)
            {
                result = DefaultProtocolId;
            }
            else
            {
                // After a null set, this returns the supported categories, so the choice is made
                // among those.
                var activeProtocols = GetActiveProtocols();

                foreach (var ap in activeProtocols)
                {
                    activeProtocolIds.Add(ap.ProtocolId);
                }

                if (activeProtocolIds.Count == 1)
                {
                    result = activeProtocolIds[0];
                }
                else
                {
                    foreach (var pId in PreferredProtocolIds)
                    {
                        foreach (var split in activeProtocolIds)
                        {
                            if (pId == split)
                            {
                                result = pId;
                                // The inner break stops at the first active match; the check below
                                // then ends the outer loop, so a lower-priority id cannot override
                                // it.
                                break;
                            }
                        }

                        if (result != Guid.Empty)
                        {
                            break;
                        }
                    }
                }
            }

            if (result != Guid.Empty)
            {
                _Logger.LogInfo(this, $"GetPreferredProtocol {result}");
                return result;
            }

            throw new FdtInvalidValueException(BuildGetPreferredProtocolException());
        }

        /// <summary>
        /// Builds the exception text one entry per line: the preferred ids, the supported
        /// categories with names, and the active categories. The active section uses
        /// GetActiveProtocols, so it shows the supported categories when none were set.
        /// </summary>
        private string BuildGetPreferredProtocolException()
        {
            StringBuilder failureMsgBuilder = new StringBuilder();
            failureMsgBuilder.Append("Preferred protocol not found");
            failureMsgBuilder.Append(Environment.NewLine);

            failureMsgBuilder.Append("  Preferred protocols:");
            failureMsgBuilder.Append(Environment.NewLine);
            foreach (var preferredProtocolId in PreferredProtocolIds)
            {
                failureMsgBuilder.AppendFormat("    {0}{1}",
                    preferredProtocolId,
                    Environment.NewLine);
            }

            failureMsgBuilder.Append("  SupportedBusCategories:");
            failureMsgBuilder.Append(Environment.NewLine);
            foreach (var supportedProtocol in _SupportedBusCategories)
            {
                failureMsgBuilder.AppendFormat("    {0} ({1}){2}",
                    supportedProtocol.ProtocolId,
                    supportedProtocol.ProtocolName,
                    Environment.NewLine);
            }

            failureMsgBuilder.Append("  AtiveProtocols:");
            failureMsgBuilder.Append(Environment.NewLine);
            foreach (var activeProtocol in GetActiveProtocols())
            {
                failureMsgBuilder.AppendFormat("    {0} ({1}){2}",
                    activeProtocol.ProtocolId,
                    activeProtocol.ProtocolName,
                    Environment.NewLine);
            }

            return failureMsgBuilder.ToString();
        }

        /// <summary>
        /// Subclasses serve and store address data and network data per protocol; the explicit
        /// interface members below forward here.
        /// </summary>
        public abstract AddressInfo GetAddressInfo(Guid protocolId);

        public abstract void SetAddressInfo(AddressInfo deviceAddresses);

        public abstract NetworkDataInfo GetNetworkDataInfo(Guid protocolId);

        public abstract void SetNetworkData(NetworkData networkData);

        #endregion

        /// <summary>
        /// These events are internal, so only code in this assembly subscribes directly. The first
        /// two are also reachable through the explicit INetworkData event accessors below.
        /// </summary>
        internal event AddressInfoChangedEventHandler AddressInfoChanged;

        internal event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;

        internal event ActiveProtocolsChangedEventHandler ActiveProtocolsChanged;

        internal event AddressInfoListChangedEventHandler AddressInfoListChanged;

        /// <summary>
        /// Each Raise helper invokes its event null-conditionally, so raising with no subscribers
        /// does nothing. The two per-protocol events also pass _DtmSystemTag.
        /// </summary>
        protected void RaiseNetworkDataInfoChanged(Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
        {
            NetworkDataInfoChanged?.Invoke(
                _DtmSystemTag,
                protocolId,
                changedNetworkDataItems);
        }

        protected void RaiseAddressInfoChanged(Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
        {
            AddressInfoChanged?.Invoke(
                _DtmSystemTag,
                protocolId,
                changedNetworkDataItems);
        }

        protected void RaiseAddressInfoListChanged(List<AddressInfo> addressInfoList)
        {
            AddressInfoListChanged?.Invoke(addressInfoList);
        }

        protected void RaiseActiveProtocolsChanged(FdtList<BusCategory> activeProtocols)
        {
            ActiveProtocolsChanged?.Invoke(activeProtocols);
        }

        /// <summary>
        /// Entry and exit log helpers for subclasses. Helpers that take a formatter delegate call
        /// it only when info logging is enabled, so the message is not built otherwise.
        /// </summary>
        protected void LogGetAddressInfoEnter(Guid protocolId)
        {
            if (_Logger.IsLogInfoEnabled)
            {
                _Logger.LogInfo(this, $"--> GetAddressInfo (protocolId={protocolId})");
            }
        }

        protected void LogGetAddressInfoExit(AddressInfo addressInfo, Action<AddressInfo, StringBuilder> logBuilder)
        {
            if (_Logger.IsLogInfoEnabled)
            {
                StringBuilder LogMsg = new StringBuilder();
                logBuilder(addressInfo, LogMsg);
                _Logger.LogInfo(this, $"<-- GetAddressInfo {LogMsg}");
            }
        }

        protected void LogSetAddressInfoEnter(AddressInfo addressInfo, Action<AddressInfo, StringBuilder> logBuilder)
        {
            if (_Logger.IsLogInfoEnabled)
            {
                StringBuilder LogMsg = new StringBuilder();
                logBuilder(addressInfo, LogMsg);
                _Logger.LogInfo(this, $"--> SetAddressInfo ({LogMsg}");
            }
        }

        protected void LogSetAddressInfoExit()
        {
            if (_Logger.IsLogInfoEnabled)
            {
                _Logger.LogInfo(this, $"<-- SetAddressInfo");
            }
        }

        protected void LogNetworkDataInfoEnter(Guid protocolId)
        {
            if (_Logger.IsLogInfoEnabled)
            {
                _Logger.LogInfo(this, $"--> GetNetworkDataInfo (protocolId={protocolId})");
            }
        }

        protected void LogNetworkDataInfoExit(NetworkDataInfo networkDataInfo, Action<NetworkDataInfo, StringBuilder> logBuilder)
        {
            if (_Logger.IsLogInfoEnabled)
            {
                StringBuilder LogMsg = new StringBuilder();
                logBuilder(networkDataInfo, LogMsg);
                _Logger.LogInfo(this, $"<-- GetNetworkDataInfo ({LogMsg})");
            }
        }

        protected void LogSetNetworkDataEnter(NetworkData networkData, Action<NetworkData, StringBuilder> logBuilder)
        {
            if (_Logger.IsLogInfoEnabled)
            {
                StringBuilder LogMsg = new StringBuilder();
                logBuilder(networkData, LogMsg);
                _Logger.LogInfo(this, $"--> SetNetworkData ({LogMsg}");
            }
        }

        protected void LogSetNetworkDataExit()
        {
            if (_Logger.IsLogInfoEnabled)
            {
                _Logger.LogInfo(this, $"<-- SetNetworkData");
            }
        }

        /// <summary>
        /// Maps the interface property onto the same get and set methods, so the Radio-to-Cable
        /// rewrite and the unset fallback also apply through the property.
        /// </summary>
        FdtList<BusCategory> INetworkData.ActiveProtocols
        {
            get => GetActiveProtocols();
            set => SetActiveProtocols(value);

        }


        /// <summary>
        /// Explicit event accessors attach interface subscribers to the internal events, so the
        /// Raise helpers reach them too.
        /// </summary>
        event AddressInfoChangedEventHandler INetworkData.AddressInfoChanged
        {
            add { AddressInfoChanged += value; }
            remove { AddressInfoChanged -= value; }
        }

        /// <summary>
        /// Explicit implementations forward to the abstract members that subclasses override.
        /// </summary>
        AddressInfo INetworkData.GetAddressInfo(Guid protocolId)
        {
            return GetAddressInfo(protocolId);
        }

        NetworkDataInfo INetworkData.GetNetworkDataInfo(Guid protocolId)
        {
            return GetNetworkDataInfo(protocolId);
        }

        event NetworkDataInfoChangedEventHandler INetworkData.NetworkDataInfoChanged
        {
            add { NetworkDataInfoChanged += value; }
            remove { NetworkDataInfoChanged -= value; }
        }

        void INetworkData.SetAddressInfo(AddressInfo deviceAddresses)
        {
            SetAddressInfo(deviceAddresses);
        }

        void INetworkData.SetNetworkData(NetworkData networkData)
        {
            SetNetworkData(networkData);
        }

        #region internal classes

        /// <summary>
        /// Holds one cached network data info and one address info; DtmNetworkDataProfi reads,
        /// replaces and clones these entries.
        /// </summary>
        protected class NetworkDataContainer
        {
            public NetworkDataInfo NetworkDataInfo { get; set; }

            public AddressInfo AddressInfo { get; set; }
        }

        #endregion
    }
#pragma warning restore 1591
}
