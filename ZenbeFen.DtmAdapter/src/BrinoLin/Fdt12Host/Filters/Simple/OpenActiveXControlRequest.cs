/*
 * Simple filter that answers a request itself when its signal is the open ActiveX control request,
 * and forwards every other request unchanged.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
	using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
	using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
	using System;

	/// <summary>
	/// Answers an open ActiveX control request directly with false.
	/// </summary>
	internal sealed class OpenActiveXControlRequest : SimpleFilterBase
	{
		public OpenActiveXControlRequest(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
			: base(env, invariantFrameName, frameVersion, "DTSignals.IFdtActiveX.OpenActiveXControlRequest.Request")
		{
		}

		protected override CallRuntimeInformation ExecuteRequest(ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
		{
            CallRuntimeInformation dtmCallRequest = requestCall;

			if (requestCall.DTMStateMachineSignal == FDTSignals.IFdtActiveX.OpenActiveXControlRequest.Request)
			{
                // The response, carrying false and success, goes to the provided client before the
                // base is called, and the base then gets null in place of this request.
                this.ProvidedClient.ExecuteResponse(requestId, BrinoLinException.Success,
                    requestCall.CreateResponse((Object)false));
                        dtmCallRequest = null;
            }

			// Requests with other signals reach the base unchanged.
			return base.ExecuteRequest (requestId, dtmCallRequest);
		}
	}
}
