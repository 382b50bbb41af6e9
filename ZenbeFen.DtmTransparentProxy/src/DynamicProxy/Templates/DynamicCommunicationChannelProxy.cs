// Template compiled at run time by DynamicProxyFactory (embedded resource, not part of this assembly's build),
// together with the generated interface IFDT12ChannelOptional. It wraps a communication channel of the DTM: its
// public members implement the channel interfaces and those optional ones that IFDT12ChannelOptional names
// (IFdtChannelScan), and every call goes to a CommunicationChannelProxy. Kept to C# 5 for the framework's CodeDom.
using System;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;

namespace ZenbeFen.DtmTransparentProxy.DynamicProxy
{
    /// <summary>
    /// COM visibility exposes the public members through the listed interfaces, so a frame holding
    /// this object can query any of them, and the same forwarding methods answer each one.
    /// </summary>
    [ComVisible(true)]
    public sealed class DynamicCommunicationChannelProxy : IDynamicProxyCommunicationChannel,
        IFdtChannel,
        IFdtChannelActiveXInformation,
        IFdtChannelSubTopology,
        IFdtCommunication,
        IFdtFunctionBlockData,
        ZenbeFen.DtmTransparentProxy.IFDT12ChannelOptional
    {
        /// <summary>
        /// Stays null until Initialize runs; every forwarding member dereferences it, so any
        /// interface call made before Initialize throws NullReferenceException.
        /// </summary>
        private CommunicationChannelProxy _Channel;

        /// <summary>
        /// Gives a fresh wrapper with no channel; Initialize must be called on it before any
        /// channel member is used.
        /// </summary>
        public static DynamicCommunicationChannelProxy Create()
        {
            return new DynamicCommunicationChannelProxy();
        }

        // IDynamicProxyCommunicationChannel
        public void Initialize(string dtmProxyInstance, IFdtChannel channel, ZenbeFen.DtmTransparentProxy.RuntimeInformation runtimeInformation)
        {
            // Builds the inner proxy from the DTM proxy's instance name, the real channel and the
            // runtime information; calling it again replaces the previous inner proxy.
            _Channel = new CommunicationChannelProxy(dtmProxyInstance, channel, runtimeInformation);
        }

        // IFdtChannel
        public string GetChannelParameters(string parameterPath, string protocolId) { return ((IFdtChannel)_Channel).GetChannelParameters(parameterPath, protocolId); }
        /// <summary>
        /// Each member casts the inner proxy to the interface that declared it, so the call reaches
        /// that interface's implementation even when CommunicationChannelProxy implements it
        /// explicitly; arguments and results pass unchanged.
        /// </summary>
        public bool SetChannelParameters(string parameterPath, string protocolId, string XmlDocument) { return ((IFdtChannel)_Channel).SetChannelParameters(parameterPath, protocolId, XmlDocument); }
        public string GetChannelPath() { return ((IFdtChannel)_Channel).GetChannelPath(); }

        // IFdtChannelActiveXInformation
        public string GetChannelFunctions(string operationState) { return ((IFdtChannelActiveXInformation)_Channel).GetChannelFunctions(operationState); }
        public string GetChannelActiveXGuid(string functionCall) { return ((IFdtChannelActiveXInformation)_Channel).GetChannelActiveXGuid(functionCall); }
        public string GetChannelActiveXProgId(string functionCall) { return ((IFdtChannelActiveXInformation)_Channel).GetChannelActiveXProgId(functionCall); }

        // IFdtChannelSubTopology
        public void OnAddChild(string childsystemTag) { ((IFdtChannelSubTopology)_Channel).OnAddChild(childsystemTag); }
        public void OnRemoveChild(string childsystemTag) { ((IFdtChannelSubTopology)_Channel).OnRemoveChild(childsystemTag); }
        /// <summary>
        /// This one-argument ScanRequest serves IFdtChannelSubTopology; the two-argument overload
        /// below serves IFdtChannelScan, and C# tells them apart by parameter count.
        /// </summary>
        public bool ScanRequest(string invokeId) { return ((IFdtChannelSubTopology)_Channel).ScanRequest(invokeId); }
        public bool ValidateAddChild(string childsystemTag) { return ((IFdtChannelSubTopology)_Channel).ValidateAddChild(childsystemTag); }
        public bool ValidateRemoveChild(string childsystemTag) { return ((IFdtChannelSubTopology)_Channel).ValidateRemoveChild(childsystemTag); }

        // IFdtChannelScan (optional)
        public bool ScanRequest(string invokeId, string request) { return ((IFdtChannelScan)_Channel).ScanRequest(invokeId, request); }
        /// <summary>
        /// Like the scan overload, this cast needs the inner proxy to implement IFdtChannelScan;
        /// otherwise it throws InvalidCastException at call time.
        /// </summary>
        public bool CancelAction(string invokeId) { return ((IFdtChannelScan)_Channel).CancelAction(invokeId); }

        // IFdtCommunication
        public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame) { return ((IFdtCommunication)_Channel).ConnectRequest(callBack, invokeId, protocolId, fieldbusFrame); }
        public bool DisconnectRequest(string invokeId, string fieldbusFrame) { return ((IFdtCommunication)_Channel).DisconnectRequest(invokeId, fieldbusFrame); }
        public bool TransactionRequest(string invokeId, string fieldbusFrame) { return ((IFdtCommunication)_Channel).TransactionRequest(invokeId, fieldbusFrame); }
        /// <summary>
        /// Abort gives nothing back, while the other communication requests return the inner
        /// proxy's bool unchanged.
        /// </summary>
        public void Abort(string fieldbusFrame) { ((IFdtCommunication)_Channel).Abort(fieldbusFrame); }
        public string GetSupportedProtocols() { return ((IFdtCommunication)_Channel).GetSupportedProtocols(); }
        /// <summary>
        /// The three sequence calls each forward only the fieldbus frame; their order is left to
        /// the caller and the inner proxy.
        /// </summary>
        public bool SequenceBegin(string fieldbusFrame) { return ((IFdtCommunication)_Channel).SequenceBegin(fieldbusFrame); }
        public bool SequenceStart(string fieldbusFrame) { return ((IFdtCommunication)_Channel).SequenceStart(fieldbusFrame); }
        public bool SequenceEnd(string fieldbusFrame) { return ((IFdtCommunication)_Channel).SequenceEnd(fieldbusFrame); }

        // IFdtFunctionBlockData
        public bool SelectFBInstance(string systemTag) { return ((IFdtFunctionBlockData)_Channel).SelectFBInstance(systemTag); }
        public string GetFBInstanceData(string systemTag) { return ((IFdtFunctionBlockData)_Channel).GetFBInstanceData(systemTag); }

        // late-bound calls some frames make
        public object invoke(string functionName, params object[] parameters) { return _Channel.invoke(functionName, parameters); }

        public override string ToString()
        {
            // String concatenation calls the inner proxy's ToString; before Initialize the field
            // is null and the result is just the prefix.
            return "DynamicCommunicationChannelProxy:" + _Channel;
        }
    }
}
