using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
	/// <summary>
	/// Internally used collection class that provides connection management for breaking and restarting parallel asynchronously execution.
	/// </summary>
	internal sealed class AsyncRequestCollection : RequestIdentifierCollection
	{
		/// <summary>
		/// Hide constructor for object creation
		/// </summary>
		/// <param name="numberOfRequestIdentifiers">number of set request ids</param>
		private AsyncRequestCollection(int numberOfRequestIdentifiers) : base(numberOfRequestIdentifiers)
		{
		}

		/// <summary>
		/// Connects asynchronous requests.
		/// </summary>
		/// <remarks>
		/// Connects all asynchronous requests fred into the sequence context and returns the collection
		/// of request ids. Parallel execution of the asynchronous requests will be stopped till all requests
		/// are connected for execution and the reference identifier will be generated.
		/// <para>
		/// So within the coroutine code
		/// <code>
		/// // create sequence context
		/// SequenceContext ctx = CreateSequenceContext();
		/// 
		/// // connect to async requests
		/// AsyncRequestCollection reqIdColl = AsyncRequestCollection.ConnectAsyncRequests(ctx, 2);
		/// 
		/// // issue the async requests ...
		/// int reqId = 0;
		/// 
		/// fdimethod.ScanIOSystemAsync(1, reqId = reqIdColl.ResolveRequestIdentifier(this));
		/// fdimethod.ScanIOSystemAsync(2, reqId = reqIdColl.ResolveRequestIdentifier(this));
		/// 
		/// // wait for the result ...
		/// AsyncResult asyncResult;
		/// 
		/// while(reqIdColl.Count > 0)
		/// {
		///		// suspend the coroutine until result arrive
		///		yield return YieldProcessingUntilNextAsyncReplyEvent.Instance;
		///		
		///		// results arrived - check them
		///		if(reqIdColl.TryResult(YieldProcessingUntilNextAsyncReplyEvent.LastReply, out asyncResult) == true) 
		///		{
		///			// process the async results - remove early from collection if possible
		///			if(asyncResult.RequestIdentifier == reqId) 
		///			{
		///          // mark this asynchronous reply as already processed in the reference identifier collection
		///          reqIdColl.Erase(asyncResult);
		///				// ... process async result here
		///			}
		///		}
		/// }
		///		
		///	// dispose our scan-io-system error collection
		///	reqIdColl.Dispose();
		///	reqIdColl = null;
		/// 
		/// // issue the second call synchronous to do the agency/module management ...
		/// ResponseData responseData2 = fdimethod.ScanIOSystem(2);
		/// </code>
		/// </para>
		/// </remarks>
		/// <param name="context">sequence context to connect to</param>
		/// <param name="numberOfRequestIdentifiers">number of request identifies to setup</param>
		/// <returns>session</returns>
		internal static AsyncRequestCollection ConnectAsyncRequests(SequenceContext context, int numberOfRequestIdentifiers)
		{
			DbC.RequireParameterNotNull(typeof(AsyncRequestCollection), context);
			// The null check must come first, because ExecutionState is read from context here.
			DbC.Require(typeof(AsyncRequestCollection), context.ExecutionState != SequenceContext.SequenceExecutionState.Disposed,
										"Sequence context object is already disposed");
			// With zero identifiers there would be nothing to wait for, so at least one is
			// required.
			DbC.Require(typeof(AsyncRequestCollection), numberOfRequestIdentifiers > 0, "Collection cannot be empty.");

			// create async request collection object
			AsyncRequestCollection requestIdColl = new AsyncRequestCollection(numberOfRequestIdentifiers);

			// hook up to context
			CoRoutine.RegisterReferenceIdentifiers(context, requestIdColl);

			// return new async request collection
			return requestIdColl;
		}
	}
}
