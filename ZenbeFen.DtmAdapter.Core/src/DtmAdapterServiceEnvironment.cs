/*
 * Service environment that resolves the frame lazily from the IoC container and, in Release, tears
 * down in order: releases the frame, waits for and releases the operation manager, clears the
 * DeadlockDigger's controller, disposes the DeadlockDetector, closes the logger, then runs the
 * base release.
 */
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;
using System;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.Managers;

namespace ZenbeFen.DtmAdapter.Core
{
	internal abstract class DtmAdapterServiceEnvironment : DtmServiceEnvironment, IDtmAdapterServiceEnvironment
	{
		private Lazy<IFrame> _Frame;

		protected DtmAdapterServiceEnvironment(IServiceContainer ioc) : base(ioc)
		{
			// Taking a Lazy<IFrame> defers creating the frame until Frame is first read.
			_Frame = ioc.GetInstance<Lazy<IFrame>>();
		}

		public string DtmAdapterSystemTag { get; set; }

		/// <summary>
		/// Once Release has set _Frame to null, reading Frame throws NullReferenceException.
		/// </summary>
		public IFrame Frame { get { return _Frame.Value; } }

		public FdtUserInformation UserInformation { get; set; }

		public override void Release()
		{
			_Frame?.ReleaseDtmService();
			_Frame = null;

			if (AsyncOperation is DtmOperationManager operationManager)
			{
				try
				{
					// A failure while waiting is logged and swallowed, so the manager release and
					// the rest of the teardown still run.
					operationManager?.WaitAll();
				}
				catch (Exception ex)
				{
					Logger?.LogError(this, ex, "The Release() method failed wait all operations to finish.");
				}

				operationManager?.Release();

			}

			var deadlockDigger = IoC.GetInstance<DeadlockDigger>();
			if (deadlockDigger != null)
			{
				deadlockDigger.DtmOperationController = null;
			}

			DeadlockDetector? deadlockDetector = IoC.GetInstance<DeadlockDetector>();
			deadlockDetector?.Dispose();

			(Logger as DtmLogger)?.Close();

			base.Release();
		}
	}
}
