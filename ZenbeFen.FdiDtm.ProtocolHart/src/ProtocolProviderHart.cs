/*
 * Supplies HART-specific protocol services to a DTM. It builds connect and disconnect requests
 * from lazily created network data. It decides retries on transaction responses, including a
 * delayed-response loop that raises a slow-communication prompt after a timeout. It derives bus
 * categories and device ident infos from database device types, and scans a device with command 0
 * to check it against the configured ident infos. RetryRequired drives HandleDelayedResponse,
 * which starts the protector. The protector's one-shot timer opens the prompt, and the user's
 * choice may flush responses or stop the loop. The fields tie these steps together:
 * _DelayedResponseRunning, _StopDelayedResponse and _SlowCommunicationProtectorHandle.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core.DtmServices;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.Core.FdiLayer.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.Data.Queries;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Hart;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Datatypes.Hart;
using Fdt.Exceptions;
using Fdt.Hart;
using Fdt;

namespace ZenbeFen.FdiDtm.ProtocolHart
{
    /// <summary>
    /// CommunicationProtocolProvider for HART
    /// </summary>
    internal class ProtocolProviderHart : DtmServiceComponent, ICommunicationProtocolProvider
    {
        /// <summary>
        /// Static, so every instance shares this group. StopDelayedResponseHandling cancels all
        /// operations registered under its name, which includes the slow-communication protector
        /// operation.
        /// </summary>
        private static readonly DtmOperationExecutionGroup ExgHartProtocolProvider = new DtmOperationExecutionGroup("HartProtocolProvider");

        /// <summary>
        /// Upper bound for currentRetryIndex in RetryRequired. A busy or timeout response asks for
        /// a retry only while the index is 0 through 9; at index 10 it finishes instead.
        /// </summary>
        private const int NumberOfRetries = 10;

        /// <summary>
        /// Built on first access of NetworkData. NewConnectRequest reads this field directly, but
        /// only after going through NetworkData, so the field is populated by then.
        /// </summary>
        private DtmNetworkDataHart _DtmNetworkDataHart;
        /// <summary>
        /// Created on the first read of TransactionsConverter and reused after that.
        /// </summary>
        private TransactionsConverterHart _TransactionsConverter;

        #region DelayedResponseHandling

        /// <summary>
        /// Text for the prompt shown when delayed responses last longer than the timeout. It is
        /// localized before display in OnDelayedResponseTimeout.
        /// </summary>
        private const string DelayedResponseProtectorText =
                "The communication with the device is currently slow (Delayed Response).\r\nNothing to worry about, but you can also choose to...";

        /// <summary>
        /// Fallback delay handed to the retry callback between delayed-response polls. It is used
        /// when the DB engine options lack a valid HART_DELAYED_RESPONSE_DELAY.
        /// </summary>
        private const uint DefaultDelayedResponseDelay = 200;
        /// <summary>
        /// Fallback due time in milliseconds for the protector timer. It is used when the options
        /// lack a valid HART_DELAYED_RESPONSE_TIMEOUT.
        /// </summary>
        private const uint DefaultDelayedResponseTimeout = 10000;

        // current timings
        private uint? _DelayedResponseDelay = null;
        /// <summary>
        /// Null until the first read of DelayedResponseTimeout or DelayedResponseDelay, because
        /// ReadDefaultTimings may fill either field.
        /// </summary>
        private uint? _DelayedResponseTimeout = null;

        /// <summary>
        /// Non-null while a protector operation is running. It blocks a second start, and the
        /// ContinueWith in StartDelayedResponseHandling resets it to null when the operation ends.
        /// </summary>
        private IAsyncResult _SlowCommunicationProtectorHandle;
        /// <summary>
        /// True while a run of delayed responses is in progress. HandleDelayedResponse sets it, and
        /// a stop or a normal HART response clears it.
        /// </summary>
        private bool _DelayedResponseRunning = false;
        /// <summary>
        /// Stop request read at the next delayed response. HandleDelayedResponse then finishes
        /// instead of retrying, and resets the flag.
        /// </summary>
        private bool _StopDelayedResponse = false;

        #endregion DelayedResponseHandling

        /// <summary>
        /// Initializes a new instance of the ProtocolProviderHart class.
        /// </summary>
        /// <param name="environment"></param>
        public ProtocolProviderHart([Inject] IDtmEnvironment environment)
            : base(environment)
        {
            // Left null on purpose so that NetworkData builds the object from the active device
            // type on first use.
            _DtmNetworkDataHart = null;
        }

        #region ICommunicationProtocolProvider Members

        /// <summary>
        /// Get Communication related datas
        /// </summary>
        public DtmNetworkData NetworkData
        {
            get
            {
                // Built once from the runtime information of the active device type; later calls
                // return the cached object.
                if (_DtmNetworkDataHart == null)
                {
                    // get Information from Runtime Information
                    IDtmRuntimeInformation runtimeInformation = DtmComponent.RuntimeInformation;

                    // get Type Configuration from Runtime Information
                    ITypeConfiguration configuration = runtimeInformation.GetDeviceType(runtimeInformation.ActiveDeviceType);

                    // The bus categories of the active device type determine which protocols and
                    // addresses the network data can report.
                    _DtmNetworkDataHart = new DtmNetworkDataHart(Env.Logger, runtimeInformation.DtmSystemTag, configuration.BusCategories);
                }

                return _DtmNetworkDataHart;
            }
        }

        public ITransactionsConverter TransactionsConverter
        {
            get
            {
                // Creates the converter on the first call and stores it, so every later call
                // returns the same instance.
                return _TransactionsConverter ?? (_TransactionsConverter = new TransactionsConverterHart(Env.Logger));
            }
        }

        public IProcessDataManager ProcessDataManager
        {
            // HART provides no process data manager here, so callers receive null.
            get { return null; }
        }

        public ConnectRequest NewConnectRequest(Guid dtmSystemTag)
        {
            // The cast relies on NetworkData only ever building a DtmNetworkDataHart. Calling the
            // property also guarantees that the field read on the next line is set.
            var protocolId = ((DtmNetworkDataHart)NetworkData).GetPreferredProtocol();
            var busAddressInfo = _DtmNetworkDataHart.GetAddressInfo(protocolId);

            // The request uses the protocol id reported by the address info actually found, which
            // can differ from the preferred id passed in.
            protocolId = busAddressInfo.ProtocolId;

            // Only the first device address is considered; with no addresses this is null.
            var busDeviceAddress = busAddressInfo.DeviceAddresses.FirstOrDefault();

            // Stays null when the first address is missing or is not a HART-typed address, and the
            // connect request is then built without a device address.
            HartDeviceAddress busHartDeviceAddress = null;

            // try to get HartDeviceAddress directly
            if (busDeviceAddress is DeviceAddress<HartDeviceAddress> typedBusDeviceAddress)
            {
                busHartDeviceAddress = typedBusDeviceAddress.ProtocolSpecificDeviceAddress;
            }

            HartConnectRequest connectRequest = new HartConnectRequest(protocolId, dtmSystemTag, busHartDeviceAddress);

            // The log text is assembled only when info logging is on, which avoids the
            // StringBuilder work otherwise.
            if (Logger.IsLogInfoEnabled)
            {
                var buffer = new StringBuilder();
                connectRequest.AddLogInfo(buffer);
                Logger.LogInfo(this, $"NewConnectRequest ({buffer})");
            }

            return connectRequest;
        }

        public DisconnectRequest NewDisconnectRequest(Guid communicationReference)
        {
            // No HART-specific state is needed; the request only carries the communication
            // reference to disconnect.
            return new HartDisconnectRequest(communicationReference);
        }

        public void GetPortInfo(ManualDtmOperation<PortInfo> dtmOperation)
        {
            // Describes a single port with one FSK physical layer and one data link layer
            // identified by a fixed GUID.
            var hartPort = new Port("hartPort", "HART Port", "HART Port", "dummy", false, 1, new FdtList<PhysicalLayer> { HartInfo.CreatePhysicalLayerFsk() },
                new FdtList<DataLinkLayer>
                                     {
                                         new DataLinkLayer(new Guid("BAB2091A-C0A7-4614-B9DE-FCC2709DCF5D"), "HART FSK Physical Layer")
                                     });

            var portInfo = new PortInfo(new FdtList<Port>() { hartPort });
            // The result is set synchronously, so the manual operation completes before this
            // method returns.
            dtmOperation.SetResult(portInfo);
        }

        public void SetOnlineState(bool isOnline)
        {
            // Going online needs no action. Going offline stops any delayed-response loop and
            // cancels an open protector.
            if (!isOnline)
            {
                StopDelayedResponseHandling();
            }
        }

        public override void Release()
        {
            // No provider-specific cleanup; the cached network data and converter are not reset.
            base.Release();
        }

        public BusCategory ToBusCategory(Guid protocolId)
        {
            // Delegates to the HART extension that maps a protocol id to its bus category.
            return protocolId.ToHartBusCategory();
        }

        /// <summary>
        /// Check whether a retry is required
        /// </summary>
        /// <param name="transactionResponse">The response transactions</param>
        /// <param name="currentRetryIndex">The current retry index (starts at 0)</param>
        /// <param name="onFinished">Action to be called after processing without retry</param>
        /// <param name="onRetry">Action to be called when a retry is required</param>
        public void RetryRequired(FdtList<TransactionResponse> transactionResponse, int currentRetryIndex, System.Action onFinished, RetryDelegate onRetry)
        {
            // Check the parameters
            if (transactionResponse == null || transactionResponse.Count == 0)
                throw new ArgumentException("Expected at least one response", "transactionResponse");

            // Each response in the list leads to exactly one callback, either onRetry or
            // onFinished, so a list of n responses produces n callbacks.
            foreach (var response in transactionResponse)
            {
                // Reset for each response; any response type not handled below keeps false and
                // ends in onFinished.
                var retryRequired = false;

                // Check if the response data are okay and if the retry count is okay
                if (response is HartTransactionResponse hartResponse)
                {
                    // handle delayed response
                    switch (hartResponse.Status.CommandStatus)
                    {
                        // These three delayed-response codes bypass the busy and timeout check and
                        // enter the delayed-response loop instead.
                        case HartConstants.ResponseCode.DelayedResponseInit: // command queued (push delayed)
                        case HartConstants.ResponseCode.DelayedResponseRunning: // command queued for master push delayed        
                        case HartConstants.ResponseCode.DelayedResponseConflict: // delayed response
                            // HandleDelayedResponse calls onRetry with a delay, or calls
                            // onFinished if a stop was requested. Any later non-delayed HART
                            // response ends the loop through
                            // StopDelayedResponseHandling(hartResponse).
                            HandleDelayedResponse(onFinished, onRetry);
                            // Skips the standard retry decision, so this response must not trigger
                            // a second callback.
                            continue;
                    }

                    // stop right now
                    StopDelayedResponseHandling(hartResponse);

                    // standard retry
                    retryRequired = (hartResponse.Status.CommandStatus == HartConstants.ResponseCode.Busy) && currentRetryIndex < NumberOfRetries;
                }
                else if (response is DtmCommunicationErrorTransactionResponse commErrorResponse)
                {
                    // Only a communication timeout is retried, with the same index limit as Busy.
                    // A null ErrorInformation or any other error finishes at once.
                    retryRequired = commErrorResponse.ErrorInformation?.Error is CommunicationErrors.Timeout && currentRetryIndex < NumberOfRetries;
                }

                // For example, Busy at index 3 calls onRetry(null), meaning no extra delay. Busy
                // at index 10, or an ordinary success code, calls onFinished.
                if (retryRequired)
                    onRetry(null);
                else
                    onFinished();
            }
        }

        /// <summary>
        /// This should be called, when an unhandled communication exception occured
        /// </summary>
        /// <param name="ex">exception</param>
        public void CommunicationExceptionOccurred(Exception ex)
        {
            // Any unhandled communication exception ends the delayed-response loop and cancels the
            // protector.
            StopDelayedResponseHandling();
        }

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        private ISlowCommunicationProtectorProvider SlowCommunicationProtectorProvider => Env.IoC.GetInstance<ISlowCommunicationProtectorProvider>();

        /// <summary>
        /// Get the current value for the delayed response delay
        /// </summary>
        public uint DelayedResponseDelay
        {
            get
            {
                // The default is stored before reading the options, so a valid option value
                // overwrites it and an invalid one leaves the default in place.
                if (!_DelayedResponseDelay.HasValue)
                {
                    _DelayedResponseDelay = DefaultDelayedResponseDelay;
                    // ReadDefaultTimings may also set the timeout field, so a later Timeout read
                    // can find it already filled from options.
                    ReadDefaultTimings();
                }
                return _DelayedResponseDelay.Value;
            }
        }

        /// <summary>
        /// Get the current value for the delayed response timeout
        /// </summary>
        public uint DelayedResponseTimeout
        {
            get
            {
                // If the delay was read first and the timeout option was missing, this field is
                // still null here; it then gets 10000 and the options are read again. The delay is
                // re-read but ends up with the same value.
                if (!_DelayedResponseTimeout.HasValue)
                {
                    _DelayedResponseTimeout = DefaultDelayedResponseTimeout;
                    ReadDefaultTimings();
                }
                return _DelayedResponseTimeout.Value;
            }
        }

        /// <summary>
        /// Read the DB Engine, the default timings for the delayed response handling
        /// </summary>
        private void ReadDefaultTimings()
        {
            // Options come back as strings keyed by name, and each value is parsed separately
            // below.
            var options = IoC.GetInstance<IDbEngine>().GetOptions();

            // read the response timeout
            if (options.TryGetValue("HART_DELAYED_RESPONSE_TIMEOUT", out var t) && uint.TryParse(t, out var timeout))
            {
                _DelayedResponseTimeout = timeout;
            }

            // read the delay period
            if (options.TryGetValue("HART_DELAYED_RESPONSE_DELAY", out t) && uint.TryParse(t, out var delay))
            {
                _DelayedResponseDelay = delay;
            }
        }

        /// <summary>
        /// Runs once per delayed response. It either ends the loop with onFinished or makes sure
        /// the protector is started and asks for a retry after DelayedResponseDelay.
        /// </summary>
        private void HandleDelayedResponse(System.Action onFinished, RetryDelegate onRetry)
        {
            // The first delayed response of a run arms the loop and discards any stop request left
            // over from before the run started.
            if (!_DelayedResponseRunning)
            {
                // now it's active and can be stopped
                _StopDelayedResponse = false;
                _DelayedResponseRunning = true;
            }

            // Set by StopDelayedResponseHandling, which is reached through going offline, an
            // exception, the Abort choice or a normal response. The loop ends with onFinished
            // instead of another retry.
            if (_StopDelayedResponse)
            {
                // delayed response loop interrupted
                _DelayedResponseRunning = false;
                _StopDelayedResponse = false;
                onFinished();
                return;
            }

            // Does nothing if a protector is already running, so a long run of delayed responses
            // shares a single timer and prompt.
            StartDelayedResponseHandling();

            // wait the delayed response delay and retry
            onRetry(DelayedResponseDelay);
        }

        /// <summary>
        /// Starts the protector as a manual operation. The operation ends either through
        /// cancellation or through the prompt callback in OnDelayedResponseTimeout.
        /// </summary>
        public void StartDelayedResponseHandling()
        {
            // only one protector message at a time
            if (_SlowCommunicationProtectorHandle != null)
                return;

            // Registered in ExgHartProtocolProvider so that StopDelayedResponseHandling can cancel
            // it by group name. The ContinueWith clears the handle, so the next delayed response
            // can start a fresh protector.
            _SlowCommunicationProtectorHandle = StartManual("SlowCommunicationProtector", ExgHartProtocolProvider, (operation, cancellationToken) =>
            {
                // The handle stays null unless the timer fires and the prompt opens; the cancel
                // action uses it to close the prompt.
                var protectorHandle = (IAsyncResult)null;
                var timer = (System.Threading.Timer)null;
                // Guards operationRunning and timer, which are shared between the timer callback
                // and the cancel action on different threads.
                var syncObject = new object();
                // Whichever path, timer or cancel, takes the lock first sees true and owns the
                // operation's outcome; the other sees false.
                var operationRunning = true;

                // One-shot timer, because the period is Infinite. With the default timeout it
                // fires once after 10000 ms unless cancellation disposes it first.
                timer = new System.Threading.Timer(state =>
                {
                    bool operationStopped;
                    lock (syncObject)
                    {
                        // Reading and clearing the flag inside the same lock ensures that only one
                        // path shows the prompt or sets the cancelled state.
                        operationStopped = operationRunning;
                        operationRunning = false;

                        // disable the timer
                        timer?.Dispose();
                        // Clearing the reference means the other path finds nothing left to
                        // dispose.
                        timer = null;
                    }

                    if (operationStopped)
                    {
                        // quit
                        if (cancellationToken.IsCancellationRequested)
                        {
                            IgnoreAndLogCancelException(operation.Name, operation.SetCancelled);
                            return;
                        }

                        // The handle is kept so that a later cancellation can close the open
                        // prompt.
                        protectorHandle = OnDelayedResponseTimeout(operation);
                    }
                }, null, DelayedResponseTimeout, System.Threading.Timeout.Infinite);

                // On cancellation this stops the timer and marks the operation cancelled if the
                // timer had not fired. If the prompt was already open, completion is left to its
                // callback.
                cancellationToken.SetCancelNotificationAction(() =>
                {
                    IgnoreAndLogCancelException(operation.Name, () =>
                    {
                        bool operationStopped;
                        lock (syncObject)
                        {
                            operationStopped = operationRunning;
                            operationRunning = false;

                            // disable the timer
                            timer?.Dispose();
                            timer = null;
                        }

                        if (operationStopped)
                            operation.SetCancelled();

                        // Asks the provider to close the prompt; this runs whether or not this
                        // path owned the operation.
                        SlowCommunicationProtectorProvider.CancelSlowCommunicationProtector(protectorHandle);
                    });
                });
            }).ContinueWith((operation, context) => { _SlowCommunicationProtectorHandle = null; });
        }

        /// <summary>
        /// Opens the prompt with the choices 1 Wait, 2 Retry and 3 Abort; the callback maps the
        /// selected value to an action.
        /// </summary>
        private IAsyncResult OnDelayedResponseTimeout(ManualDtmOperation operation)
        {
            return SlowCommunicationProtectorProvider.BeginSlowCommunicationProtector(new SlowCommunicationProtectorArguments(DelayedResponseProtectorText.Loc(Alize),
                new List<SlowCommunicationProtectorChoiceValue>()
                                                                      {
                                                                          new SlowCommunicationProtectorChoiceValue()
                                                                              {
                                                                                  Value = 1,
                                                                                  Text = "Wait".Loc(Alize),
                                                                                  Help = "Wait until the transaction finishes.".Loc(Alize)
                                                                              },
                                                                          new SlowCommunicationProtectorChoiceValue()
                                                                              {
                                                                                  Value = 2,
                                                                                  Text = "Retry".Loc(Alize),
                                                                                  Help = "Cancels the current transaction and restarts it.".Loc(Alize)
                                                                              },
                                                                          new SlowCommunicationProtectorChoiceValue()
                                                                              {
                                                                                  Value = 3,
                                                                                  Text = "Abort".Loc(Alize),
                                                                                  Help = "Cancels the current transaction.".Loc(Alize)
                                                                              },
                                                                      }),
                delegate(IAsyncResult handle)
                {
                    try
                    {
                        // For Wait, nothing else happens. The operation completes, its handle
                        // clears, and the next delayed response starts a new timer, so the prompt
                        // can return after another timeout.
                        switch (SlowCommunicationProtectorProvider.EndSlowCommunicationProtector(handle).Selected)
                        {
                            case 1: // Wait
                                break;
                            case 2: // Retry
                                // Retry sends the flush command but leaves the loop running, so
                                // polling continues.
                                FlushDelayedResponses();
                                break;
                            case 3: // Abort
                                // Stopping first sets the flag, so the next delayed response ends
                                // with onFinished; the flush is then sent as well.
                                StopDelayedResponseHandling();
                                FlushDelayedResponses();
                                break;
                        }
                    }
                    catch (FdtOperationCancelledException)
                    {
                    }
                    catch (FdtInvalidStateException)
                    {
                    }
                    finally
                    {
                        // Runs for every choice and for both swallowed exception types. Completing
                        // the operation triggers the ContinueWith that clears
                        // _SlowCommunicationProtectorHandle.
                        operation.SetCompletedWithStateWorkaround();
                    }
                }, null);
        }

        /// <summary>
        /// The flag only takes effect at the next HandleDelayedResponse while the loop is running.
        /// Cancelling the group closes the timer and prompt at once.
        /// </summary>
        public void StopDelayedResponseHandling()
        {
            // tell the delayed response protection to finish
            _StopDelayedResponse = true;
            // Cancels every operation registered under the group name, not only the one started by
            // this instance.
            AsyncOperation.CancelAll(ExgHartProtocolProvider.Name);
        }

        private void StopDelayedResponseHandling(HartTransactionResponse response)
        {
            // A normal reply to the flush command itself does not end the loop; any other
            // non-delayed reply during a run does.
            if (_DelayedResponseRunning && response.CommandNumber != HartConstants.Command.FlushDelayedResponses) // flush delayed response commanded
            {
                // Cleared before stopping, so the next delayed response starts a new run and
                // resets the stop flag; the practical effect is cancelling the protector.
                _DelayedResponseRunning = false;
                StopDelayedResponseHandling();
            }
        }

        /// <summary>
        /// Fire-and-forget transaction; the caller does not wait. A failure is only logged as a
        /// warning.
        /// </summary>
        private void FlushDelayedResponses()
        {
            var communicationProvider = IoC.GetInstance<ICommunicationProvider>();

            communicationProvider.BeginTransaction("FlushDelayedResponses", GetFlushDelayedResponsesRequests(), delegate(IAsyncResult handle)
            {
                try
                {
                    communicationProvider.EndTransaction(handle);
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(this, "Exception while flushing delayed responses", ex);
                }
            }, null);
        }

        private FdtList<TransactionRequest> GetFlushDelayedResponsesRequests()
        {
            // Builds one request whose Id includes the command number, so it can be recognized in
            // logs.
            const byte commandNumber = HartConstants.Command.FlushDelayedResponses; // flush delayed response
            var flushDelayedResponses = new HartTransactionRequest
                                        {
                                            Id = $"Flush Delayed Responses Request Cmd {commandNumber}",
                                            CommandNumber = commandNumber
                                        };
            var transactionRequests = new FdtList<TransactionRequest>();
            transactionRequests.Add(flushDelayedResponses);
            return transactionRequests;
        }

        /// <summary>
        /// Create the Bus Categories which are supported by this datamodel.
        /// </summary>
        /// <param name="communicationInterfaces"></param>
        /// <returns></returns>
        public BusCategoryList CreateBusCategories(IEnumerable<DbCommunicationInterface> communicationInterfaces)
        {
            // Protocol is set on this list, but the list is replaced by the one AddBusCategories
            // returns.
            var busCategories = new BusCategoryList();

            var commProfiles = new List<CommunicationProfile>();
            // For example, two interfaces mapping to hart_fsk and one to hart_ip give profiles
            // [hart_fsk], one duplicate warning and one unsupported warning. The final result is
            // the FSK category plus the basic category.
            foreach (var communicationInterface in communicationInterfaces)
            {
                CommunicationProfile commProfile = communicationInterface.Name.ToCommunicationProfile();
                switch (commProfile)
                {
                    case CommunicationProfile.hart_fsk:
                    case CommunicationProfile.hart_wirelesshart:
                        {
                            // A repeated profile is warned about and dropped, so each profile
                            // appears once in first-seen order.
                            if (commProfiles.Contains(commProfile))
                            {
                                //double definition
                                Logger.LogWarning(this, "Double definition of '{0}' omited.", commProfile);
                            }
                            else
                            {
                                commProfiles.Add(commProfile);
                            }
                        }
                        break;
                    case CommunicationProfile.hart_ip:
                    case CommunicationProfile.hart_rs485:
                    case CommunicationProfile.hart_ir:
                    case CommunicationProfile.hart_psk:
                        {
                            //Profiles not supported -> Warning log output.
                            Logger.LogWarning(this, "Fdi.CommunicationProfiles - hart_ip or hart_rs_485 or hart_ir or hart_psk are not supported.");
                        }
                        break;
                    default:
                        {
                            // Any other profile aborts the whole call, and no categories are
                            // returned.
                            throw new NotSupportedException("CommunicationProfile '" + communicationInterface.Name + "' not supported.");
                        }
                }
            }

            busCategories.Protocol = CommunicationProtocol.HART;

            // An empty list is not an error; only a warning is logged and processing continues.
            if (!commProfiles.Any())
            {
                Logger.LogWarning(this,
                                  "The 'communicationInterfaces' list doesn't contain any supported communication profiles.");
            }

            // The returned list replaces the earlier one, so Protocol is set on it again. An
            // empty profile list still yields the basic category.
            busCategories = AddBusCategories(commProfiles);
            busCategories.Protocol = CommunicationProtocol.HART;

            return busCategories;
        }

        public IEnumerable<int> GetDeviceRevisions(IDbDeviceType dbDeviceType)
        {
            // if generic device type
            if (IsGenericDeviceType(dbDeviceType))
            {
                // A generic device type has no revisions, so PopulateDeviceIdentInfos does not use
                // this list for it.
                return Array.Empty<int>();
            }

            // Version parsing needs at least major.minor, and only the major part is kept. "3.1"
            // gives 3, and "3.1" and "3.2" both give 3.
            return dbDeviceType.DeviceRevisions.Select(r => new Version(r.DeviceRevision).Major);
        }


        public string GetDeviceIdentNumber(IDbDeviceType dbDeviceType)
        {
            // Null tells callers that any ident number matches.
            return null; // null means, any number matches
        }


        /// <summary>
        /// Fills one entry per bus category and revision. Two categories (FSK, basic) with
        /// revisions "1.0" and "2.0" give four specific infos; a generic type gives one generic
        /// info per category.
        /// </summary>
        public void PopulateDeviceIdentInfos(DeviceTypeConfiguration typeConfiguration, IDbDeviceType dbDeviceType)
        {
            // first create ident infos for each supported protocol / bus
            foreach (var busCategory in typeConfiguration.BusCategories)
            {
                // The generic check depends only on the device type, so each category gets the
                // same kind of entry.
                if (IsGenericDeviceType(dbDeviceType))
                {
                    typeConfiguration.AddDeviceIdentInfo(busCategory, CreateNewDeviceIdentInfoGeneric(busCategory.ProtocolId));
                    continue;
                }

                // create DeviceIdentInfo for each device revision
                foreach (var r in GetDeviceRevisions(dbDeviceType))
                {
                    var deviceIdentInfo = CreateNewDeviceIdentInfoSpecific(busCategory.ProtocolId, r, dbDeviceType);
                    typeConfiguration.AddDeviceIdentInfo(busCategory, deviceIdentInfo);
                }
            }
        }

        private bool IsGenericDeviceType(IDbDeviceType dbDeviceType)
        {
            // Both conditions must hold: the manufacturer code must match and the device type must
            // be one of the two listed codes.
            return dbDeviceType.ManufacturerCode == 249 /*generic manufacturer*/ &&
                   (dbDeviceType.DeviceTypeCode == 63874 || dbDeviceType.DeviceTypeCode == 244 /*generic device type*/);
        }

        private DeviceIdentInfo CreateNewDeviceIdentInfoGeneric(Guid protocolId)
        {
            // Every field is a wildcard, so with GenericSupport any scanned HART device of this
            // protocol matches.
            return new DeviceIdentInfo<HartDeviceIdentInfo>(DeviceSupportLevel.GenericSupport, new HartDeviceIdentInfo(
                                                                protocolId,
                                                                DeviceIdentValueAny.Int,
                                                                DeviceIdentValueAny.Int,
                                                                DeviceIdentValueAny.Int,
                                                                DeviceIdentValueAny.Int,
                                                                DeviceIdentValueAny.Int,
                                                                DeviceIdentValueAny.Int,
                                                                DeviceIdentValueAny.Int,
                                                                DeviceIdentValueAny.Int,
                                                                DeviceIdentValueAny.Int
                                                                ));
        }

        /// <summary>
        /// Builds a SpecificSupport entry that matches one manufacturer, the device type rules
        /// below and one revision; every other field is a wildcard.
        /// </summary>
        private DeviceIdentInfo CreateNewDeviceIdentInfoSpecific(Guid protocolId, int deviceRevision, IDbDeviceType dbDeviceType)
        {
            var manufacturerCode = dbDeviceType.ManufacturerCode;
            var deviceTypeCode = dbDeviceType.DeviceTypeCode;

            // The tag is not checked, so the entry matches regardless of the device tag.
            var deviceIdentTag = DeviceIdentValueAny.Int;
            var deviceRevisionLevel = new DeviceIdentValue<int?>(deviceRevision);

            DeviceIdentValue<int?> deviceTypeIdent;

            // With a manufacturer code above 255, the device type must equal the stored code
            // exactly.
            if (manufacturerCode > 255) // check if extended device type code was used
            {
                // when extended device type code was used accept wildcard any-device_type (DTM compatibility feature)
                deviceTypeIdent = new DeviceIdentValue<int?>(deviceTypeCode);
            }
            else if (deviceTypeCode > 255) // check if device type code is greater than maximum of 8 bit mask
            {
                // when device type is greater than mask 255 use manufacturer specific device type code
                deviceTypeIdent = new DeviceIdentValue<int?>(
                    new FdtList<RegularExpression>(
                        new RegularExpression(( string.Format(@"^0*{0}$|^0*{1}$", (uint)(deviceTypeCode & 0xFF), deviceTypeCode) ))));
            }
            else
            {
                // when device type is less or equal to mask 255 use extended device type code
                deviceTypeIdent = new DeviceIdentValue<int?>(
                    new FdtList<RegularExpression>(
                        new RegularExpression(( string.Format(@"^0*{0}$|^0*{1}$", deviceTypeCode, (manufacturerCode << 8) | deviceTypeCode) ))));
            }

            // The manufacturer code is matched exactly, the device type uses the rule above and
            // the revision is matched exactly; all remaining positions are wildcards.
            return new DeviceIdentInfo<HartDeviceIdentInfo>(DeviceSupportLevel.SpecificSupport, new HartDeviceIdentInfo(
                                                                protocolId,
                                                                 new DeviceIdentValue<int?>(manufacturerCode),
                                                                 deviceTypeIdent,
                                                                 DeviceIdentValueAny.Int,
                                                                 DeviceIdentValueAny.Int,
                                                                 DeviceIdentValueAny.Int,
                                                                 deviceRevisionLevel,
                                                                 DeviceIdentValueAny.Int,
                                                                 DeviceIdentValueAny.Int,
                                                                 deviceIdentTag
                                                                ));
        }

        /// <summary>
        /// Create the actual supported bus categories for a device type.
        /// </summary>
        /// <param name="communicationProfiles">list of device address types.</param>
        /// <returns>List of bus categories.</returns>
        private BusCategoryList AddBusCategories(List<CommunicationProfile> communicationProfiles)
        {
            // Builds categories in the same order as the profiles; the basic category is added at
            // the end.
            var busCategories = new BusCategoryList();

            foreach (var communicationProfile in communicationProfiles)
            {
                BusCategory busCategory = null;

                switch (communicationProfile)
                {
                    case CommunicationProfile.hart_fsk:
                        {
                            // An FSK profile maps to the FSK bus category.
                            busCategory = HartFskInfo.CreateBusCategory();
                        }
                        break;
                    case CommunicationProfile.hart_wirelesshart:
                        {
                            // A WirelessHART profile maps to the wireless bus category.
                            busCategory = HartWirelessInfo.CreateBusCategory();
                        }
                        break;
                    case CommunicationProfile.hart_ip:
                    case CommunicationProfile.hart_rs485:
                    case CommunicationProfile.hart_ir:
                    case CommunicationProfile.hart_psk:
                        break;
                    default:
                        {
                            // A profile outside the known set aborts the build.
                            throw new NotSupportedException(string.Format("CommunicationProfile '{0}' not supported.", communicationProfile));
                        }
                }

                busCategories.Add(busCategory);
            }

            //BASIC is always available
            var basicProtocolBusCategory = HartBasicInfo.CreateBusCategory();
            // The basic category is added once unless an equal category is already in the list, so
            // any supported profile list, even an empty one, yields at least the basic category.
            if (!busCategories.Contains(basicProtocolBusCategory))
            {
                busCategories.Add(HartBasicInfo.CreateBusCategory());
            }

            return busCategories;
        }

        /// <summary>
        /// Get Device Type Information
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns>XML Device Information</returns>
        public string GetDeviceTypeInfo(Guid deviceType)
        {
            // No XML device type information is provided for HART, so callers receive null.
            return null;
        }


        /// <summary>
        /// Performs a Device Scan to identify devices.
        /// </summary>
        /// <param name="dtmOperation"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="protocolId"></param>
        /// <param name="progressConnector"></param>
        public void HardwareScan(ManualDtmOperation<DeviceScanInfo> dtmOperation, DtmOperationCancellationToken cancellationToken, Guid protocolId,
                                 IProgressConnector progressConnector)
        {
            // Sends command 0 asynchronously. The callback turns the single response into scan
            // info, and any failure, including a parse error, is set as the operation's exception.
            var communicationProvider = IoC.GetInstance<ICommunicationProvider>();
            var communicationHandle = communicationProvider.BeginTransaction("ReadDeviceIdentification", GetDeviceScanRequests(),
                                                                             delegate(IAsyncResult handle)
                                                                             {
                                                                                 try
                                                                                 {
                                                                                     var deviceScanResponse = communicationProvider.EndTransaction(handle);
                                                                                     // The address info is looked up for the requested
                                                                                     // protocol when the response arrives, and its first
                                                                                     // address becomes the scanned address.
                                                                                     var busAddressInfo = NetworkData.GetAddressInfo(protocolId);
                                                                                     var scanInfo = GetDeviceScanInfo(deviceScanResponse, busAddressInfo);
                                                                                     dtmOperation.SetResult(scanInfo);
                                                                                 }
                                                                                 catch (Exception ex)
                                                                                 {
                                                                                     dtmOperation.SetException(ex);
                                                                                 }
                                                                             }, null);

            // Registered after BeginTransaction returns, so the captured handle is already
            // assigned when cancellation cancels the transaction.
            cancellationToken.SetCancelNotificationAction(
                delegate
                {
                    IgnoreAndLogCancelException("ReadDeviceIdentification",
                                                delegate
                                                {
                                                    communicationProvider.CancelTransaction(communicationHandle);
                                                });
                });
        }

        private FdtList<TransactionRequest> GetDeviceScanRequests()
        {
            // Command 0 with no request data is the only request in the scan.
            var readUniqueIdCmd = new HartTransactionRequest
                                  {
                                      Id = "DeviceScan Request Cmd 0",
                                      CommandNumber = 0
                                  };

            var transactionRequests = new FdtList<TransactionRequest>();

            transactionRequests.Add(readUniqueIdCmd);

            return transactionRequests;
        }

        private DeviceScanInfo GetDeviceScanInfo(FdtList<TransactionResponse> deviceScanResponses, AddressInfo addressInfo)
        {
            var deviceScanInfo = new HartDeviceScanInfo();

            // Exactly one response is required, because only command 0 was sent.
            if (deviceScanResponses.Count != 1)
            {
                throw new FdtCommunicationErrorException("Expected one response from the communication channel.");
            }

            int manufacturerIdentCode, deviceTypeCode, extendedDeviceTypeCode;

            // The cast fails for a non-HART response; in HardwareScan that exception becomes the
            // operation's exception.
            var communicationData = ((HartTransactionResponse)deviceScanResponses.First()).CommunicationData;

            if (communicationData is null)
            {
                throw new FdtCommunicationErrorException("Did not receive any device identification data.");
            }
            
            // valid response for HART 5 or HART 7
            if (communicationData.Length < 6)
            {
                throw new FdtCommunicationErrorException($"Received too few bytes as device identification data for HART 5 device: Received " +
                          $"{communicationData.Length}, " + 
                          $"Expected 17 bytes");
            }

            // Byte 5 is the revision for both layouts.
            int deviceRevisionLevel = communicationData[5];    // revision

            // Byte 4 selects the layout. Below 7, the manufacturer and device type are single
            // bytes and the profile is set to 1.
            if (communicationData[4] < 0x07) // if it is a HART 5 device
            {
                // 0 - expanded device type code
                // HART 5 Device Identification Number
                manufacturerIdentCode = communicationData[1];  // manufacturer identification code
                // Both codes are 8-bit here, so they fall into the ≤255 rules used when building
                // and displaying ident infos.
                deviceTypeCode = communicationData[2];         // device type

                // Indicates simple HART command class device when
                // EXPANDED_DEVICE_TYPE_CODE is between 0x25 and 0xBF, not assigned to any HART Command Class. 
                extendedDeviceTypeCode = 1;
            }
            else // a HART 7 device
            {
                // check if the device ID is valid for a HART 7 device
                if (communicationData.Length <= 21)
                {
                    // Index 21 is only readable with at least 22 bytes, so a shorter reply is
                    // rejected.
                    throw new FdtCommunicationErrorException($"Received too few bytes as device identification data for HART 7 device: Received " +
                              $"{communicationData.Length}, " + 
                              $"Expected 22 bytes");
                }

                // HART 7 Device Identification Number
                manufacturerIdentCode = (communicationData[17] << 8) +
                                        communicationData[18];         // manufacturer identification code
                // Big-endian 16-bit value: bytes 1 and 2 of 0x12 and 0x34 give 0x1234 = 4660. The
                // manufacturer from bytes 17 and 18, for example 0x00 and 0x26, gives 38.
                deviceTypeCode = (communicationData[1] << 8) +
                                 communicationData[2];                 // device type
                // The device profile is taken from byte 21 for this layout.
                extendedDeviceTypeCode = communicationData[21];        // device profile
            }
            
            deviceScanInfo.ManufacturerIdentificationCode = manufacturerIdentCode;
            deviceScanInfo.DeviceTypeCode = deviceTypeCode;
            deviceScanInfo.DeviceRevisionLevel = deviceRevisionLevel;

            // A missing or non-HART first address is a configuration error, not a communication
            // error.
            var busDeviceAddress = addressInfo.DeviceAddresses.FirstOrDefault() as DeviceAddress<HartDeviceAddress>;
            if (busDeviceAddress == null)
            {
                throw new FdtConfigurationErrorException("Expected the DeviceAddress to be of type DeviceAddress<HartDeviceAddress>");
            }
            deviceScanInfo.Address = busDeviceAddress.ProtocolSpecificDeviceAddress;
            // The scan does not determine the physical layer, so it is reported as unknown.
            deviceScanInfo.ScannedPhysicalLayer = PhysicalLayer.CreateUnknownPhysicalLayer();
            deviceScanInfo.BusProtocolId = addressInfo.ProtocolId;
            // Holds 1 for the short layout, or byte 21 for the long one.
            deviceScanInfo.DeviceProfile = extendedDeviceTypeCode;

            return new DeviceScanInfo<HartDeviceScanInfo>(deviceScanInfo);
        }

        /// <summary>
        /// Returns the device type check result based on the ident infos.
        /// </summary>
        /// <param name="deviceScanInfo"></param>
        /// <returns></returns>
        public DeviceTypeCheckResult GetDeviceTypeCheckResult(DeviceScanInfo deviceScanInfo)
        {
            // This initial value is never returned. The method returns YesMinorDifferences on the
            // first full match and otherwise throws.
            DeviceTypeCheckResult checkResult = DeviceTypeCheckResult.Yes;
            // get Data from DTM Engine
            IDtmRuntimeInformation runtimeInformation = DtmComponent.RuntimeInformation;

            // get Configuration from Runtime Information class
            ITypeConfiguration deviceType = runtimeInformation.GetDeviceType(runtimeInformation.ActiveDeviceType);

            var matchedDeviceIdentRevisions = new List<string>();
            DeviceIdentMatchResult last = null;
            var hartBusCategory = deviceScanInfo.ProtocolId.ToHartBusCategory();
            var deviceIdentInfos = deviceType.GetDeviceIdentInfos(hartBusCategory);

            foreach (var deviceIdentInfo in deviceIdentInfos)
            {
                // Sets the support level on each configured info before matching it, which changes
                // those objects in place.
                deviceIdentInfo.SupportLevel = DeviceSupportLevel.SpecificSupport;

                var result = deviceIdentInfo.Match(deviceScanInfo);
                // Keeps the result of the last info tried, so the error details reflect that
                // attempt's field errors.
                last = result;
                if (result.MatchLevel == MatchLevel.FullMatch)
                {
                    checkResult = DeviceTypeCheckResult.YesMinorDifferences;
                    break;
                }

                var hartDeviceIdentInfo = deviceIdentInfo as DeviceIdentInfo<HartDeviceIdentInfo>;
                // Collects the revision of each info that failed to match. The cast and the double
                // .Value assume HART infos with a concrete revision.
                matchedDeviceIdentRevisions.Add(hartDeviceIdentInfo.ProtocolSpecificIdentInfo.DeviceRevisionLevel.Value.Value.ToString());
            }

            if (checkResult != DeviceTypeCheckResult.YesMinorDifferences)
                throw new DtmDeviceTypeNotSupportedException(GetIdentCheckDetails(deviceScanInfo as DeviceScanInfo<HartDeviceScanInfo>, matchedDeviceIdentRevisions, last), Alize);

            return checkResult;
        }

        /// <summary>
        /// Builds three rows: manufacturer, device type and revision. Each row pairs the expected
        /// text with the scanned text and a pass flag from the match result.
        /// </summary>
        private List<IdentCheckDetail> GetIdentCheckDetails(DeviceScanInfo<HartDeviceScanInfo> scanResult, IEnumerable<string> deviceRevisions, DeviceIdentMatchResult matchResult)
        {
            string EitherOr = "{0} or {1}".Loc(Alize);
            string manufacturerIdentString = "Manufacturer ID".Loc(Alize);
            string typeIdentString = "Device Type ID".Loc(Alize);
            string hardwareRevisionString = "Hardware Revision".Loc(Alize);

            var connectedManufacturerIdent = Env.ActiveDeviceType.Manufacturer;
            var connectedDeviceType = Env.ActiveDeviceType.DeviceType;

            // Formats as hexadecimal, for example 38 becomes "0x26".
            string UmanufacturerIdent = $"0x{scanResult.ProtocolSpecificScanInfo.ManufacturerIdentificationCode:X}";
            string UconnectedManufacturerIdent = $"0x{connectedManufacturerIdent:X}";
            string UdeviceType = $"0x{scanResult.ProtocolSpecificScanInfo.DeviceTypeCode:X}";
            string UconnectedDeviceType;

            // async extended device type (non DTM compatible feature)
            if (connectedManufacturerIdent > 0xFF)
            {
                // Mirrors the exact-match case in CreateNewDeviceIdentInfoSpecific for
                // manufacturer codes above 255.
                UconnectedDeviceType = $"0x{connectedDeviceType:X}";
            }
            // extended device type (and async standard device type: non DTM compatible feature)
            else if (connectedDeviceType > 0xFF)
            {
                // Type 0x1234 is shown as "0x34 or 0x1234", using the localized pattern.
                UconnectedDeviceType = string.Format(EitherOr, $"0x{(uint)(connectedDeviceType & 0xFF):X}", $"0x{connectedDeviceType:X}");
            }
            else // standard device type
            {
                // Manufacturer 0x26 with type 0x5 is shown as "0x5 or 0x2605".
                UconnectedDeviceType = string.Format(EitherOr, $"0x{connectedDeviceType:X}", $"0x{((connectedManufacturerIdent << 8) | connectedDeviceType):X}");
            }

            var UdeviceRevisions = string.Empty;

            // Revisions are folded left: ["1","2","3"] becomes "1 or 2", then "1 or 2 or 3". An
            // empty or null list leaves the text empty.
            if (deviceRevisions != null && deviceRevisions.Any())
            {
                var isFirst = true;
                foreach (var deviceRevision in deviceRevisions)
                {
                    if (isFirst)
                    {
                        // A null first revision becomes empty text; later nulls are formatted as
                        // they are.
                        UdeviceRevisions = deviceRevision ?? "";
                        isFirst = false;
                    }
                    else
                    {
                        UdeviceRevisions = string.Format(EitherOr, UdeviceRevisions, deviceRevision);
                    }
                }
            }

            // A row's flag is true when its error is null. If no ident info was tried, matchResult
            // is null and all three flags are true.
            return new List<IdentCheckDetail>()
            {
                new IdentCheckDetail(manufacturerIdentString, UconnectedManufacturerIdent, UmanufacturerIdent, matchResult?.ManufacturerIdError == null),
                new IdentCheckDetail(typeIdentString, UconnectedDeviceType, UdeviceType, matchResult?.DeviceTypeIdError == null),
                new IdentCheckDetail(hardwareRevisionString, UdeviceRevisions, scanResult.ProtocolSpecificScanInfo.DeviceRevisionLevel.ToString("D"), matchResult?.ProtocolSpecificPropertyErrors == null)
            };
        }


        /// <summary>
        /// Declared for the interface; nothing in this class raises it.
        /// </summary>
        public event ProcessDataChangedEventHandler ProcessDataChanged;

        /// <summary>
        /// GetProcessDataInfo returns the available process data for the specified bus protocol.
        /// </summary>
        /// <param name="protocolId"></param>
        /// <returns></returns>
        public ProcessDataInfo GetProcessDataInfo(Guid protocolId)
        {
            // No process data is offered for HART, so callers receive null.
            return null;
        }


        /// <summary>
        /// Accepts the call and ignores every argument.
        /// </summary>
        public void SetIoSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked)
        {
        }

        public List<UiParameterData> GetBusMasterParameters()
        {
            // No bus master parameters exist for this provider, so callers receive null.
            return null;
        }

        /// <summary>
        /// Ignores the configuration; nothing is stored.
        /// </summary>
        public void SetBusMasterParameters(List<UiParameterData> configuration)
        {
        }

        #endregion
    }
}
