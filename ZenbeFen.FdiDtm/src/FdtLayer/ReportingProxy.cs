/*
 * Forwards report generation and the list of available reports to the report manager. The injected
 * Lazy handle creates that manager on first use, and later calls reuse it.
 */
using ZenbeFen.FdiDtm.FdtLayer;
using ZenbeFen.Infrastructure.LightInject;

using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Reporting;
using System;

namespace ZenbeFen.FdiDtm.FdtLayer
{
	internal sealed class ReportingProxy : IReporting
	{
		public ReportingProxy([Inject] Lazy<ReportManager> reportManager)
		{
			this._ReportManager = reportManager;
		}

		private readonly Lazy<ReportManager> _ReportManager;
		public IReporting Reporting { get { return this._ReportManager.Value; } }

		public IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			// The outcome of a run is read by passing the token returned here to
			// EndGenerateReport, which gives back a string. CancelGenerateReport takes that same
			// token.
			return this.Reporting.BeginGenerateReport(reportId, directoryPath, progress, callback, asyncState);
		}

		public void CancelGenerateReport(IAsyncResult asyncResult)
		{
			this.Reporting.CancelGenerateReport(asyncResult);
		}

		public string EndGenerateReport(IAsyncResult asyncResult)
		{
			return this.Reporting.EndGenerateReport(asyncResult);
		}

		public ReportInfo Reports { get { return this.Reporting.Reports; } }
	}
}
