/*
 * Turns a device report into FDT documentation XML. GetDocumentation takes the report id from an
 * FDT function call and has the reporting component write an XHTML report into a Reports folder.
 * It waits for the report file name, then reloads that file. The XHTML body's nested lists are
 * walked recursively and become DocumentVariables groups and DocumentVariable entries under a
 * documentation root. That root comes from the active device type configuration. All of this runs
 * inside a state machine transition, and any exception is logged and yields null instead of
 * propagating.
 */
namespace ZenbeFen.DtmAdapter.Managers
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Xml;
  using System.Xml.Linq;
  using System.Xml.XPath;
  using ZenbeFen.DtmAdapter.Managers.CatalogManagement;
  using ZenbeFen.DtmAdapter.Managers.DocumentationManagement;
  using ZenbeFen.DtmAdapter.StateMaschine.Extensions;
  using ZenbeFen.DtmAdapter.Wrapper;
  using ZenbeFen.FdiDtm.Core;
  using ZenbeFen.FdiDtm.ReportManagement;
  using ZenbeFen.Infrastructure.LightInject;
  using Fdt.Dtm;
  using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
  using Jigfdt.Fdt100;
  using static ZenbeFen.DtmAdapter.Core.ExG.Core;
  using static ZenbeFen.FdiDtm.ReportManagement.ReportDocument;

  internal class DocumentationManager : DtmAdapterServiceComponent, IDtmDocumentation
  {
    /// <summary>
    /// Shared by every instance; it maps the xhtml prefix, added in the static constructor, so the
    /// XPath query in ConvertToDocumentVariables can address XHTML elements.
    /// </summary>
    private static readonly XmlNamespaceManager NsMgr = new XmlNamespaceManager(new NameTable());
    /// <summary>
    /// Resolved only on first access through ProgressManager, when its progress callback is handed
    /// to report generation.
    /// </summary>
    private readonly Lazy<ProgressManager> _ProgressManager;
    private static readonly XNamespace nsDocumentation = "x-schema:DTMDocumentationSchema.xml";
    private static readonly XNamespace nsDataTypes = "x-schema:FDTDataTypesSchema.xml";
    private static readonly XNamespace nsFunctionCall = "x-schema:DTMFunctionCallSchema.xml";
    private static readonly XNamespace nsFunction = "x-schema:DTMFunctionsSchema.xml";

    static DocumentationManager()
    {
      NsMgr.AddNamespace("xhtml", Xhtml.NamespaceName);
    }

    public DocumentationManager([Inject] IDtmAdapterEnvironment env, [Inject] Lazy<ProgressManager> progressManager)
      : base(env)
    {
      _ProgressManager = progressManager;
    }

    private ProgressManager ProgressManager => _ProgressManager.Value;

    private IReporting Reporting => Env.DtmMain.Reporting;

    /// <summary>
    /// Expects an FDT function call document whose FDTFunctionCall element carries a functionId
    /// attribute, which selects the report. Returns the documentation XML string, or null if any
    /// step throws or the transition action does not run.
    /// </summary>
    public string GetDocumentation(string functionCall)
    {
      XDocument? document = null;
      DtmStateMachine.TryDoTransition(StateMaschine.DtmSignal.PassTrough, () =>
      {
        try
        {
          var reportsFolder = EnsureReportsFolderExists();
          XElement? functionCallElement = XDocument.Parse(functionCall)
            .Element(nsFunctionCall + "FDT")?
            .Element(nsFunctionCall + "FDTFunctionCall");
          // A missing FDT, FDTFunctionCall or functionId, or a non-numeric id, throws here and
          // ends in the catch below, giving null.
          var reportId = int.Parse(functionCallElement!.Attribute(nsFunction + "functionId")!.Value);
          // UriKind.Absolute makes this throw unless DtmDataPath yields an absolute path.
          var UriReportsFolder = new Uri(reportsFolder,UriKind.Absolute);
          // Report generation is asynchronous. BeginGenerateReport is started inside a manually
          // completed operation, and GetResult yields the file name that HandleResult later stores
          // through context.
          var resultFileName = this.StartManual<string>(nameof(IDtmDocumentation) + "." + nameof(GetDocumentation) + "-BeginGenerateReport", Exec, (context) =>
          {
            // Called by the reporting component when generation finishes. It runs
            // EndGenerateReport as a separate operation on Exec and passes either the file name or
            // the exception to context, so a failure is not thrown out of the callback.
            void HandleResult (IAsyncResult handle)
            {
              Start(nameof(IDtmDocumentation) + "." + nameof(GetDocumentation) + "-EndGenerateReport", Exec, (_) =>
              {
                try
                {
                  var resultFileName = Reporting.EndGenerateReport(handle);
                  context.SetResult(resultFileName);
                }
                catch (Exception ex)
                {
                  context.SetException(ex);
                }
              });
            } ;
            Reporting.BeginGenerateReport(reportId, UriReportsFolder, ProgressManager.ProgressCallback, HandleResult, null);
          }).GetResult()!;
          // The returned name is resolved relative to the reports folder that generation wrote
          // into.
          var htmlFilePath = Path.Combine(reportsFolder, resultFileName);
          var htmlDocument =
            XDocument.Load(htmlFilePath)
              .Element(Xhtml + "html")?
              .Element(Xhtml + "body");
          // The h1 text of the report body becomes the document title and the name of the top
          // DocumentVariables group. If there is no h1, the null title makes the XAttribute
          // constructor throw, and the catch turns that into a null result.
          var dtmName = htmlDocument?.Element(Xhtml + "h1")?.Value!;
          XElement? documentContent;
          document = CreateDocumentationDocument(dtmName, out documentContent);
          // Must follow CreateDocumentationDocument, since documentContent is the root element
          // that the variables are appended to.
          ConvertToDocumentVariables(htmlDocument!, dtmName, documentContent);
        }
        catch (Exception ex)
        {
          Logger.LogError(this, ex, "Error calling GetDocumentation.");
          document = null;
        }
      });
      // XDocument.ToString omits the XML declaration, so it is prepended explicitly on its own
      // line.
      return document == null ? null : $"{document.Declaration}{Environment.NewLine}{document}";
    }

    /// <summary>
    /// Recursively mirrors the report's nested XHTML lists. Each call adds one DocumentVariables
    /// group named parentItemLabel to container and fills it from the li items of the first ul
    /// directly under parentItem; that ul must exist or the null-forgiving access throws. Each li
    /// is classified by the first comment node inside it, parsed by ReportCommentEntity.
    /// </summary>
    private void ConvertToDocumentVariables(XElement parentItem, string parentItemLabel, XElement container)
    {
      var documentVariables = new XElement(nsDocumentation + "DocumentVariables", new XAttribute(nsDataTypes + "name", parentItemLabel));
      container.Add(documentVariables);
      var childNodes = parentItem.Element(Xhtml + "ul")!.Elements(Xhtml + "li");
      foreach (var li in childNodes)
      {
        // The label comes from the first span titled label at any depth below the item, or is
        // empty if there is none.
        var label = li.XPathSelectElement("descendant::xhtml:span[@title='label']", NsMgr)?.Value ?? string.Empty;
        var reportCommentElement = li.Nodes().FirstOrDefault(n => n is XComment) as XComment;
        // Items with no comment, or with a comment lacking a colon, are skipped. A null comment
        // makes the comparison null, which is not true.
        if (reportCommentElement?.Value.Contains(":") != true)
        {
          continue;
        }
        var commentCollection = new ReportCommentEntity(reportCommentElement?.Value);
        // Container types and bit-enumerated variables recurse into a nested group. Plain
        // variables, bits and constants become single DocumentVariable entries, and any other type
        // is dropped.
        switch (commentCollection.Type)
        {
          case "MENU":
          case "GRID":
          case "VECTOR":
            ConvertToDocumentVariables(li, label, documentVariables);
            break;
          case "VARIABLE":
            if (commentCollection.VariableType == "EDD_VT_BIT_ENUMERATED")
            {
              ConvertToDocumentVariables(li, label, documentVariables);
              break;
            }

            ConvertToDocumentVariable(li, label, documentVariables);
            break;
          case "BIT":
          case "CONSTANT":
            ConvertToDocumentVariable(li, label, documentVariables);
            break;
        }
      }
    }

    /// <summary>
    /// Reads the first row of the first table directly under li as display name (cell 0) and unit
    /// (cell 1). The item therefore needs at least one table whose first row has two cells, or an
    /// index exception is thrown. A second table, if present, supplies its first cell as
    /// descriptor; otherwise descriptor stays empty.
    /// </summary>
    private void ConvertToDocumentVariable(XElement li, string label, XElement documentVariables)
    {
      var tables = li.Elements(Xhtml + "table").ToList();
      var firstTableCells = tables[0].Elements(Xhtml + "tr").ToList()[0].Elements(Xhtml + "td")
        .ToList();
      var name = firstTableCells[0].Value;
      var unit = firstTableCells[1].Value;
      var descriptor = string.Empty;
      if (tables.Count > 1)
      {
        descriptor = tables[1].Element(Xhtml + "tr")?.Element(Xhtml + "td")?.Value ?? string.Empty;
      }

      var element =
        new XElement(nsDocumentation + "DocumentVariable",
          new XAttribute(nsDataTypes + "name", label),
          new XAttribute(nsDataTypes + "display", name),
          new XAttribute(nsDataTypes + "descriptor", descriptor));

      // An empty unit cell adds no Unit element; otherwise the unit text is stored as the single
      // enumerator entry with index 1.
      if (!string.IsNullOrEmpty(unit))
      {
        var unitElement =
          new XElement(nsDataTypes + "Unit",
              new XElement(nsDataTypes + "EnumeratorVariable",
                new XElement(nsDataTypes + "Variable",
                  new XElement(nsDataTypes + "EnumeratorEntry",
                    new XAttribute("index", "1"),
                    new XAttribute("name", unit)))));

        element.Add(unitElement);
      }

      documentVariables.Add(element);
    }

    /// <summary>
    /// Returns the Reports folder under DtmDataPath, creating it when absent so report generation
    /// has a target folder.
    /// </summary>
    private string EnsureReportsFolderExists()
    {
      var reportsFolder = Path.Combine(Env.DtmDataPath, "Reports");
      if (!Directory.Exists(reportsFolder))
      {
        Directory.CreateDirectory(reportsFolder);
      }

      return reportsFolder;
    }

    /// <summary>
    /// Builds the documentation skeleton: a declaration, the DTMDocumentationStyle.xsl stylesheet
    /// instruction, and an FDT root. The root carries the title, classification and version
    /// information of the active device type. It is handed back through documentContent so the
    /// caller can append variables to it, and the explicit xmlns attributes fix how the default
    /// namespace and the fdt prefix are declared on output.
    /// </summary>
    private XDocument CreateDocumentationDocument(string title, out XElement documentContent)
    {
      var classification = DtmDeviceTypeElement.ToFdt12Classification(Env.ActiveDeviceTypeConfiguration.DeviceClassifications);
      return new XDocument(
        new XDeclaration("1.0", "UTF-8", null),
        new XProcessingInstruction("xml-stylesheet", "type='text/xsl' ref='DTMDocumentationStyle.xsl'"),
        documentContent = new XElement(nsDocumentation + "FDT",
          new XAttribute("xmlns", "x-schema:DTMDocumentationSchema.xml"),
          new XAttribute(XNamespace.Xmlns + "fdt", "x-schema:FDTDataTypesSchema.xml"),
          new XAttribute("title", title),
          new XAttribute(nsDataTypes + "classificationId", classification),
          new XElement(nsDataTypes + "VersionInformation",
            new XAttribute("name", Env.ActiveDeviceTypeConfiguration.Identity.Name),
            new XAttribute("vendor", Env.ActiveDeviceTypeConfiguration.Identity.Vendor),
            new XAttribute("version", Env.ActiveDeviceTypeConfiguration.Identity.Version),
            new XAttribute("descriptor", Env.ActiveDeviceTypeConfiguration.Descriptor)))
      );
    }
  }
}
