using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.Infrastructure.LightInject;
using Fdi.DeviceModelServices.Managed;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Reporting;
using Fdt.Frame.AuditTrail;
using static ZenbeFen.FdiDtm.ReportManagement.ReportDocument;

namespace ZenbeFen.FdiDtm
{
    /// <summary>
    /// The DTM's reports (FDT IReporting): one per function that shows a menu of the device model, with the
    /// function's id and label. A report is an XHTML document written into the folder the frame names: under the
    /// device type's name (h1), the function's menu as nested lists. Each item starts with a comment "MENU:name" or
    /// "VARIABLE:name" and holds its label (span title="label"); a menu holds the list of its items, a variable a
    /// table of its value in the offline data set and its unit.
    /// </summary>
    internal sealed class ReportManager : DtmServiceComponent, IReporting
    {
        /// <summary>The functions that show a menu of the device model (registered only when the device has it).</summary>
        private static readonly int[] MenuFunctionIds =
        {
            KnownFunction.Id.OnlineParametrization, KnownFunction.Id.ProcessVariables, KnownFunction.Id.Diagnostic,
            KnownFunction.Id.Maintenance, KnownFunction.Id.OfflineParametrization,
        };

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

        private IEnumerable<DtmFunction> PrintableFunctions => MenuFunctionIds.Select(DeviceModelManager.FunctionManager.GetFunctionById).Where(f => f != null);

        public ReportInfo Reports => new ReportInfo
        {
            ReportTypes = new FdtList<ReportTypeInfo>(PrintableFunctions.Select(f => new ReportTypeInfo(f.Id, f.Label.Loc(Alize)))),
        };

        public IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return Start<string>("GenerateReport", ExG.Report.GenerateSync, context =>
            {
                var function = PrintableFunctions.FirstOrDefault(f => f.Id == reportId) ?? throw new FdtInvalidArgumentException($"Unknown report {reportId}");
                var title = function.Label.Loc(Alize);
                _DtmAuditTrail.Value.StartPrint(title, reportId, false);
                try
                {
                    var menu = Browse(string.Empty).First(node => string.Equals(node.NodePath, function.EntityName, StringComparison.OrdinalIgnoreCase));
                    var document = new XDocument(new XElement(Xhtml + "html",
                        new XElement(Xhtml + "head", new XElement(Xhtml + "title", title)),
                        new XElement(Xhtml + "body",
                            new XElement(Xhtml + "h1", Env.ActiveDeviceTypeInfo?.Identity?.Name),
                            new XElement(Xhtml + "ul", MenuItem(menu)))));

                    var folder = directoryPath.IsAbsoluteUri ? directoryPath.LocalPath : directoryPath.OriginalString;
                    Directory.CreateDirectory(folder);
                    var file = Path.Combine(folder, $"Report_{reportId}_{((IDtmServiceEnvironment)Env).DtmSystemTag:N}.html");
                    document.Save(file);
                    if (progress != null)
                    {
                        new ProgressConnector(progress, asyncState).Update(100, title);
                    }
                    _DtmAuditTrail.Value.FinishPrint(title, reportId, false, FunctionExecutionResultState.Successful, null);
                    return file;
                }
                catch (Exception exception)
                {
                    _DtmAuditTrail.Value.FinishPrint(title, reportId, false, FunctionExecutionResultState.Error, exception.Message);
                    throw;
                }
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

        /// <summary>
        /// A menu with its items: an item whose value reads from the offline data set is a variable (with its value
        /// and unit), any other a menu of its own.
        /// </summary>
        private XElement MenuItem(BrowseResult menu)
        {
            var items = Browse(menu.NodePath).ToList();
            var specifiers = items.SelectMany(item => new[]
            {
                new ReadSpecifier(item.NodePath, AttributeType.Value),
                new ReadSpecifier(item.NodePath, Fdi.DeviceAccess.AttributeType.EngineeringUnits),
            });
            var values = DeviceModelManager.StartDmsCall(ExG.Report.ReadSync, Dms.StartRead, DmsResult.Type<IEnumerable<ReadResult>>(), EditContext.OfflineRoot, specifiers).GetResult().ToList();
            var list = new XElement(Xhtml + "ul");
            for (var i = 0; i < items.Count; i++)
            {
                var value = values[2 * i];
                list.Add(value?.StatusCode == Fdi.DeviceAccess.StatusCode.Good
                    ? Item("VARIABLE", items[i], new XElement(Xhtml + "table", new XElement(Xhtml + "tr",
                        new XElement(Xhtml + "td", value.Value?.ToString()), new XElement(Xhtml + "td", values[2 * i + 1]?.Value?.ToString()))))
                    : MenuItem(items[i]));
            }
            return Item("MENU", menu, list);
        }

        private static XElement Item(string type, BrowseResult node, XElement content)
        {
            return new XElement(Xhtml + "li", new XComment(type + ":" + node.Name), new XElement(Xhtml + "span", new XAttribute("title", "label"), node.Label), content);
        }

        private IEnumerable<BrowseResult> Browse(string nodePath)
        {
            return DeviceModelManager.StartDmsCall(ExG.Report.ReadSync, Dms.StartBrowse, DmsResult.Type<IEnumerable<BrowseResult>>(), EditContext.OfflineRoot, nodePath).GetResult();
        }
    }
}
