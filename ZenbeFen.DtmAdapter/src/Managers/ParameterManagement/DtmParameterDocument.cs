/*
 * Converts DTM parameter data between the FDT parameter XML string and the adapter's state. ToXml
 * asks the protocol provider for the parameter document using the dataset's current modification
 * state. It then swaps the root's first child for a device type element written from the active
 * device type configuration and, for datasets, sets the storage state attribute. FromXml goes the
 * other way: it strips the parameter schema namespace, reads the tag from /FDT/DtmDevice, and lets
 * the protocol provider parse addresses, active protocol and network data into a DtmParameters
 * object, reporting problems in ParsingErrors.
 */
namespace ZenbeFen.DtmAdapter.Managers.ParameterManagement
{
  using DatasetState = ZenbeFen.DtmAdapter.Managers.DatasetManagement.DatasetState;
  using System;
  using System.IO;
  using System.Text;
  using System.Xml;
  using ZenbeFen.DtmAdapter.Core;
  using ZenbeFen.DtmAdapter.Extensions;
  using ZenbeFen.DtmAdapter.Managers.CatalogManagement;
  using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
  using ZenbeFen.DtmAdapter.ProtocolSupport;
  using ZenbeFen.FdiDtm.Core.Extensions;
  using Fdt.Dtm;
  using Fdt.Dtm.CommonComponent.Contract;
  using Fdt.Dtm.DataAccess;
  using Fdt.Dtm.IO;
  using Fdt.Dtm.Network;
  using Fdt.Transformers;

  /// <summary>
  /// A document interchangeable from/to XML
  /// Representing the current state in the <see cref="IDtmDataAccess"/> 
  /// </summary>
  internal sealed class DtmParameterDocument
  {
    /// <summary>
    /// A protocol specific document provider
    /// </summary>
    private readonly IDtmAdapterCommunicationProtocolProvider _ProtocolProvider;
    private readonly DtmDataset _Dataset;
    private ModificationInDevice _ModifiedInDevice;
    private string _SystemGuiLabel;

    /// <summary>
    /// Read from the dataset on every access, so ToXml reflects the state at call time rather than
    /// at construction.
    /// </summary>
    private DatasetState DatasetState => _Dataset.DatasetState;

    private StorageState StorageState => _Dataset.StorageState;

    public DtmParameterDocument(IDtmAdapterCommunicationProtocolProvider protocolProvider,
      DtmDataset datasetState,
      string systemGuiLabel,
      ModificationInDevice modifiedInDevice)
    {
      _ProtocolProvider = protocolProvider;
      _Dataset = datasetState;
      _SystemGuiLabel = systemGuiLabel;
      _ModifiedInDevice = modifiedInDevice;
    }

    public string ToXml(IDtmAdapterEnvironment env,
      INetworkData networkData,
      DtmResourceConverter dtmResourceConverter,
      IProcessData processData)
    {
      var deviceTypeInfo = env.ActiveDeviceTypeConfiguration.ToUiDeviceTypeInfo();
      // The provider's output is the base document; ModifyParameterDocument then replaces its
      // device type element.
      var resultXml = _ProtocolProvider.CreateParameterXml(deviceTypeInfo, DatasetState.ToModificationInDtm(),
        _ModifiedInDevice, networkData, _SystemGuiLabel, processData);

      return ModifyParameterDocument(env, dtmResourceConverter, resultXml);
    }

    /// <summary>
    /// Returns the input unchanged when the document has no root or first child, when the generated
    /// device type has no root, or when nothing can be imported. Otherwise the root's first child,
    /// taken as the protocol's device type element, is removed and the last child of the generated
    /// FDT root is imported and placed first, keeping the same position.
    /// </summary>
    private string ModifyParameterDocument(IDtmAdapterEnvironment env, DtmResourceConverter dtmResourceConverter, string document)
    {
      var modifiedDocument = document;
      var doc = new XmlDocument();
      doc.LoadXml(document);
      var root = doc.DocumentElement;
      var protocolDevicetypeElement = root?.FirstChild;
      if (root == null)
      {
        return modifiedDocument;
      }

      var tempStr = CreateCorrectDtmDeviceType(env, dtmResourceConverter);
      var tempDoc = new XmlDocument();
      tempDoc.LoadXml(tempStr);
      var tempRoot = tempDoc.DocumentElement;
      if (tempRoot == null || protocolDevicetypeElement == null)
      {
        return modifiedDocument;
      }

      // Removing before the import check is harmless, because the early return below hands back
      // the original string, not this modified DOM.
      root.RemoveChild(protocolDevicetypeElement);
      // ImportNode with deep set to true copies the element and all its descendants into doc,
      // since nodes belonging to tempDoc cannot be inserted directly.
      var importNode = root.OwnerDocument?.ImportNode(tempRoot.LastChild!, true);
      if (importNode == null)
      {
        return modifiedDocument;
      }

      root.PrependChild(importNode);

      // Only for datasets: an existing fdt attribute named by the camel-cased form of StorageState
      // is overwritten with dataset. If that attribute is absent, nothing is added.
      if (StorageState == StorageState.Dataset)
      {
        var attribute = root.GetAttributeNode(nameof(StorageState).ToCamelCaseString(), Fdt121Schema.NsFdt.NamespaceName);
        if (attribute != null)
          attribute.Value = StorageState.Dataset.ToString().ToLowerInvariant();
      }

      modifiedDocument = doc.OuterXml;
      return modifiedDocument;
    }

