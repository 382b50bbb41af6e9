using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.FdiLayer.Extensions;
using ZenbeFen.Infrastructure.LightInject;
using Fdi.DeviceModelServices.Managed;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Reporting;
using Fdt.Frame.AuditTrail;

namespace ZenbeFen.FdiDtm
{
    /// <summary>
    /// The DTM's reports (FDT IReporting): the parameter report lists the device parameters of the offline data
    /// set (label, node, value) as an HTML document written into the folder the frame names.
    /// </summary>
    internal sealed class ReportManager : DtmServiceComponent, IReporting
    {
        internal const int ParameterReportId = 1;
        private const string ParameterSet = "/ParameterSet";

        private readonly Lazy<DeviceModelManager> _DeviceModelManager;
        private readonly Lazy<IDtmAuditTrail> _DtmAuditTrail;

        public ReportManager([Inject] IDtmEnvironment environment, [Inject] Lazy<DeviceModelManager> deviceModelManager, [Inject] Lazy<IDtmAuditTrail> dtmAuditTrail)
            : base(environment)
        {
            _DeviceModelManager = deviceModelManager;
            _DtmAuditTrail = dtmAuditTrail;
        }

        private DeviceModelManager DeviceModelManager => _DeviceModelManager.Value;

        private IDeviceModelServices Dms => DeviceModelManager.Dms;

        private string ParameterReportTitle => "Device parameters".Loc(Alize);

        public ReportInfo Reports => new ReportInfo
        {
            ReportTypes = new FdtList<ReportTypeInfo> { new ReportTypeInfo(ParameterReportId, ParameterReportTitle) },
        };

        public IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return StartManual<string>("GenerateReport", ExG.Report.GenerateSync, (context, cancellationToken) =>
            {
                if (reportId != ParameterReportId)
                {
                    context.SetException(new FdtInvalidArgumentException($"Unknown report {reportId}"));
                    return;
                }
                var progressConnector = progress == null ? null : new ProgressConnector(progress, asyncState);
                _DtmAuditTrail.Value.StartPrint(ParameterReportTitle, reportId, false);
                var browse = DeviceModelManager.StartDmsCall(ExG.Report.ReadSync, Dms.StartBrowse, DmsResult.Type<IEnumerable<BrowseResult>>(), EditContext.OfflineRoot, ParameterSet);
                browse.ContinueWith((browseOperation, _) =>
                {
                    if (!browseOperation.TryGetResult(out IEnumerable<BrowseResult> nodes, out Exception browseException))
                    {
                        Fail(context, reportId, browseException);
                        return;
                    }
                    var nodeList = nodes.ToList();
                    progressConnector?.Update(50, ParameterReportTitle);
                    var specifiers = nodeList.Select(n => new ReadSpecifier(n.NodePath, AttributeType.Value)).ToList();
                    var read = DeviceModelManager.StartDmsCall(ExG.Report.ReadSync, Dms.StartRead, DmsResult.Type<IEnumerable<ReadResult>>(), EditContext.OfflineRoot, (IEnumerable<ReadSpecifier>)specifiers);
                    read.ContinueWith((readOperation, __) =>
                    {
                        try
                        {
                            if (!readOperation.TryGetResult(out IEnumerable<ReadResult> values, out Exception readException))
                            {
                                Fail(context, reportId, readException);
                                return;
                            }
                            var file = WriteParameterReport(directoryPath, nodeList, values.ToList());
                            progressConnector?.Update(100, ParameterReportTitle);
                            _DtmAuditTrail.Value.FinishPrint(ParameterReportTitle, reportId, false, FunctionExecutionResultState.Successful, null);
                            context.SetResult(file);
                        }
                        catch (Exception exception)
                        {
                            Fail(context, reportId, exception);
                        }
                    });
                });
            }, callback, asyncState);
        }

        public string EndGenerateReport(IAsyncResult asyncResult)
        {
            return DtmOperation<string>.End(asyncResult);
        }

        public void CancelGenerateReport(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        private void Fail(ManualDtmOperation<string> context, int reportId, Exception exception)
        {
            _DtmAuditTrail.Value.FinishPrint(ParameterReportTitle, reportId, false, FunctionExecutionResultState.Error, exception?.Message);
            context.SetException(exception);
        }

        /// <summary>Writes the report file and gives its full path.</summary>
        private string WriteParameterReport(Uri directoryPath, List<BrowseResult> nodes, List<ReadResult> values)
        {
            var deviceType = Env.ActiveDeviceTypeInfo?.Identity;
            var html = new StringBuilder();
            html.AppendLine("<!DOCTYPE html>");
            html.AppendLine("<html><head><meta charset=\"utf-8\"/><title>" + WebUtility.HtmlEncode(ParameterReportTitle) + "</title></head><body>");
            html.AppendLine("<h1>" + WebUtility.HtmlEncode(ParameterReportTitle) + "</h1>");
            html.AppendLine("<p>" + WebUtility.HtmlEncode($"{deviceType?.Vendor} {deviceType?.Name}") + "<br/>"
                + WebUtility.HtmlEncode(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)) + "</p>");
            html.AppendLine("<table border=\"1\"><tr><th>" + WebUtility.HtmlEncode("Parameter".Loc(Alize)) + "</th><th>" + WebUtility.HtmlEncode("Node".Loc(Alize)) + "</th><th>" + WebUtility.HtmlEncode("Value".Loc(Alize)) + "</th></tr>");
            for (var i = 0; i < nodes.Count; i++)
            {
                var value = i < values.Count ? values[i]?.Value?.ToString() : null;
                html.AppendLine("<tr><td>" + WebUtility.HtmlEncode(nodes[i].Label) + "</td><td>" + WebUtility.HtmlEncode(nodes[i].NodePath) + "</td><td>" + WebUtility.HtmlEncode(value ?? string.Empty) + "</td></tr>");
            }
            html.AppendLine("</table></body></html>");

            var folder = directoryPath.IsAbsoluteUri ? directoryPath.LocalPath : directoryPath.OriginalString;
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, $"ParameterReport_{((IDtmServiceEnvironment)Env).DtmSystemTag:N}.html");
            File.WriteAllText(file, html.ToString(), Encoding.UTF8);
            return file;
        }
    }
}
