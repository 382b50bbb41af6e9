namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base
{
	using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
	using System;

	/// <summary>
	/// Base class for a filter that chains further filters in front of its exit point.
	/// </summary>
	internal abstract class CompoundFilterBase : HostFilterBase, IAsyncCallExecutionServer, IAsyncCallExecutionClient, ISyncCallExecution
	{
		#region private attributes
		private IHostFilterConfiguration _FirstFilter = null;
		private IHostFilterConfiguration _LastFilter = null;

		/// <summary>
		/// These hold where incoming calls are forwarded; Add and OnInitialized keep reassigning
		/// them as the chain grows.
		/// </summary>
		private ISyncCallExecution _NextSyncExecution = null;
		private IAsyncCallExecutionServer _NextRequiredAsyncServer = null;
		private IAsyncCallExecutionClient _NextProvidedAsyncClient = null;
		#endregion

		#region constructor
		/// <summary>
		/// Constructor with the given parameters.
		/// </summary>
		/// <param name="env">Dtm adapter environment.</param>
		/// <param name="invariantFrameName">The invariant frame name.</param>
		/// <param name="frameVersion">Version of the frame.</param>
		public CompoundFilterBase(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
			: base(env, invariantFrameName, frameVersion)
		{
			this._FirstFilter = null;
			this._LastFilter = null;

			this._NextProvidedAsyncClient = null;
			this._NextRequiredAsyncServer = null;
			this._NextSyncExecution = null;
		}
		#endregion



		#region ISyncCallExecution Members

		/// <summary>
		/// Executes a sync call.
		/// </summary>
		/// <param name="syncCall">The sync call to execute.</param>
		/// <returns>The result of the sync call.</returns>
		object ISyncCallExecution.Execute(ISyncCallContainer syncCall)
		{
			// Calling before OnInitialized, on a compound with no filters, fails here.
			DbC.RequireMemberNotNull(this, this._NextSyncExecution);
			return this._NextSyncExecution.Execute(syncCall);
		}
		#endregion

		#region IAsyncCallExecutionServer Members

		/// <summary>
		/// Requests to execute an async call. The response will be provided later
		/// with IAsynCallExecutionClient.ExecuteResponse in the same IAsyncCallContainer.
		/// </summary>
		/// <param name="requestId">Id of the request used in the response.</param>
		/// <param name="requestCall">The request call to execute.</param>
		void IAsyncCallExecutionServer.ExecuteRequest(ManualDtmOperation<Object> requestId, IAsyncCallContainer requestCall)
		{
			DbC.RequireMemberNotNull(this, this._NextRequiredAsyncServer);
			this._NextRequiredAsyncServer.ExecuteRequest( requestId, requestCall);
		}
		#endregion
	
		#region IAsyncCallExecutionClient Members

		/// <summary>
		/// Call back to provide the result of a previously eq with
		/// IAsyncCallExecutionClient.ExecuteResponse.
		/// </summary>
		/// <param name="requestId">Id of the request.</param>
		/// <param name="result">BrinoLinException to indicate success or failure.</param>
		/// <param name="responseCall">The result call to execute (maybe null).</param>
		void IAsyncCallExecutionClient.ExecuteResponse(ManualDtmOperation<Object> requestId, BrinoLinException result, IAsyncCallContainer responseCall)
		{
			// Responses travel back along the same chain, entering at the last added filter.
			DbC.RequireMemberNotNull(this, this._NextProvidedAsyncClient);
            this._NextProvidedAsyncClient.ExecuteResponse(requestId, result, responseCall);
		}
		#endregion

		#region protected override methods
		/// <summary>
		/// Called after the filter has been initalized, when subclasses can do any additional
        /// initialization.
		/// </summary>
		protected override void OnInitialized()
		{
			//sind keine zusätzlichen Filter eingeplant, dann bleibt alles beim alten
			if(this._FirstFilter == null)
			{
				// With no filters added, this compound forwards every call directly to its own
				// neighbours.
				this._NextProvidedAsyncClient = this.ProvidedClient;				
				this._NextRequiredAsyncServer = this.RequiredServer;
				this._NextSyncExecution = this.ExitPoint;
				return;
			}

			// With two or more filters, the inner links were already wired by Add; only the two
			// ends still need initialising here.
			if( this._FirstFilter != this._LastFilter )
			{
				// The first filter's exit is the second filter's entry, stored in the Next*
				// members while adding; its responses go out to this compound's client.
				this._FirstFilter.Initialize(this._NextSyncExecution, this._NextRequiredAsyncServer, this.ProvidedClient);
				this._LastFilter.Initialize(this.ExitPoint, this.RequiredServer, this._NextProvidedAsyncClient);
				// Responses enter at the last filter, so the client for incoming responses is
				// taken from it.
				this._NextProvidedAsyncClient = this._LastFilter.GetRequiredClient();
			}
			else
			{
				// With a single filter, it links directly to this compound's exit point, server
				// and client.
				this._FirstFilter.Initialize(this.ExitPoint, this.RequiredServer, this.ProvidedClient);
				this._NextProvidedAsyncClient = this._FirstFilter.GetRequiredClient();
			}

            // Incoming sync calls and requests are routed into the first filter.
            this._NextSyncExecution = this._FirstFilter.GetEntryPoint();
            this._NextRequiredAsyncServer = this._FirstFilter.GetProvidedServer();
        }

		protected override ISyncCallExecution InternalGetEntryPoint()
		{
			// The compound itself is the entry point; it forwards to the Next* members, so wiring
			// may change after a caller has stored this reference.
			return this;
		}

		protected override IAsyncCallExecutionServer InternalGetServer()
		{
			return this;
		}

		protected override IAsyncCallExecutionClient InternalGetClient()
		{
			return this;
		}
		#endregion

		#region protected methods
		/// <summary>
		/// add an additional filter in front of the client filter which belongs to the DTM BO
		/// </summary>
		/// <param name="next">the filter to add.</param>
		protected void Add(IHostFilterConfiguration next)
		{	
			DbC.RequireParameterNotNull(this, next);

			//einen schon belegten vorderen zuerst iniialisieren
			if(this._FirstFilter != this._LastFilter)
			{
				IHostFilterConfiguration filter = this._LastFilter as IHostFilterConfiguration;
				filter.Initialize(next.GetEntryPoint(), next.GetProvidedServer(), this._NextProvidedAsyncClient);
				this._NextProvidedAsyncClient = filter.GetRequiredClient();
			}

			if(this._FirstFilter == null)
			{
				this._FirstFilter = next as IHostFilterConfiguration;
				this._NextProvidedAsyncClient = this._FirstFilter.GetRequiredClient();
			}

			//der letzte gewinnt
			if(this._FirstFilter == this._LastFilter)
			{
				this._NextSyncExecution = next.GetEntryPoint();
				this._NextRequiredAsyncServer= next.GetProvidedServer();
			}

			// The newest filter stays uninitialised until the next Add or OnInitialized wires it.
			this._LastFilter = next as IHostFilterConfiguration;
		}

		/// <summary>
		/// Adds a simple filter.
		/// </summary>
		/// <param name="next">The simple filter to add.</param>
		protected void Add(SimpleFilterBase next)
		{
			// Filters must be added before this compound is initialised, because the two chain
			// ends are wired only once in OnInitialized.
			DbC.RequireParameterNotNull(this, !base.IsInitialized, "Add may be called only !!before!! IHostFilterConfiguration.Initialize");
			DbC.RequireParameterNotNull(this, next);

			Log.Info(this,"Adding filter " + next.ToString() + " for frame" + this.InvariantFrameName);
			// The cast always succeeds since SimpleFilterBase is passed on as
			// IHostFilterConfiguration.
			this.Add(next as IHostFilterConfiguration);
		}
		#endregion
	}
}
