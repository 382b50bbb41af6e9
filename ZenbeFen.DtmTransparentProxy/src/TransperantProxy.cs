/*
 * Wraps FDT channel objects so that a DTM proxy can hand them out under its own instance names.
 * ChannelProxy holds the wrapped channel and passes IFdtChannel and ActiveX information calls
 * straight through to it. Its two sealed subclasses differ in their instance name suffix and in
 * the extra interfaces they expose. CommunicationChannelProxy passes communication, sub-topology
 * and scan calls on by casting the wrapped channel, and reroutes the ConnectRequest callback. It
 * answers the sequence calls itself with false and takes function block data from the runtime
 * information's container rather than from the channel.
 */
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml;

namespace ZenbeFen.DtmTransparentProxy
{
    [ComVisible(true)]
    public sealed class ProcessChannelProxy : ChannelProxy
    {
        #region Attributes

        /// <summary>
        /// Static, so the running number keeps rising across all DTM proxies in the process: if
        /// four process channel proxies exist already, the next one under proxy "3" is named
        /// "3_pch_4". It is kept apart from CommunicationChannelProxy's counter, so "3_pch_0" and
        /// "3_cch_0" can both exist.
        /// </summary>
        private static int _s_instanceCounter;

        #endregion

        #region Constructors

        /// <summary>
        /// The instance name is the DTM proxy's one with this class's running number, for example "3_pch_0".
        /// </summary>
        internal ProcessChannelProxy(string dtmProxyInstance, IFdtChannel channel, RuntimeInformation runtimeInformation)
            : base(dtmProxyInstance + "_pch_" + (_s_instanceCounter++).ToString(), channel, runtimeInformation)
        {
        }

        #endregion

        #region ToString

        public override String ToString()
        {
            // For example "ProcessChannelProxy:ChannelProxy(_Instance=3_pch_0
            // _InternalChannel=...)", built from the base class format.
            return string.Format("ProcessChannelProxy:{0}", base.ToString());
        }

        #endregion
    }

    [ComVisible(true)]
    public sealed class CommunicationChannelProxy : ChannelProxy, IFdtChannelSubTopology, IFdtCommunication, IFdtFunctionBlockData, IFdtChannelScan
    {
        #region Attributes

        private static int _s_instanceCounter;

        #endregion

        #region Constructors

        /// <summary>
        /// Public for the dynamically compiled channel wrapper, which builds one around each communication channel.
        /// The instance name is the DTM proxy's one with this class's running number, for example "3_cch_0".
        /// </summary>
        public CommunicationChannelProxy(string dtmProxyInstance, IFdtChannel channel, RuntimeInformation runtimeInformation)
            : base(dtmProxyInstance + "_cch_" + (_s_instanceCounter++).ToString(), channel, runtimeInformation)
        {
        }

        #endregion

        #region IFdtCommunication

        /// <summary>
        /// SequenceStart, SequenceEnd and SequenceBegin never reach the wrapped channel; the caller
        /// always gets false.
        /// </summary>
        bool IFdtCommunication.SequenceStart(String fieldbusFrame)
        {
            return false;
        }

        bool IFdtCommunication.SequenceEnd(String fieldbusFrame)
        {
            return false;
        }

        bool IFdtCommunication.ConnectRequest(IFdtCommunicationEvents callBack, String invokeId, String protocolId, String fieldbusFrame)
        {
            // The wrapped channel gets a wrapper around the caller's callback together with this
            // proxy's instance name, not the caller's original callback.
            IFdtCommunicationEvents eventCallback = new OutgoingFdtCommunicationEventsProxy(callBack, _Instance);
            // Like the other forwarding members here, the cast throws InvalidCastException if the
            // wrapped channel does not implement IFdtCommunication.
            return ((IFdtCommunication)_InternalChannel).ConnectRequest(eventCallback, invokeId, protocolId, fieldbusFrame);
        }

        bool IFdtCommunication.SequenceBegin(String fieldbusFrame)
        {
            return false;
        }

        bool IFdtCommunication.DisconnectRequest(String invokeId, String fieldbusFrame)
        {
            return ((IFdtCommunication)_InternalChannel).DisconnectRequest(invokeId, fieldbusFrame);
        }

        void IFdtCommunication.Abort(String fieldbusFrame)
        {
            ((IFdtCommunication)_InternalChannel).Abort(fieldbusFrame);
        }

		String IFdtCommunication.GetSupportedProtocols() {
            // Unlike the other communication members, this one checks for the interface first and
            // returns an empty string instead of throwing when it is missing.
            if (_InternalChannel is IFdtCommunication ifdt)
            {
                return ifdt.GetSupportedProtocols();
            }
            return String.Empty;
        }

        bool IFdtCommunication.TransactionRequest(String invokeId, String fieldbusFrame)
        {
            return ((IFdtCommunication)_InternalChannel).TransactionRequest(invokeId, fieldbusFrame);
        }

		#endregion

		#region IFdtChannelSubTopology

		/// <summary>
		/// The sub-topology calls are forwarded unchanged, and their results are returned as the
		/// wrapped channel gives them.
		/// </summary>
		void IFdtChannelSubTopology.OnRemoveChild(String childsystemTag)
        {
            ((IFdtChannelSubTopology)_InternalChannel).OnRemoveChild(childsystemTag);
        }

        bool IFdtChannelSubTopology.ScanRequest(String invokeId)
        {
            return ((IFdtChannelSubTopology)_InternalChannel).ScanRequest(invokeId);
        }

        void IFdtChannelSubTopology.OnAddChild(String childsystemTag)
        {
            ((IFdtChannelSubTopology)_InternalChannel).OnAddChild(childsystemTag);
        }

