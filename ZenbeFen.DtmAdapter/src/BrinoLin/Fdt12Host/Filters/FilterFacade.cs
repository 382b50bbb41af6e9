namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters
{
	using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
	using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
	using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
	using System;

	/// <summary>
	/// filter facade for a concrete frame.
	/// </summary>
	internal class FilterFacade : CompoundFilterBase
	{

		/// <summary>
		/// Constructor with the given parameters.
		/// </summary>
		/// <param name="env">Dtm adapter environment.</param>
		/// <param name="invariantFrameName">The invariant frame name.</param>
		/// <param name="frameVersion">Version of the frame.</param>
		public FilterFacade(IDtmAdapterEnvironment env, string invariantFrameName,  Version frameVersion)
			: base(env, invariantFrameName, frameVersion)
		{
		}

		/// <summary>
		/// Called after the filter has been initalized, when subclasses can do any additional
		/// initialization.
		/// </summary>
		protected override void OnInitialized()
		{
			IHostFilterConfiguration filter = null;
			Log.Info(this,"Loading default filter for " + this.InvariantFrameName);

			// The match is exact and case-sensitive, so "Pactware" and "PACTware" are different
			// keys.
			switch (this.InvariantFrameName)
			{
                case "Pactware":
					filter = new PACTware(this.Env, this.FrameVersion);
					break;

                case "FieldCare":
					filter = new FieldCare(this.Env, this.FrameVersion);
					break;

                case "FieldMate":
					filter = new FieldMate(this.Env, this.FrameVersion);
					break;

                case "dtmInspector":
					filter = new DTMInspector(this.Env, this.FrameVersion);
					break;

                case "fdtContainer":
					filter = new FDTContainer(this.Env, this.FrameVersion);
					break;

                case "Composer":
					filter = new Composer(this.Env, this.FrameVersion);
					break;

                case "ABB_800xA":
					filter = new ABB_800xA(this.Env, this.FrameVersion);
					break;

                case "ABB_CBF":
					filter = new ABB_CBF(this.Env, this.FrameVersion);
					break;

                case "Honeywell_FDM":
					filter = new Honeywell_FDM(this.Env, this.FrameVersion);
					break;

				default:
	                // An unknown frame name reports a contract failure; if that does not throw, no
	                // frame filter is added and the facade passes calls straight through.
	                DbC.Fail(this, string.Format("Unhandled case. No filters defined for frame Application {0}!", this.InvariantFrameName));
					//No filters for simulation of the frame behaviour defined!
					break;
			}

			//adding an additional filter for special frame behaviour
			if(filter != null)
				this.Add(filter);

			//after adding the additional filters, initializing the filter
			//this call should be located at the end of the OnInitialized method!
			base.OnInitialized ();
		}
	}
}
