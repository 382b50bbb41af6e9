/*
 * Forwards the IUserInterfaceConnector contract to the function manager, which is resolved through
 * the Lazy handle on the first call. Message batches are processed with a Begin, Cancel and End
 * triple. User interfaces are registered and unregistered, and all of it passes through unchanged.
 */
using ZenbeFen.FdiDtm.FdtLayer;
using ZenbeFen.Infrastructure.LightInject;

using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using System;
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.FdtLayer
{
	internal sealed class UserInterfaceConnectorProxy : IUserInterfaceConnector
	{
		public UserInterfaceConnectorProxy([Inject] Lazy<FunctionManager> functionManager)
		{
			this._FunctionManager = functionManager;
		}

		private readonly Lazy<FunctionManager> _FunctionManager;
		public IUserInterfaceConnector UserInterfaceConnector { get { return this._FunctionManager.Value; } }

		public IAsyncResult BeginProcessMessages(IEnumerable<DtmRequestMessage> requestMessages, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback, AsyncCallback callback, object asyncState)
		{
			// The request batch and progress callback reach the manager as given. The returned
			// token is what CancelProcessMessages and EndProcessMessages expect.
			return this.UserInterfaceConnector.BeginProcessMessages(requestMessages, progressCallback, callback, asyncState);
		}

		public void CancelProcessMessages(IAsyncResult asyncResult)
		{
			this.UserInterfaceConnector.CancelProcessMessages(asyncResult);
		}

		public IEnumerable<DtmResponseMessage> EndProcessMessages(IAsyncResult asyncResult)
		{
			return this.UserInterfaceConnector.EndProcessMessages(asyncResult);
		}

		/// <summary>
		/// Registration takes a function ID and an invoke ID, while UnregisterUserInterface
		/// receives only the invoke ID.
		/// </summary>
		public void RegisterUserInterface(Int32 functionId, Guid invokeId)
		{
			this.UserInterfaceConnector.RegisterUserInterface(functionId, invokeId);
		}

		public void UnregisterUserInterface(Guid invokeId)
		{
			this.UserInterfaceConnector.UnregisterUserInterface(invokeId);
		}

		public IEnumerable<System.Type> KnownMessageTypes { get { return this.UserInterfaceConnector.KnownMessageTypes; } }
	}
}
