/*
 * Forwards outgoing calls from the DTM adapter's execution engine to an FDT 1.x frame application
 * and returns the frame's results to the caller. Execute accepts only FDT-type signals and passes
 * them to ExecuteFdtCall, which picks a handler by the signal's interface type. Each handler then
 * matches the exact request signal, turns DtmReference and DtmChannel arguments into system tags
 * and channel paths, and calls the matching Fdt100 interface. Before calls arrive, the owner must
 * supply the frame application, parent communication, child channels and lifetime manager through
 * the setters. The threads that run calls share state for reference-counting DTM instances,
 * merging concurrent OnProgress calls, and a background progress ticker that runs during
 * prepare-to-release.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using static ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.FDTSignals;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.FDT12Host;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Adaptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using DtmAccessService = ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology.DtmAccessService;
using ZenbeFen.DtmAdapter.Core;

using Fdt100 = Jigfdt.Fdt100;
using IFdtCommunicationDataContainer = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationDataContainer;
using IFdtCommunicationEventsDataContainer = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer;
using IDtmEventsDataContainer = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IDtmEvents;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.OutgoingScheduler
{
    /// <summary>
    /// Implements ISyncCallExecution, so every call runs synchronously on the caller's thread and
    /// returns its result as an object. Calls to another DTM and communication-event calls go to
    /// per-instance Dtm and FDTChannel objects instead of the frame.
    /// </summary>
    internal sealed class Scheduler : DtmAdapterServiceComponent, ISyncCallExecution
    {
        #region AutoProgress message to dtm

        /// <summary>
        /// Background ticker that sends periodic OnProgress events for the adapter's own system tag
        /// until it is stopped or reaches 100 percent. Each instance runs at most one loop thread
        /// at a time.
        /// </summary>
        private class AutoProgress
        {
            /// <summary>
            /// Wait between two progress ticks. With a step of 4 percent, the run from 0 to 100
            /// takes 26 ticks, about 65 seconds.
            /// </summary>
            private const int DelayBetweenProgressInMs = 2500;
            private const int TimeBeforeAutoStopInMs = 60000;

            #region member variables

            private readonly Scheduler _Scheduler;
            /// <summary>
            /// Non-null while a loop is started or running. Start uses it as the "already started"
            /// marker, and the loop thread waits on it between ticks.
            /// </summary>
            private ManualResetEvent _TerminateEvent;
            /// <summary>
            /// Loop thread. Stop swaps it out with CompareExchange so that only one concurrent Stop
            /// joins and disposes.
            /// </summary>
            private Thread _Thread;

            #endregion member variables

            public AutoProgress(Scheduler scheduler)
            {
                _Scheduler = scheduler;
                _Thread = null;
                _TerminateEvent = null;
            }

            /// <summary>
            /// The message argument is not passed to the loop, which always sends an empty text. A
            /// background thread starts only when no terminate event is installed yet.
            /// </summary>
            internal void Start(string message)
            {
                var terminateEvent = new ManualResetEvent(false);
                // The compare-and-swap lets exactly one concurrent Start install its event and
                // create the thread. The others find a non-null event and fall through.
                if (Interlocked.CompareExchange(ref _TerminateEvent, terminateEvent, null) == null)
                {
                    _Thread = new Thread(DummyProgressLoop);
                    _Thread.IsBackground = true;
                    _Thread.Name = "SHUTDOWN[" + ((IDtmAdapterServiceEnvironment)_Scheduler.Env).DtmAdapterSystemTag + "] - DummyProgressLoop";
                    _Thread.Start();
                }
                else
                {
                    // The losing caller's event was never published, so it is disposed here and
                    // the running loop continues unchanged.
                    terminateEvent.Dispose();
                }
            }

            /// <summary>
            /// Does nothing when no thread is recorded or when another Stop already took it.
            /// Otherwise it blocks until the loop thread has exited.
            /// </summary>
            internal void Stop()
            {
                var thread = _Thread;
                if (thread != null && Interlocked.CompareExchange(ref _Thread, null, thread) == thread)
                {
                    _TerminateEvent.Set(); // signal the thread to terminate the loop
                    thread.Join(); // wait until the thread has closed
                    // Disposal happens only after Join, so the loop never waits on a disposed
                    // handle. Clearing the field afterwards lets a later Start create a new loop.
                    _TerminateEvent.Dispose();
                    _TerminateEvent = null;
                }
            }

            /// <summary>
            /// Sends the OnProgress tick through the scheduler's own OnProgress handling, so ticks
            /// are merged with real DTM progress calls. The loop ends when the terminate event is
            /// set or after the 100 percent tick.
            /// </summary>
            private void DummyProgressLoop()
            {
                string message = "";
                short percent = 0;
                bool show = false;
                short stepSize = 4;

                while (true)
                {
                    try
                    {
                        // WaitOne returns true only when Stop has set the event. A timeout of 2500
                        // ms returns false and leads to the next tick.
                        if (_TerminateEvent.WaitOne(DelayBetweenProgressInMs))
                        {
                            break;
                        }
                        var signal = IDtmEvents.OnProgress.Request;
                        // The progress is reported under the adapter's own system tag, wrapped as
                        // a host DTM reference, because DtmReferenceToSystemTag requires a
                        // DtmReference.
                        var dtmReference = new HostDtmReference(((IDtmAdapterServiceEnvironment)_Scheduler.Env).DtmAdapterSystemTag);
                        var info = new CallRuntimeInformation(null, null, signal,
                            new object[] { dtmReference, message, percent, show });

                        // This calls the private IDtmEvents handler directly, without Execute or
                        // ExecuteFdtCall, so this call gets no Enter/Exit logging.
                        _Scheduler.ExecuteIDtmEventsCall(signal, info);

                        // Trace: the ticks send 0, 4, ..., 96, 100. After the 100 tick, percent
                        // becomes 104 and the loop breaks. The last event sent is therefore 100
                        // percent with show false.
                        percent += stepSize;
                        if (percent > 100)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        #endregion AutoProgress message to dtm

        /// <summary>
        /// Source of the frame's topology, events, audit trail, container, dialog and ActiveX
        /// interfaces. It is read on every call of those handlers.
        /// </summary>
        private FrameApplicationReference _FrameApplication;
        /// <summary>
        /// Frame-side communication interface used for all IFdtCommunication requests. It is null
        /// until SetCommunication and after ReleaseCommunication.
        /// </summary>
        private Fdt100.IFdtCommunication _ParentCommunication;
        /// <summary>
        /// Child channels by channel path. They receive IFdtCommunicationEvents calls from the
        /// adapter.
        /// </summary>
        private FDTChannelCollection _ChildChannels;
        /// <summary>
        /// DTM objects obtained through GetDtmForSystemTag, keyed by instance and reference, each
        /// with a use count.
        /// </summary>
        private DtmCollection _DtmCollection;
        /// <summary>
        /// Created on the first OnApplicationClosed call that carries a second parameter, then
        /// reused for later ones.
        /// </summary>
        private OnApplicationClosedDelegateObject _OnApplicationClosedDelegateObject;
        private ApplicationLifetimeManager _ApplicationLifetimeManager;
        private FDT12Host _Host;

        #region Synchronization to avoide reentrant OnProgress calls
        /// <summary>
        /// Guards _OnProgressActive and _nextOnProgress. The frame call itself is made outside this
        /// lock.
        /// </summary>
        private readonly object _OnlyOneProgressCallLock;
        /// <summary>
        /// True while one thread is draining _nextOnProgress to the frame. Other threads only
        /// replace the pending call.
        /// </summary>
        private bool _OnProgressActive;
        /// <summary>
        /// Latest OnProgress call that has not been sent yet. Each new call overwrites the previous
        /// pending one.
        /// </summary>
        private OnProgressCall _nextOnProgress;

        // Check if last call is still active

        private readonly object _lastFinishedOnProgressLock;
        /// <summary>
        /// Last call with 100 percent and show false. It is used to skip an identical repeat and is
        /// dropped once it is at least 2 seconds old.
        /// </summary>
        private OnProgressCall _lastFinishedOnProgress;
        #endregion //Synchronization to avoide reentrant OnProgress calls

        #region Synchronization for get_PreparedToReleaseAsync
        /// <summary>
        /// Ticker that runs between StartPrepareToReleaseAutoProgress and
        /// StopPrepareToReleaseAutoProgress.
        /// </summary>
        private Scheduler.AutoProgress _PrepareToReleaseAutoProgress;
        /// <summary>
        /// Latched to true once OnPreparedToRelease has been handled. From then on no new ticker
        /// can start.
        /// </summary>
        private bool _OnPreparedToReleaseCalled;
        private readonly object _PrepareToReleaseAutoProgressSyncObject;
        #endregion //Synchronization for get_PreparedToReleaseAsync

        /// <summary>
        /// _ChildChannels and _OnApplicationClosedDelegateObject keep their default null here. The
        /// frame, communication, channels and lifetime manager come from the setters.
        /// </summary>
        internal Scheduler(IDtmAdapterEnvironment env, FDT12Host host) : base(env)
        {
            _ApplicationLifetimeManager = null;
            _FrameApplication = null;
            _OnlyOneProgressCallLock = new object();
            _nextOnProgress = null;
            _lastFinishedOnProgressLock = new object();
            _lastFinishedOnProgress = null;
            _ParentCommunication = null;
            _DtmCollection = new DtmCollection();
            _Host = host;
            _PrepareToReleaseAutoProgress = null;
            _OnPreparedToReleaseCalled = false;
            _PrepareToReleaseAutoProgressSyncObject = new object();
        }

        /// <summary>
        /// Expects SetApplicationLifetimeManager to have been called, because TerminateDASServer is
        /// called before any reference is cleared.
        /// </summary>
        public override void Release()
        {
            _ApplicationLifetimeManager.TerminateDASServer();

            _ApplicationLifetimeManager = null;
            _FrameApplication = null;
            _Host = null;
            _DtmCollection = null;
            _ParentCommunication = null;
            base.Release();
        }

        /// <summary>
        /// Until this is called, IFdtCommunication requests have no frame interface to call.
        /// </summary>
        internal void SetCommunication(Fdt100.IFdtCommunication communication)
        {
            _ParentCommunication = communication;
        }

        /// <summary>
        /// After this, IFdtCommunication requests have no frame interface until SetCommunication is
        /// called again.
        /// </summary>
        internal void ReleaseCommunication()
        {
            _ParentCommunication = null;
        }

        /// <summary>
        /// Needed before any IFdtCommunicationEvents call, which looks channels up by path.
        /// </summary>
        internal void SetChannels(FDTChannelCollection channels)
        {
            _ChildChannels = channels;
        }

        /// <summary>
        /// Rejects null through the contract check. Release relies on this instance.
        /// </summary>
        public void SetApplicationLifetimeManager(ApplicationLifetimeManager applicationLifetimeManager)
        {
            DbC.RequireParameterNotNull(this, applicationLifetimeManager);
            _ApplicationLifetimeManager = applicationLifetimeManager;
        }

        /// <summary>
        /// Required before any topology, events, audit trail, container, dialog or ActiveX call,
        /// since those handlers read their interfaces from this reference.
        /// </summary>
        public void SetFrameApplicationReference(FrameApplicationReference frameApplication)
        {
            _FrameApplication = frameApplication;
        }

        #region Synchronization for get_PreparedToReleaseAsync

        // in case DTM gets called shortly before termination we have to avoid double calls.
        // If we are still starting the autoProgress in get_PreparedToReleaseAsync and immediately switching to OnPreparedToRelease,
        // we need synchronization between the two
        //
        // returns true if progress shal be sent,
        // false if not (meaning progress shall NOT be sent)
        internal bool StartPrepareToReleaseAutoProgress()
        {
            // Both checks and the ticker start share the lock with
            // StopPrepareToReleaseAutoProgress. A stop can therefore never run between the checks
            // and the start.
            lock (_PrepareToReleaseAutoProgressSyncObject)
            {
                // dtm has left its OnPreparedToRelease already and we must not sent progress anymore
                if (_OnPreparedToReleaseCalled)
                {
                    return false;
                }
                // A ticker is already running, so a second request starts nothing and reports
                // false.
                if (_PrepareToReleaseAutoProgress != null)
                {
                    return false;
                }
                // start progressing to keep terminate shutdown happy
                _PrepareToReleaseAutoProgress = new AutoProgress(this);
                _PrepareToReleaseAutoProgress.Start("ShutDown"); // message not yet used in progress stub
            }
            return true;
        }

        /// <summary>
        /// When onPreparedToRelease is true, the flag is latched first, so any later
        /// StartPrepareToReleaseAutoProgress returns false.
        /// </summary>
        internal void StopPrepareToReleaseAutoProgress(bool onPreparedToRelease = false)
        {
            lock (_PrepareToReleaseAutoProgressSyncObject)
            {
                if (onPreparedToRelease)
                {
                    _OnPreparedToReleaseCalled = true;
                }
                // stop progressing
                if (_PrepareToReleaseAutoProgress != null)
                {
                    // Stop joins the loop thread while the lock is held. A concurrent Start waits
                    // until the old thread has ended.
                    _PrepareToReleaseAutoProgress.Stop();
                    _PrepareToReleaseAutoProgress = null;
                }
            }
        }

        #endregion //Synchronization for get_PreparedToReleaseAsync


        #region ISyncCallExecution Member

        /// <summary>
        /// Only FDT signals (calls to the frame) are executed. Any other signal type fails the
        /// contract and returns null.
        /// </summary>
        object ISyncCallExecution.Execute(ICallContainer outgoingCall)
        {
            // The call container is expected to be a CallRuntimeInformation. Its signal decides
            // the path taken.
            CallRuntimeInformation info = outgoingCall as CallRuntimeInformation;
            object returnValue = null;

            // FDT calls
            if (info.DTMStateMachineSignal.GetSignalType() == HostSignalType.FDT)
            {
                // Only FDT-type signals, which go to the frame, reach the dispatcher.
                returnValue = ExecuteFdtCall(info);
            }
            // unknown calls
            else
            {
                DbC.Fail(this, "Execution engine doesn't support the signal type.");
            }

            return returnValue;
        }

        #endregion


        #region Required execute methods 

        /// <summary>
        /// Dispatches on the request signal's interface type. Each branch logs Enter before the
        /// call and Exit with the return value after it. Exit is logged only when the handler
        /// returns normally.
        /// </summary>
        private object ExecuteFdtCall(CallRuntimeInformation info)
        {
            object returnValue = null;

            // Any signal that is not a RequestSignal becomes null here and fails the contract
            // check below.
            RequestSignal requestSignal = info.DTMStateMachineSignal as RequestSignal;
            DbC.RequireParameterNotNull(this, requestSignal);

            if (requestSignal.GetInterfaceType() == typeof(IFdtCommunication.Outgoing))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IFdtCommunication." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIFdtCommunicationCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IFdtCommunication." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            else if (requestSignal.GetInterfaceType() == typeof(IFdtTopology))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IFdtTopology." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIFdtTopologyCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IFdtTopology." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            else if (requestSignal.GetInterfaceType() == typeof(IDtmEvents))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IDtmEvents." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIDtmEventsCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IDtmEvents." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            else if (requestSignal.GetInterfaceType() == typeof(IDtmAuditTrailEvents))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IDtmAuditTrailEvents." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIDtmAuditTrailEventsCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IDtmAuditTrailEvents." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            else if (requestSignal.GetInterfaceType() == typeof(IFdtContainer))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IFdtContainer." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIFdtContainerCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IFdtContainer." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            else if (requestSignal.GetInterfaceType() == typeof(IFdtDialog))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IFdtDialog." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIFdtDialogCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IFdtDialog." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            else if (requestSignal.GetInterfaceType() == typeof(IFdtActiveX))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IFdtActiveX." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIFdtActiveXCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IFdtActiveX." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            else if (requestSignal.GetInterfaceType() == typeof(IDtm))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IDtm." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIDtmCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IDtm." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            else if (requestSignal.GetInterfaceType() == typeof(IDtmParameter.Outgoing))
            {
                Log.Function.Outgoing.Enter("Fdt1Calls.IDtmParameter." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation);
                returnValue = ExecuteIDtmParameterCall(requestSignal, info);
                Log.Function.Outgoing.Exit("Fdt1Calls.IDtmParameter." + requestSignal.Parent.Name, requestSignal.Name + " " + info.FormattedCallIdentifier + " " + info.FormattedCallInformation, returnValue);
            }
            // FDT Communication Events Backward calls
            else if (requestSignal.GetInterfaceType() == typeof(IFdtCommunicationEvents.Outgoing))
            {
                // Communication-event calls are forwarded to the child channel without Enter/Exit
                // logging.
                returnValue = ExecuteIFdtCommunicationEventsCall(requestSignal, info);
            }
            else
            {
                DbC.Fail(this, "Method not implemented");
            }
            return returnValue;
        }

        #region IFdtCommunication - IFdtCommunicationEvents

        /// <summary>
        /// Sequence calls pass their single string argument and return the frame's raw result.
        /// Connect, Disconnect, Abort and Transaction requests unpack a request container and wrap
        /// the frame's result in the matching response container.
        /// </summary>
        private object ExecuteIFdtCommunicationCall(
            RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            if (requestSignal == IFdtCommunication.SequenceStart.Request)
            {
                returnValue = _ParentCommunication.SequenceStart((string)info.DestinationMethodParameters[0]);
            }
            else if (requestSignal == IFdtCommunication.SequenceBegin.Request)
            {
                returnValue = _ParentCommunication.SequenceBegin((string)info.DestinationMethodParameters[0]);
            }
            else if (requestSignal == IFdtCommunication.SequenceEnd.Request)
            {
                returnValue = _ParentCommunication.SequenceEnd((string)info.DestinationMethodParameters[0]);
            }
            else if (requestSignal == IFdtCommunication.Outgoing.ConnectRequest.Request)
            {
                IFdtCommunicationDataContainer.Outgoing.ConnectRequest.Request requestParam =
                    info.DestinationMethodParameters[0] as IFdtCommunicationDataContainer.Outgoing.ConnectRequest.Request;

                // The host object is passed as the first argument of the frame's ConnectRequest,
                // along with the request's invoke id, protocol id and fieldbus frame.
                returnValue = _ParentCommunication.ConnectRequest(
                    _Host, requestParam.InvokeId, requestParam.ProtocolId, requestParam.FieldbusFrame);

                // The frame returns a bool, which replaces the raw value in a ConnectRequest
                // response.
                returnValue = new IFdtCommunicationDataContainer.Outgoing.ConnectRequest.Response((bool)returnValue);
            }
            else if (requestSignal == IFdtCommunication.Outgoing.DisconnectRequest.Request)
            {
                IFdtCommunicationDataContainer.Outgoing.DisconnectRequest.Request requestParam =
                    info.DestinationMethodParameters[0] as IFdtCommunicationDataContainer.Outgoing.DisconnectRequest.Request;
                returnValue = _ParentCommunication.DisconnectRequest(requestParam.InvokeId, requestParam.FieldbusFrame);
                returnValue = new IFdtCommunicationDataContainer.Outgoing.DisconnectRequest.Response((bool)returnValue);
            }
            else if (requestSignal == IFdtCommunication.Outgoing.Abort.Request)
            {
                IFdtCommunicationDataContainer.Outgoing.Abort.Request requestParam =
                    info.DestinationMethodParameters[0] as IFdtCommunicationDataContainer.Outgoing.Abort.Request;

                _ParentCommunication.Abort(requestParam.FieldbusFrame);
                // Abort returns nothing from the frame, so an empty response is built.
                returnValue = new IFdtCommunicationDataContainer.Outgoing.Abort.Response();
            }
            else if (requestSignal == IFdtCommunication.Outgoing.GetSupportedProtocols.Request)
            {
                // Returned without wrapping, unlike the request/response calls around it.
                returnValue = _ParentCommunication.GetSupportedProtocols();
            }
            else if (requestSignal == IFdtCommunication.Outgoing.TransactionRequest.Request)
            {
                var requestParam = info.DestinationMethodParameters[0] as IFdtCommunicationDataContainer.Outgoing.TransactionRequest.Request;
                returnValue = _ParentCommunication.TransactionRequest(
                    requestParam.InvokeId, requestParam.FieldbusFrame);

                // The response carries the request's invoke id along with the frame's bool result.
                returnValue = new IFdtCommunicationDataContainer.Outgoing.TransactionRequest.Response((bool)returnValue, requestParam.InvokeId);
            }
            else
            {
                DbC.Fail(this, "Method not implemented");
            }
            return returnValue;
        }
        /// <summary>
        /// The first parameter must be a communication-events request whose Channel is not null.
        /// Its ChannelPath selects the child channel, which gets the whole parameter array.
        /// </summary>
        private object ExecuteIFdtCommunicationEventsCall(
            RequestSignal requestSignal, CallRuntimeInformation info)
        {
            IFdtCommunicationEventsDataContainer.Outgoing.IFdtCommunicationEventsBaseRequest firstParameter =
                        (info.DestinationMethodParameters[0] as IFdtCommunicationEventsDataContainer.Outgoing.IFdtCommunicationEventsBaseRequest);

            DbC.RequireParameterNotNull(this, firstParameter.Channel);
            // An unknown path yields null, which the next contract check rejects.
            FDTChannel channel = _ChildChannels.GetChannel(firstParameter.Channel.ChannelPath);
            DbC.RequireParameterNotNull(this, channel);

            return channel.Execute(requestSignal, info.DestinationMethodParameters);
        }
        #endregion

        #region IFdtTopology

        /// <summary>
        /// Forwards topology requests to the frame. GetDtmForSystemTag and ReleaseDtmForSystemTag
        /// also keep use counts in _DtmCollection, so the frame is asked for a DTM only once per
        /// reference and released only when the last user lets go.
        /// </summary>
        private object ExecuteIFdtTopologyCall(
           RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            Fdt100.IFdtTopology frameTopology = _FrameApplication.FdtTopology;

            // CreateChild
            if (requestSignal == IFdtTopology.CreateChild.Request)
            {
                // The first parameter must be a DtmType. Its DTM information XML is passed to the
                // frame together with the target channel path.
                string dtmInformation = ((DtmType)info.DestinationMethodParameters[0]).DtmInformationXmlDocument;

                returnValue = frameTopology.CreateChild(
                            dtmInformation,
                            DtmChannelToChannelPath(info.DestinationMethodParameters[1]));

                // convert null or empty to null.
                if (returnValue != null && (string)returnValue == string.Empty)
                {
                    // An empty system tag from the frame is treated the same as null, so the
                    // caller gets null rather than a reference with an empty tag.
                    returnValue = null;
                }

                // Change string ot IDtmReference object.
                if (returnValue != null)
                {
                    // For example, a returned tag "T" becomes new HostDtmReference("T").
                    returnValue = new HostDtmReference((string)returnValue);
                }
            }
            // DeleteChild
            else if (requestSignal == IFdtTopology.DeleteChild.Request)
            {
                returnValue = frameTopology.DeleteChild(
                           DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                           DtmChannelToChannelPath(info.DestinationMethodParameters[1]));
            }
            // GetChildNodes
            else if (requestSignal == IFdtTopology.GetChildNodes.Request)
            {
                returnValue = frameTopology.GetChildNodes(
                           DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                           DtmChannelToChannelPath(info.DestinationMethodParameters[1]));
            }
            // GetDtmForSystemTag
            else if (requestSignal == IFdtTopology.GetDtmForSystemTag.Request)
            {
                // Trace: the first request for a reference finds nothing in the collection, asks
                // the frame, and registers a new Dtm with count 1 under a new HostDtmInstance. A
                // second request reuses the entry, gives back its instance id and raises the count
                // to 2. If the frame returns null, nothing is registered and null is returned.
                DtmAccessService.DtmInstance instance = null;
                DtmReference dtmReference = (DtmReference)info.DestinationMethodParameters[0];

                Dtm dtm = _DtmCollection.GetDtm(dtmReference);
                if (dtm == null)
                {
                    Fdt100.IDtm dll_iDtm = frameTopology.GetDtmForSystemTag(dtmReference.SystemTag);
                    if (dll_iDtm != null)
                    {
                        dtm = new Dtm(dll_iDtm);
                        dtm.Increment();

                        instance = new HostDtmInstance(dtmReference);
                        _DtmCollection.Add(instance, dtm);
                    }
                }
                else
                {
                    instance = dtm.GetInstanceId();
                    dtm.Increment();
                }

                returnValue = instance;
            }
            // GetDtmInfoList
            else if (requestSignal == IFdtTopology.GetDtmInfoList.Request)
            {
                returnValue = frameTopology.GetDtmInfoList();
            }
            // GetParentNodes
            else if (requestSignal == IFdtTopology.GetParentNodes.Request)
            {
                returnValue = frameTopology.GetParentNodes(
                           DtmReferenceToSystemTag(info.DestinationMethodParameters[0]));
            }
            // MoveChild
            else if (requestSignal == IFdtTopology.MoveChild.Request)
            {
                returnValue = frameTopology.MoveChild(
                           DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                           DtmChannelToChannelPath(info.DestinationMethodParameters[1]));
            }
            else if (requestSignal == IFdtTopology.ReleaseDtmForSystemTag.Request)
            {
                // Releasing an instance that is not in the collection returns true without
                // contacting the frame.
                bool ret = true;

                DtmAccessService.DtmInstance dtmInstance = (DtmAccessService.DtmInstance)info.DestinationMethodParameters[0];
                DbC.RequireParameterNotNull(this, dtmInstance);

                Dtm dtm = _DtmCollection.GetDtm(dtmInstance);
                if (dtm != null)
                {
                    // Trace from count 2: the first release drops it to 1 and returns true without
                    // a frame call. The second drops it to 0, and the frame's
                    // ReleaseDtmForSystemTag decides the result.
                    dtm.Decrement();
                    if (dtm.GetCount() == 0)
                    {
                        ret = frameTopology.ReleaseDtmForSystemTag(dtmInstance.DtmReference.SystemTag);
                        if (ret)
                        {
                            _DtmCollection.Remove(dtmInstance);
                        }
                        else
                        {
                            // The frame refused the release, so the count goes back to 1 and the
                            // entry stays, ready for a later release to try again.
                            dtm.Increment();
                        }
                    }
                }

                returnValue = ret;
            }
            else
            {
                DbC.Fail(this, "Method not implemented");
            }
            return returnValue;
        }
        #endregion


        /// <summary>
        /// Forwards DTM event notifications to the frame's IDtmEvents. Some branches also signal
        /// environment events, drive shutdown, or merge concurrent OnProgress calls.
        /// </summary>
        private object ExecuteIDtmEventsCall(
           RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            // Sleep(0) gives up the rest of the current time slice to other ready threads before
            // the frame is called.
            System.Threading.Thread.Sleep(0);
            Fdt100.IDtmEvents dtmEvents = _FrameApplication.DtmEvents;

            // OnApplicationClosed
            if (requestSignal == IDtmEvents.OnApplicationClosed.Request)
            {
                DbC.Require(this, info.DestinationMethodParameters.Length == 2, "Required two parameters!");

                // With a second parameter, the call goes through the delegate object. That object
                // is bound to the frame events interface read on its first creation. Without one,
                // the frame's OnApplicationClosed gets only the first string.
                if (info.DestinationMethodParameters[1] != null)
                {
                    if (_OnApplicationClosedDelegateObject == null)
                    {
                        _OnApplicationClosedDelegateObject =
                            new OnApplicationClosedDelegateObject(dtmEvents);
                    }

                    _OnApplicationClosedDelegateObject.OnApplicationClosed(
                                (string)info.DestinationMethodParameters[0],
                                info.DestinationMethodParameters[1]);
                }
                else
                {
                    dtmEvents.OnApplicationClosed((string)info.DestinationMethodParameters[0]);
                }
            }
            // OnDownloadFinished
            else if (requestSignal == IDtmEvents.OnDownloadFinished.Request)
            {
                try
                {
                    dtmEvents.OnDownloadFinished(
                                (string)info.DestinationMethodParameters[0],
                                (bool)info.DestinationMethodParameters[1]);
                }
                finally
                {
                    // Set in finally, so threads waiting on this event are released even when the
                    // frame call throws.
                    this.Env.UploadDownloadAndSaveRequestSyncEvent.Set();
                }
            }
            // OnErrorMessage
            else if (requestSignal == IDtmEvents.OnErrorMessage.Request)
            {
                dtmEvents.OnErrorMessage(
                                 DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                                 (string)info.DestinationMethodParameters[1]);
            }
            // OnFunctionChanged
            else if (requestSignal == IDtmEvents.OnFunctionChanged.Request)
            {
                dtmEvents.OnFunctionChanged(
                                  DtmReferenceToSystemTag(info.DestinationMethodParameters[0]));

                // Set only after the frame's OnFunctionChanged returns normally.
                Env.OnFunctionChangeWaitEvent.Set();
            }
            // OnChannelFunctionChanged
            else if (requestSignal == IDtmEvents.OnChannelFunctionChanged.Request)
            {
                dtmEvents.OnChannelFunctionChanged(
                                  DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                                  DtmChannelToChannelPath(info.DestinationMethodParameters[1]));
            }
            // OnInvokedFunctionFinished
            else if (requestSignal == IDtmEvents.OnInvokedFunctionFinished.Request)
            {
                dtmEvents.OnInvokedFunctionFinished(
                                  (string)info.DestinationMethodParameters[0],
                                  (bool)info.DestinationMethodParameters[1]);
            }
            // OnNavigation
            else if (requestSignal == IDtmEvents.OnNavigation.Request)
            {
                dtmEvents.OnNavigation(
                    DtmReferenceToSystemTag(info.DestinationMethodParameters[0]));
            }
            // OnOnlineStateChanged
            else if (requestSignal == IDtmEvents.OnOnlineStateChanged.Request)
            {
                dtmEvents.OnOnlineStateChanged(
                                    DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                                    (bool)info.DestinationMethodParameters[1]);
            }
            // OnParameterChanged
            else if (requestSignal == IDtmEvents.OnParameterChanged.Request)
            {
                dtmEvents.OnParameterChanged(
                                   DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                                   (string)info.DestinationMethodParameters[1]);
            }
            // OnPreparedToRelease
            else if (requestSignal == IDtmEvents.OnPreparedToRelease.Request)
            {
                // Stops the ticker and latches the flag first, so no more ticks reach the frame
                // once OnPreparedToRelease is being handled.
                StopPrepareToReleaseAutoProgress(true);

                DbC.Require(this, info.DestinationMethodParameters.Length == 1, "One parameter expected.");
                // Exactly one parameter is required: an OnPreparedToRelease request container. Its
                // DtmReference supplies the system tag for the frame.
                DbC.Require(this, info.DestinationMethodParameters[0] is IDtmEventsDataContainer.OnPreparedToRelease.Request, "First parameter must be type of OnPreparedToRelease.Request data container");

                IDtmEventsDataContainer.OnPreparedToRelease.Request nestedRequest = (IDtmEventsDataContainer.OnPreparedToRelease.Request)info.DestinationMethodParameters[0];

                // Terminate the BrinoLin execution engine and prevent process deadlocks at shutdown
                _Host.StopExecutionEngine(info);

                dtmEvents.OnPreparedToRelease(DtmReferenceToSystemTag(nestedRequest.DtmReference));

                returnValue = new IDtmEventsDataContainer.OnPreparedToRelease.Response();

                // Set only after the frame's OnPreparedToRelease has returned.
                Env.Fdt12HostTerminated = true;
            }
            // OnPreparedToReleaseCommunication
            else if (requestSignal == IDtmEvents.OnPreparedToReleaseCommunication.Request)
            {
                dtmEvents.OnPreparedToReleaseCommunication(
                                   DtmReferenceToSystemTag(info.DestinationMethodParameters[0]));
            }
            // OnPrint
            else if (requestSignal == IDtmEvents.OnPrint.Request)
            {

                dtmEvents.OnPrint(
                                   DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                                   (string)info.DestinationMethodParameters[1]);
            }
            // OnProgress
            else if (requestSignal == IDtmEvents.OnProgress.Request)
            {
                // Use sync object to prevent simultaneous call of OnProgress method

                // Only one thread forwards progress to the FDT Frame at a time.
                // Calls arriving meanwhile replace the waiting call, so only the latest progress is forwarded.
                // A finished progress (100%, not shown) is remembered to suppress an identical repeated call;
                // it is forgotten after 2 seconds.

                bool send_100_alone = true;
                // Trace: thread A stores 10 percent, finds no active drain, claims it and enters
                // the loop. While A is inside the frame call, B stores 20 percent and C stores 30
                // percent, which overwrites 20. Both B and C leave at once. A then takes 30
                // percent, sends it, finds nothing pending, clears _OnProgressActive and exits.
                lock (_OnlyOneProgressCallLock)
                {
                    _nextOnProgress = new OnProgressCall(
                                        DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                                        (string)info.DestinationMethodParameters[1],
                                        (short)info.DestinationMethodParameters[2],
                                        (bool)info.DestinationMethodParameters[3]);


                    if (!_OnProgressActive)
                    {
                        _OnProgressActive = true;
                        // Only the thread that claimed the drain enters the loop. Every other
                        // caller keeps the flag true and returns null right away.
                        send_100_alone = false;
                    }
                }

                while (!send_100_alone)
                {
                    OnProgressCall call;
                    lock (_OnlyOneProgressCallLock)
                    {
                        if (_nextOnProgress != null && Log.IsEnabledFor.Notice(Logger))
                        {
                            Log.Notice(this, "Progress call still active -- overwrite/skip waiting OnProgress('" + _nextOnProgress.SystemTag + "', '" + _nextOnProgress.Info + "', " + _nextOnProgress.Percent.ToString() + ", " + _nextOnProgress.Show.ToString() + ")");
                        }
                        // Taking the pending call and clearing it happen under the same lock as
                        // the producers' writes, so no stored call is lost between the two steps.
                        call = _nextOnProgress; // maybe still null
                        _nextOnProgress = null; // reset only first call -- afterwards send the current info we've got.
                        if (call == null)
                        {
                            send_100_alone = true;
                            // The active flag is cleared under the lock in the same step that
                            // finds nothing pending. A call stored after this point sees the flag
                            // false and starts its own drain.
                            _OnProgressActive = false;
                        }
                    }
                    if (call != null && call.SystemTag != null) // a reset by "_nextOnProgress = null" would result with a call with all default / null values
                    {
                        bool skip = false;
                        lock (_lastFinishedOnProgressLock)
                        {
                            // The decision to skip rests on OnProgressCall.HasProgressFinished,
                            // which compares the remembered finished call with this one.
                            skip = OnProgressCall.HasProgressFinished(_lastFinishedOnProgress, call);
                        }

                        if (!skip)
                        {
                            dtmEvents.OnProgress(call.SystemTag, call.Info, call.Percent, call.Show);
                        }

                        lock (_lastFinishedOnProgressLock)
                        {
                            // A 100 percent call with show false is remembered whether or not it
                            // was skipped just now.
                            if (!call.Show && call.Percent == 100)
                            {
                                _lastFinishedOnProgress = call;
                            }
                            else if (_lastFinishedOnProgress != null) // reset after e.g. 2 seconds
                            {
                                // Stale finished entries are only dropped when a later call that
                                // is not a finished one passes through here.
                                if (_lastFinishedOnProgress.AgeInSeconds() >= 2)
                                {
                                    _lastFinishedOnProgress = null;
                                }
                            }
                        }
                    }
                }
            }
            //OnScanResponse
            else if (requestSignal == IDtmEvents.OnScanResponse.Request)
            {
                dtmEvents.OnScanResponse(
                                 (string)info.DestinationMethodParameters[0],
                                 (string)info.DestinationMethodParameters[1]);
            }
            // OnUploadFinished
            else if (requestSignal == IDtmEvents.OnUploadFinished.Request)
            {
                try
                {
                    dtmEvents.OnUploadFinished(
                                (string)info.DestinationMethodParameters[0],
                                (bool)info.DestinationMethodParameters[1]);
                }
                finally
                {
                    this.Env.UploadDownloadAndSaveRequestSyncEvent.Set();
                }
            }
            else
            {
                DbC.Fail(this, "Method not implemented");
            }
            return returnValue;
        }

        /// <summary>
        /// Forwards audit trail events. Start and end transaction return the frame's result.
        /// OnAuditTrailEvent returns null.
        /// </summary>
        private object ExecuteIDtmAuditTrailEventsCall(
           RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            Fdt100.IDtmAuditTrailEvents dtmAuditTrailEvents = _FrameApplication.DtmAuditTrailEvents;

            // OnAuditTrailEvent
            if (requestSignal == IDtmAuditTrailEvents.OnAuditTrailEvent.Request)
            {
                dtmAuditTrailEvents.OnAuditTrailEvent(
                                        DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                                        (string)info.DestinationMethodParameters[1]);
            }
            // OnEndTransaction
            else if (requestSignal == IDtmAuditTrailEvents.OnEndTransaction.Request)
            {
                returnValue = dtmAuditTrailEvents.OnEndTransaction(
                                    DtmReferenceToSystemTag(info.DestinationMethodParameters[0]));
            }
            // OnStartTransaction
            else if (requestSignal == IDtmAuditTrailEvents.OnStartTransaction.Request)
            {
                returnValue = dtmAuditTrailEvents.OnStartTransaction(
                                    DtmReferenceToSystemTag(info.DestinationMethodParameters[0]));
            }
            else
            {
                DbC.Fail(this, "Method not implemented" + requestSignal.ToString() + info.ToString());
            }
            return returnValue;
        }

        #region IFdtContainer

        /// <summary>
        /// Forwards container requests to the frame. InternalSaveRequest and
        /// CheckPersistencyStateSaveRequest are known signals, yet both fail the contract here.
        /// </summary>
        private object ExecuteIFdtContainerCall(
           RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            Fdt100.IFdtContainer fdtContainer = _FrameApplication.FdtContainer;

            // SaveRequest
            if (requestSignal == IFdtContainer.SaveRequest.Request)
            {
                returnValue = fdtContainer.SaveRequest(
                                        DtmReferenceToSystemTag(info.DestinationMethodParameters[0]));
            }
            // LockDataSet
            else if (requestSignal == IFdtContainer.LockDataSet.Request)
            {
                returnValue = fdtContainer.LockDataSet(
                                        DtmReferenceToSystemTag(info.DestinationMethodParameters[0]));
            }
            // UnlockDataSet
            else if (requestSignal == IFdtContainer.UnlockDataSet.Request)
            {
                string systemTag = DtmReferenceToSystemTag(info.DestinationMethodParameters[0]);
                bool returnValueFromCallToFrame = fdtContainer.UnlockDataSet(systemTag);
                // A false result from the frame triggers an error message to the frame before the
                // caller gets its answer.
                immediate_call_OnError_for_negative_UnlockDataset(systemTag, returnValueFromCallToFrame);
                returnValue = true; //prevent freeze if DTM ever calls UnlockDataset
            }
            // GetXmlSchemaPath
            else if (requestSignal == IFdtContainer.GetXmlSchemaPath.Request)
            {
                returnValue = fdtContainer.GetXmlSchemaPath();
            }
            // InternalSaveRequest
            else if (requestSignal == IFdtContainer.InternalSaveRequest.Request)
            {
                DbC.Fail(this, "Unknown IFdtContainer methode");
            }
            // CheckPersistencyStateSaveRequest
            else if (requestSignal == IFdtContainer.CheckPersistencyStateSaveRequest.Request)
            {
                DbC.Fail(this, "Unknown IFdtContainer methode");
            }
            else
            {
                DbC.Fail(this, "Method not implemented");
            }
            return returnValue;
        }

        /// <summary>
        /// Does nothing when unlocking succeeded. On false, it reports a fixed message under the
        /// same system tag through the frame's OnErrorMessage.
        /// </summary>
        private void immediate_call_OnError_for_negative_UnlockDataset(string systemTag, bool unlockDatasetResult)
        {
            // Some Frames seem to fail/reject the unlocking of the dataset

            if (unlockDatasetResult == false)
            {
                string errorMessage = "Frame rejects unlocking of the dataset. Please contact your system administrator to clean up the database.";
                _FrameApplication.DtmEvents.OnErrorMessage(systemTag, errorMessage);
            }
        }

        #endregion

        #region IFdtDialog

        /// <summary>
        /// UserDialog is the only supported dialog request. It returns whatever the frame's
        /// UserDialog returns.
        /// </summary>
        private object ExecuteIFdtDialogCall(
           RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            Fdt100.IFdtDialog fdtDialog = _FrameApplication.FdtDialog;

            // UserDialog
            if (requestSignal == IFdtDialog.UserDialog.Request)
            {
                returnValue = fdtDialog.UserDialog(
                                   DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                                   (string)info.DestinationMethodParameters[1]);
            }
            else
            {
                DbC.Fail(this, "Method not implemented");
            }
            return returnValue;
        }
        #endregion


        #region IFdtActiveX

        /// <summary>
        /// Close takes a plain string as its first parameter. Open takes a DtmReference and a
        /// string, and returns the frame's result.
        /// </summary>
        private object ExecuteIFdtActiveXCall(
           RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            Fdt100.IFdtActiveX fdtActiveX = _FrameApplication.FdtActiveX;

            // CloseActiveXControlRequest
            if (requestSignal == IFdtActiveX.CloseActiveXControlRequest.Request)
            {
                returnValue = fdtActiveX.CloseActiveXControlRequest(
                                        (string)info.DestinationMethodParameters[0]);
            }
            // OpenActiveXControlRequest
            else if (requestSignal == IFdtActiveX.OpenActiveXControlRequest.Request)
            {
                returnValue = fdtActiveX.OpenActiveXControlRequest(
                               DtmReferenceToSystemTag(info.DestinationMethodParameters[0]),
                               (string)info.DestinationMethodParameters[1]);
            }
            else
            {
                DbC.Fail(this, "Method not implemented");
            }
            return returnValue;
        }
        #endregion

        #region IDtm

        /// <summary>
        /// Routes a call aimed at another DTM to the Dtm object registered through
        /// GetDtmForSystemTag. The first parameter must be that DtmInstance, and the whole
        /// parameter array is passed on.
        /// </summary>
        private object ExecuteIDtmCall(
            RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            DbC.Require(this, info.DestinationMethodParameters.Length != 0, "Missing systemTag for IDtmCall");

            DtmAccessService.DtmInstance dtmInstance = (DtmAccessService.DtmInstance)info.DestinationMethodParameters[0];

            Dtm dtm = _DtmCollection.GetDtm(dtmInstance);
            // An instance that is not registered yields null without any call.
            if (dtm != null)
            {
                returnValue = dtm.Execute(requestSignal, info.DestinationMethodParameters);
            }
            return returnValue;
        }
        #endregion

        #region IDtmParameter

        /// <summary>
        /// Same routing as ExecuteIDtmCall, for IDtmParameter requests. An instance that is not
        /// registered returns null.
        /// </summary>
        private object ExecuteIDtmParameterCall(
            RequestSignal requestSignal, CallRuntimeInformation info)
        {
            object returnValue = null;

            DbC.Require(this, info.DestinationMethodParameters.Length != 0, "Missing systemTag for IDtmCall");

            DtmAccessService.DtmInstance dtmInstance = (DtmAccessService.DtmInstance)info.DestinationMethodParameters[0];

            Dtm dtm = _DtmCollection.GetDtm(dtmInstance);
            if (dtm != null)
            {
                returnValue = dtm.Execute(requestSignal, info.DestinationMethodParameters);
            }
            return returnValue;
        }
        #endregion


        #region Cast dtmReferenceObject/dtmChannelObject -> System tag


        /// <summary>
        /// The contract check rejects anything that is not a DtmReference before the cast. That
        /// includes null, which fails the is test.
        /// </summary>
        private string DtmReferenceToSystemTag(object dtmReferenceObject)
        {
            DbC.Require(this, dtmReferenceObject is DtmReference, "Wrong parameter DtmReference.");

            return ((DtmReference)dtmReferenceObject).SystemTag;
        }

        /// <summary>
        /// Same check for channels. Null or a non-DtmChannel fails the contract before the
        /// ChannelPath is read.
        /// </summary>
        private string DtmChannelToChannelPath(object dtmChannelObject)
        {
            DbC.Require(this, dtmChannelObject is DtmChannel, "Wrong parameter DtmChannel.");

            return ((DtmChannel)dtmChannelObject).ChannelPath;
        }

        #endregion

        #endregion

    }
}