    /// <summary>
    /// Writes a standalone FDT parameter document holding only what DtmDeviceTypeElement.Write
    /// produces, and returns it as a string for ModifyParameterDocument to load.
    /// </summary>
    private string CreateCorrectDtmDeviceType(IDtmAdapterEnvironment env, DtmResourceConverter dtmResourceConverter)
    {
      var stream = new MemoryStream();
      var xmlWriterSettings = new XmlWriterSettings
      {
        // Fdt1.1.1 wants the BOM tag in our File, the framework tool doesn't
        Encoding = new UTF8Encoding(false),
        ConformanceLevel = ConformanceLevel.Document
      };

      var xmlWriter = XmlWriter.Create(stream, xmlWriterSettings);
      xmlWriter.WriteStartDocument();
      xmlWriter.WriteStartElement("FDT", "x-schema:DTMParameterSchema.xml");
      xmlWriter.WriteAttributeString("xmlns", "fdt", null, "x-schema:FDTDataTypesSchema.xml");
      DtmDeviceTypeElement.Write(env, xmlWriter, dtmResourceConverter, env.ActiveDeviceTypeConfiguration);
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndDocument();
      // Flush and Close push the writer's buffered output into the stream before its bytes are
      // read; without them the returned string could be truncated.
      xmlWriter.Flush();
      xmlWriter.Close();
      // The encoding writes no byte order mark, so the decoded string starts directly with the XML
      // declaration.
      return Encoding.UTF8.GetString(stream.ToArray());
    }
    
    /// Retreiving the parameter configuration from the input DOM 
    public static DtmParameters FromXml(IDtmLogger logger, IDtmAdapterCommunicationProtocolProvider protocolProvider, string inputXml)
    {
      // InputXml and the provider's default protocol are set first, so even a failed parse returns
      // them alongside ParsingErrors.
      var dtmParameters = new DtmParameters
      {
        InputXml = inputXml,
        ActiveProtocol = protocolProvider.DefaultProtocolId
      };
      // The unprefixed path /FDT/DtmDevice matches only elements in no namespace, which the
      // stripped input is expected to provide.
      var modifiedXml = XmlReaderHelper.RemoveDTMParameterSchemaNamespace(inputXml);
      var doc = new XmlDocument();
      try
      {
        doc.LoadXml(modifiedXml);
      }
      catch (Exception ex)
      {
        // Malformed XML is logged with the full input and reported through ParsingErrors instead
        // of being thrown.
        logger.LogError("Error loading XML", ex, $"Xml: {inputXml}");
        dtmParameters.ParsingErrors = "Error loading XML";
        return dtmParameters;
      }
      var nsmgr = new XmlNamespaceManager(doc.NameTable);
      nsmgr.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
      var deviceTypeInfoXPath = "/FDT/DtmDevice";
      var deviceTypeInfoNode = doc.SelectSingleNode(deviceTypeInfoXPath, nsmgr);
      if (deviceTypeInfoNode == null)
      {
        dtmParameters.ParsingErrors = $"node '{deviceTypeInfoXPath}' not found";
      }
      else
      {
        // A DtmDevice node that is not an element, or that has no attributes, is reported with the
        // same not-found message.
        if (!(deviceTypeInfoNode is XmlElement deviceTypeInfoElement) || !deviceTypeInfoElement.HasAttributes)
        {
          dtmParameters.ParsingErrors = $"node '{deviceTypeInfoXPath}' not found";
        }
        else
        {
          // GetAttribute matches the qualified name fdt:tag and yields an empty string when it is
          // absent.
          dtmParameters.Tag = deviceTypeInfoElement.GetAttribute("fdt:tag");
          // The provider's parsingErrors output replaces any earlier value, including on success.
          dtmParameters.AddressInfoList =
            protocolProvider.ParseParameterXml(doc, nsmgr, out var activeProtocol, out var networkData,
              out var parsingErrors);
          dtmParameters.ActiveProtocol = activeProtocol;
          dtmParameters.NetworkData = networkData;
          dtmParameters.ParsingErrors = parsingErrors;
        }
      }
      return dtmParameters;
    }
  }
}
