/*
 * Builds the host filter chain for the running frame application. Load turns the business object
 * configuration into a frame name and, if that frame is supported, adds one FilterFacade in front
 * of the exit point; the facade chooses the frame-specific filters during its own initialization.
 * Load then reruns the CompoundFilterBase wiring, which initializes the facade with this filter's
 * exit point, required server and provided client. So this filter must be initialized first: those
 * stay null until then, and the facade's Initialize requires them non-null.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters
{
	using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
	using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
	using System;
    using System.Collections;

	/// <summary>
	/// Loads the host filters for the current frame application.
	/// </summary>
	internal class FilterSupervisor : CompoundFilterBase
	{
		private const string Fdt12HostFilterKeyPrefix = "FDT12HostFilter.";
		private readonly FrameApplicationInformation _FrameInformation = null;
		/// <summary>
		/// Counts the facades added by LoadFilter; Load uses it to decide whether the chain has to
		/// be rewired.
		/// </summary>
		private int _FilterCount = 0;
		private Hashtable _ModuleConfigOverride = null;

		/// <summary>
		/// Constructor with the given parameters.
		/// </summary>
		/// <param name="env">Dtm adapter environment.</param>
		/// <param name="frameInformation">Informmation about the frame.</param>
		/// <param name="moduleConfigOverride">Overridden module configuration</param>
		public FilterSupervisor(IDtmAdapterEnvironment env, FrameApplicationInformation frameInformation, Hashtable moduleConfigOverride)
			: base(env, 
            frameInformation.ProcessName,
			frameInformation.Version)
		{
            DbC.RequireParameterNotNull(this, frameInformation);
			this._FrameInformation = frameInformation;
			this._FilterCount = 0;
			this._ModuleConfigOverride = moduleConfigOverride;
		}

		/// <summary>
		/// Loads any additional host filter.
		/// </summary>
		/// <param name="dtmBOConfiguration">Configuration information for business object.</param>
		public void Load(Hashtable dtmBOConfiguration)
		{
			string defaultFilterName = this._FrameInformation.ConvertToName(dtmBOConfiguration);
			if (defaultFilterName != null)
			{
                LoadDefaultFilter(defaultFilterName);
				Log.Info(this, "Found "+this._FilterCount+" Filters.");
				// When no filter was loaded, the pass-through wiring made at initialization is
				// kept. A second Load after a filter was loaded would initialize the first facade
				// twice, which HostFilterBase rejects.
				if (this._FilterCount > 0)
				{
					this.OnInitialized();
				}
			}
		}

		private void LoadDefaultFilter(string frameName)
		{
            if(FrameApplicationInformation.IsFrameSupported(frameName, this._FrameInformation))
            {
                this.LoadFilter(frameName);
            }
		}

		private void LoadFilter(string frameName)
		{
			Object filterObject = new FilterFacade(this.Env, frameName, this.FrameVersion);
			DbC.Require(this, filterObject is IHostFilterConfiguration, "Filter must implement IHostFilterConfiguration interface.");
			this.Add(filterObject as IHostFilterConfiguration);
            this._FilterCount++;
		}
	}
}
