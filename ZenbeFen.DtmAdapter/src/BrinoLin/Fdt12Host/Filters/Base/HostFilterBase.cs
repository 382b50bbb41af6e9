namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base
{
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;
	using System;

	/// <summary>
	/// Base class for host filters.
	/// </summary>
	internal abstract class HostFilterBase : IHostFilterConfiguration
	{
		#region private attributes
		private readonly string  _FrameName;
		private readonly Version _FrameVersion;
		private ISyncCallExecution _ExitPoint = null;
		private IAsyncCallExecutionClient _ProvidedClient = null;
		private IAsyncCallExecutionServer _RequiredServer = null;
		private bool _IsInitialized = false;
		private IDtmAdapterEnvironment _Env;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor with the given parameters.
		/// </summary>
		/// <param name="env">Dtm adapter environment.</param>
		/// <param name="invariantFrameName">The invariant frame name.</param>
		/// <param name="frameVersion">Version of the frame.</param>
		protected HostFilterBase(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
		{
            // Name and version must not be null; an empty name is accepted, and the frame-specific
            // compounds pass exactly that.
            DbC.RequireParameterNotNull(this, invariantFrameName);
			DbC.RequireParameterNotNull(this, frameVersion);
			this._FrameName = invariantFrameName;
			this._FrameVersion = frameVersion;			
			this._ExitPoint = null;
			this._ProvidedClient = null;
			this._RequiredServer = null;
			this._IsInitialized = false;
			 _Env = env;
		}
		#endregion

		#region internal api

		#region IHostFilterConfiguration Members
		/// <summary>
		/// Initializes the filter and sets any additional exit point (i.e the normal BrinoLin Service Provider chain), the provided CallClient
		/// and the required CallServer
		/// </summary>
		/// <param name="exitPoint">The ISyncCallExecution to locate the next synchronous call at the provide/required interface.</param>
		/// <param name="requiredServer">The IAsyncCallExecutionServer to locate the next asyncronous call at the required interface.</param>
		/// <param name="providedClient">The IAsyncCallExecutionClient to locate the next asyncronous call at the provided interface.</param>
		void IHostFilterConfiguration.Initialize(ISyncCallExecution exitPoint, IAsyncCallExecutionServer requiredServer, IAsyncCallExecutionClient providedClient)
		{
			// Each filter may be initialised once; a second call trips this contract, which is why
			// Add skips the ends.
			DbC.Require(this, !(this._IsInitialized), "Filter was initialized previously!");
			DbC.RequireParameterNotNull(this, exitPoint, requiredServer, providedClient);

			this._ExitPoint = exitPoint;
			this._RequiredServer = requiredServer;
			this._ProvidedClient = providedClient;
			this._IsInitialized = true;

			// Runs after all three links are stored, so overrides can read ExitPoint,
			// RequiredServer and ProvidedClient.
			OnInitialized();
		}

		ISyncCallExecution IHostFilterConfiguration.GetEntryPoint()
		{
			return this.InternalGetEntryPoint();
		}

		IAsyncCallExecutionServer IHostFilterConfiguration.GetProvidedServer()
		{
			return this.InternalGetServer();
		}

		IAsyncCallExecutionClient IHostFilterConfiguration.GetRequiredClient()
		{
			return this.InternalGetClient();
		}
		#endregion

		#region internal methods

		/// <summary>
		/// Called after the filter has been initalized, when subclasses can do any additional
		/// initialization.
		/// </summary>
		protected virtual void OnInitialized()
		{
		}

		protected abstract ISyncCallExecution InternalGetEntryPoint();
		protected abstract IAsyncCallExecutionServer InternalGetServer();
		protected abstract IAsyncCallExecutionClient InternalGetClient();


		/// <summary>
		/// Stays false until Initialize completes, and never returns to false.
		/// </summary>
		protected bool IsInitialized
		{
			get
			{
				return this._IsInitialized;
			}
		}


		protected string InvariantFrameName
		{
			get
			{
				return this._FrameName;
			}
		}

		protected Version FrameVersion
		{
			get
			{
				return this._FrameVersion;
			}
		}

		/// <summary>
		/// Null until Initialize has been called.
		/// </summary>
		protected ISyncCallExecution ExitPoint
		{
			get
			{
				return this._ExitPoint;
			}
		}

		protected IAsyncCallExecutionServer RequiredServer
		{
			get
			{
				return this._RequiredServer;
			}
		}

		protected IAsyncCallExecutionClient ProvidedClient
		{
			get
			{
				return this._ProvidedClient;
			}
		}
        protected IDtmAdapterEnvironment Env
        {
            get
            {
                return this._Env;
            }
        }
		#endregion        

		#endregion
	}
}
