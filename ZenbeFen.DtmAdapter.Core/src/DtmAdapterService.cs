/*
 * Base for adapter services that narrows the inherited environment to
 * IDtmAdapterServiceEnvironment and exposes its frame to subclasses; the internal constructor
 * limits derivation to this assembly.
 */
using System.Diagnostics;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Frame;

namespace ZenbeFen.DtmAdapter.Core
{
	public abstract class DtmAdapterService : DtmService, IDtmAdapterService
	{
		internal DtmAdapterService(IDtmAdapterServiceEnvironment environment = null) : base(environment)
		{
		}

		internal new IDtmAdapterServiceEnvironment ServiceEnv
		{
			[DebuggerStepThrough]
			get
			{
				// Throws InvalidCastException if the base holds an environment lacking the adapter
				// interface.
				return (IDtmAdapterServiceEnvironment)base.ServiceEnv;
			}
			set
			{
				base.ServiceEnv = value;
			}
		}

		protected IFrame Frame
		{
			get
			{
				return ServiceEnv.Frame;
			}
		}
	}
}
