/*
 * Records the invoke id and function id from the first GuiFunctionRegistrationRequestMessage that
 * passes through the request queue; FdiDtmUserControlRemove later uses them.
 */
using System;
using ZenbeFen.DtmAdapter.FdtLayer;
using ZenbeFen.DtmAdapter.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.DtmAdapter.UserInterface
{
  internal sealed partial class GuiFunctionManager
  {
    private Int32 _Fdt2FunctionFunctionId;

    private Guid _Fdt2FunctionInvokeId;

    #region Register FDT2Function connection

    /// <summary>
    /// The predicate passes the first registration request, unregisters its handler, and then
    /// rejects every later request, so the ids are stored at most once.
    /// </summary>
    Func<DtmRequestMessage, bool> InitializeFunctionRequestMessageFilter(DtmMessageProcessor<DtmRequestMessage> requestQueue)
    {
      requestQueue.RegisterMessageHandler<GuiFunctionRegistrationRequestMessage>(OnGuiFunctionRegistrationMessage);

      return dtmRequestMessage =>
      {
        if (dtmRequestMessage is GuiFunctionRegistrationRequestMessage)
        {
          requestQueue.UnregisterMessageHandler<GuiFunctionRegistrationRequestMessage>();
          requestQueue.CanExecutePredicateFunction = filterMessage => false;
          return true;
        }

        return false;
      };
    }

    void OnGuiFunctionRegistrationMessage(DtmRequestMessage dtmRequestMessage, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
    {
      var dtmFunctionRegistrationRequestMessage = (GuiFunctionRegistrationRequestMessage)dtmRequestMessage;
      // The handler copies the ids and completes, with no further reply.
      _Fdt2FunctionInvokeId = dtmFunctionRegistrationRequestMessage.InvokeId;
      _Fdt2FunctionFunctionId = dtmFunctionRegistrationRequestMessage.FunctionId;
      context.SetCompletedWithStateWorkaround();
    }

    #endregion
  }
}
