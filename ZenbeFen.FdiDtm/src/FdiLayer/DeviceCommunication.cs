/*
 * Passes transaction requests from the device model services on to the communication manager, once
 * they have been converted into the protocol-specific form. The constructor resolves the converter
 * through the IoC container from the protocol provider of the active device type.
 * StartTransactions converts the requests and indexes them by Id. It refuses the call while direct
 * access is active, and otherwise starts the transaction with a callback that maps the responses
 * back for the caller.
 */
namespace ZenbeFen.FdiDtm.FdiLayer
{
    using Fdi.DeviceModelServices.Managed;
    using Fdi.DeviceModelServices.Managed.Errors;
    using Fdi.DeviceModelServices.Managed.Communication;
    using System.Collections.Generic;
    using ZenbeFen.FdiDtm.CommunicationManagement;
    using ZenbeFen.Infrastructure.LightInject;
    using ZenbeFen.FdiDtm.DatasetManagement;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.ProtocolSupport;

    internal class DeviceCommunication : IDeviceCommunication
    {
        private readonly CommunicationManager _DtmCommunicationManager;
        private readonly DatasetLockController _DeviceAccessLockManager;
        private readonly IDtmEnvironment _Environment;
        private readonly ITransactionsConverter _TransactionsConverter;
        
        public DeviceCommunication([Inject] IDtmEnvironment environment, [Inject] CommunicationManager dtmCommunicationManager, [Inject] DatasetLockController deviceAccessLockManager)
        {
            _Environment = environment;
            _DtmCommunicationManager = dtmCommunicationManager;
            _DeviceAccessLockManager = deviceAccessLockManager;

            // The converter is fixed here, so it follows the protocol of the device type that is
            // active when this object is built.
            var provider = _Environment.IoC.GetInstance<ICommunicationProtocolProviderFactory>().GetProvider(environment.ActiveDeviceType.Protocol);
            _TransactionsConverter = provider.TransactionsConverter;
        }

        public void StartTransactions(CallIdentifier callIdentifier, IEnumerable<TransactionRequest> transactionRequest, ICallback<IEnumerable<TransactionResponse>> callback)
        {
            _Environment.Logger.LogInfo(this, "StartTransactions " + callIdentifier);

            // The index lets the callback find each converted request by its Id when responses
            // arrive.
            var transactionRequestIdDic = new Dictionary<string, Fdt.Communication.TransactionRequest>();
            var list = _TransactionsConverter.ConvertTransactionRequest(transactionRequest);
            foreach (var dtmTransactionRequest in list)
            {
                // Dictionary.Add throws on a duplicate Id, and this happens before the callback is
                // involved, so that error reaches the caller directly.
                transactionRequestIdDic.Add(dtmTransactionRequest.Id, dtmTransactionRequest);
            }

            // When the direct-access check fails, the caller hears of it only through
            // callback.OnFailed, and no transaction is begun.
            if (_DeviceAccessLockManager.IsDirectAccessActive)
            {
                callback.OnFailed(callIdentifier, new Error("DirectAccess is active"));
                return;
            }
            try
            {
                var communicationCallback = new FdiCommunicationCallback(callback, transactionRequestIdDic, _TransactionsConverter, _Environment.Logger, callIdentifier);
                _DtmCommunicationManager.BeginTransaction(callIdentifier.Identifier, list, communicationCallback, null);
            }
            catch (Fdt.FdtInvalidStateException exc)
            {
                // Only FdtInvalidStateException is turned into a callback failure; any other
                // exception propagates to the caller.
                callback.OnFailed(callIdentifier, new Error(exc.Message));
            }
        }

        public void CancelTransactions(CallIdentifier callIdentifier)
        {

        }
    }
}
