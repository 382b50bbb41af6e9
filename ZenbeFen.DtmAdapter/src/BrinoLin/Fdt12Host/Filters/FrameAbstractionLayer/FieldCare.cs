using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
	/// <summary>
	/// Filters common to all FieldCare versions are added first, so they sit in front of the
	/// version-specific ones.
	/// </summary>
	internal sealed class FieldCare : CompoundFilterBase
	{
		/// <summary>Initializes a new instance of the FieldCare class. </summary>
		/// <param name="env">Interface to the environment of the adapter DTM.</param>
		/// <param name="frameVersion">Version of FieldCare.</param>
		public FieldCare(IDtmAdapterEnvironment env, Version frameVersion)
            : base(env, "", frameVersion)
        {
			// FieldCare sets the LockedForDownload Flag after the Initialize...
			this.Add(new LockDataSet(this.Env, this.InvariantFrameName, this.FrameVersion));  //"FDTSignals.FdtConfiguration.IDataSet.LockDataSet.Request"

			// FieldCare doesn't call DeleteDevice(false), so do it nevertheless
			this.Add(new OnApplicationClosed(this.Env, this.InvariantFrameName, frameVersion));

			// FieldCare doesn't call SaveModified = false after saved
			if(frameVersion.Major == 6 && frameVersion.Minor == 9 )
			{
				this.Add(new SaveRequest(this.Env, this.InvariantFrameName, this.FrameVersion));
				this.Add(new UnlockDataSet(this.Env, this.InvariantFrameName, this.FrameVersion));

			}
			// FieldCare doesn't call IDoProject.GetParamters / SetParamters (our local data base Transcode is used directly for setting/reading the parameters)
			if(frameVersion.Major == 7 && frameVersion.Minor == 2 )
			{
				this.Add(new GetParameters(this.Env, this.InvariantFrameName, this.FrameVersion));
				this.Add(new SetParameters(this.Env, this.InvariantFrameName, this.FrameVersion));
			}
		}
    }

}