        bool IFdtChannelSubTopology.ValidateAddChild(string childsystemTag)
        {
            return ((IFdtChannelSubTopology)_InternalChannel).ValidateAddChild(childsystemTag);
        }

        bool IFdtChannelSubTopology.ValidateRemoveChild(string childsystemTag)
        {
            return ((IFdtChannelSubTopology)_InternalChannel).ValidateRemoveChild(childsystemTag);
        }

        #endregion

        #region IFdtFunctionBlockData

        string IFdtFunctionBlockData.GetFBInstanceData(string systemTag)
        {
            string data = string.Empty;
            // Any exception from the container chain or from the call is swallowed, so the caller
            // gets an empty string and no hint of the failure.
            try
            {
                data = _RuntimeInformation.InterpreterDtmContainer.FdtFunctionBlockData.GetFBInstanceData(systemTag);
            }
			//This error is not expected, because the implementation has to be hosted from the FDT Framework.
			catch (Exception)
			{
			}
			return data;
		}
		bool IFdtFunctionBlockData.SelectFBInstance(string systemTag)
		{
			bool selected = false;
			// As with GetFBInstanceData, a failure is swallowed and shows up only as false.
			try
			{
				selected = _RuntimeInformation.InterpreterDtmContainer.FdtFunctionBlockData.SelectFBInstance(systemTag);
			}
			//This error is not expected, because the implementation has to be hosted from the FDT Framework.
			catch (Exception)
			{
			}
			return selected;
		}
		#endregion

		#region IFdtChannelScan

		/// <summary>
		/// This two-argument ScanRequest belongs to IFdtChannelScan and is separate from the
		/// one-argument IFdtChannelSubTopology.ScanRequest above; each forwards to its own
		/// interface on the wrapped channel.
		/// </summary>
		bool IFdtChannelScan.ScanRequest(string invokeId, string request)
		{
			return ((IFdtChannelScan)_InternalChannel).ScanRequest(invokeId, request);
		}

		bool IFdtChannelScan.CancelAction(string invokeId)
		{
			return ((IFdtChannelScan)_InternalChannel).CancelAction(invokeId);
		}

		#endregion

		#region ToString

		public override String ToString()
        {
            return string.Format("CommunicationChannelProxy:{0}", base.ToString());
        }

        #endregion
    }

    /// <summary>
    /// Base for the channel proxies; it exposes only the interfaces its subclasses choose to add to
    /// what it forwards.
    /// </summary>
    [ComVisible(true)]
    public abstract class ChannelProxy : IFdtChannel, IFdtChannelActiveXInformation    //Interface INotifyPropertyChanged is not allowed. It is handled differently.
    {
        #region Attributes

        /// <summary>
        /// Set only by the three-argument constructor; subclasses cast it to further interfaces as
        /// each call needs them.
        /// </summary>
        protected readonly IFdtChannel _InternalChannel;
        internal readonly RuntimeInformation _RuntimeInformation;
        /// <summary>
        /// The unique name built by the subclass constructors; it is passed on to the event proxy
        /// when a connection is requested.
        /// </summary>
        protected readonly string _Instance;

        #endregion

        #region Constructors

        internal ChannelProxy(string channelProxyInstance, IFdtChannel channel, RuntimeInformation runtimeInformation)
        {
            _Instance = channelProxyInstance;
            _RuntimeInformation = runtimeInformation;
            _InternalChannel = channel;
        }

        /// <summary>
        /// Leaves all three fields null; the forwarding members rely on the other constructor
        /// having set them.
        /// </summary>
        protected ChannelProxy()
        {
        }

        #endregion

        #region IFdtChannel

        string IFdtChannel.GetChannelParameters(string parameterPath, string protocolId)
        {
            return _InternalChannel.GetChannelParameters(parameterPath, protocolId);
        }

        bool IFdtChannel.SetChannelParameters(String parameterPath, string protocolId, string XmlDocument)
        {
            return _InternalChannel.SetChannelParameters(parameterPath, protocolId, XmlDocument);
        }

        String IFdtChannel.GetChannelPath()
        {
            return _InternalChannel.GetChannelPath();
        }

        #endregion

        #region IFDTChannelActiveXInformation

        string IFdtChannelActiveXInformation.GetChannelFunctions(string operationState)
        {
            return ((IFdtChannelActiveXInformation)_InternalChannel).GetChannelFunctions(operationState);
        }

        string IFdtChannelActiveXInformation.GetChannelActiveXGuid(string functionCall)
        {
            return ((IFdtChannelActiveXInformation)_InternalChannel).GetChannelActiveXGuid(functionCall);
        }

        string IFdtChannelActiveXInformation.GetChannelActiveXProgId(string functionCall)
        {
            return ((IFdtChannelActiveXInformation)_InternalChannel).GetChannelActiveXProgId(functionCall);
        }

        #endregion

        #region invoke

        //Some FDTs making use of these functions.
        public object invoke(string functionName, params object[] parameters)
		{
			// A late-bound call by method name on the wrapped object's public instance methods.
			// The parameters are passed as given, and any binding or invocation exception from
			// InvokeMember reaches the caller.
			return _InternalChannel.GetType().InvokeMember(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _InternalChannel, parameters);
		}

        #endregion

        #region ToString

        public override String ToString()
        {
            // The wrapped channel appears through its own ToString, so the output depends on that
            // object.
            return string.Format("ChannelProxy(_Instance={0} _InternalChannel={1})", _Instance, _InternalChannel);
        }

        #endregion
    }
}
