/*
 * Holds a SequenceSynchronization and owns it: disposing the handle also disposes the wrapped
 * synchronization and drops the reference. Construction requires a non-null synchronization. After
 * disposal, reading the property fails the DbC disposed check.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Diagnostics;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution {
	internal sealed class SequenceWaitHandle: IDisposable {

		private Implementation.SequenceSynchronization _SequenceSynchronization;
		private bool _Disposed = false;

		internal Implementation.SequenceSynchronization SequenceSynchronization {
			get {
				CheckDisposedState();
				return _SequenceSynchronization;
			}
		}

		internal SequenceWaitHandle(Implementation.SequenceSynchronization sequenceSynchronization) {
			DbC.RequireParameterNotNull(this, sequenceSynchronization);

			_SequenceSynchronization = sequenceSynchronization;
		}

		public void Dispose() {
			Dispose(true);
		  System.GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing) {
			// The synchronization is disposed only once. A second call finds _Disposed set and
			// just marks the flag again.
			if (disposing && !_Disposed) {
				_SequenceSynchronization.Dispose();
				_SequenceSynchronization = null;
			}
			_Disposed = true;
		}

		private void CheckDisposedState() {
			DbC.RequireNotDisposed(this, _Disposed);
		}

	} // class SequenceWaitHandle
} // namespace
