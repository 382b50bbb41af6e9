/*
 * Converts HART communication between FDT 2 objects and FDT 1.x XML: connect, transaction and
 * disconnect calls become XML frames and back through the communication schema transformer set up
 * in the constructor, and device identification is written as DevId XML. Parameter documents also
 * go both ways. CreateParameterXml renders one from network data and then patches its active
 * protocol entry, while ParseParameterXml reads the slave address and an optional HART extension
 * block back into one AddressInfo per supported protocol. The parsing helpers walk the XML child
 * by child, and InvalidParametersXmlDocumentException carries the failing node so
 * GetFdtHartExtension can turn it into error text. Parse results travel through out parameters and
 * the private FdtHartExtensionInfo holder, not through fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Fdt;
using Fdt.Hart;
using Fdt.Communication.Hart;
using ZenbeFen.DtmAdapter.ProtocolSupport;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.ProtocolSupport.Extensions;
using Fdt.Dtm.Network.Hart;
using Fdt.Dtm.Network;
using Fdt.Transformers;
using Fdt.Transformers.Hart;
using Fdt.Communication;
using ZenbeFen.FdiDtm.ProtocolHart;
using ZenbeFen.FdiDtm.Common;
using System.Text.RegularExpressions;

namespace ZenbeFen.DtmAdapter.ProtocolHart
{
	internal class ProtocolProviderHart : DtmAdapterCommunicationProtocolProviderBase, IDtmAdapterCommunicationProtocolProvider
	{
		public List<Guid>   SupportedProtocolsIdList		{ get { return _SupportedProtocolsIdList; } }
		/// <summary>
		/// Used as the active protocol whenever a parsed parameter document does not name one.
		/// </summary>
		public Guid         DefaultProtocolId				{ get { return HartBasicInfo.ProtocolId; } }

		/// <summary>
		/// Local name of single-value elements matched by GetNodeByName; DtmVariablesNodeName names
		/// the grouping elements such as HartDeviceAddress and HartNetworkData.
		/// </summary>
		private const string DtmVariableNodeName = "DtmVariable";
		private const string DtmVariablesNodeName = "DtmVariables";

		public ProtocolProviderHart(IEnumerable<BusCategory> busCategories, IDtmLogger logger)
			: base(busCategories, logger)
		{
			// Every Build/Convert method goes through this transformer, and CreateParameterXml
			// goes through the parameter transformer, so both are set here before any of those
			// calls; both run with Fdt120Compatibility switched on.
			FdtCommunicationSchemaTransformer = new HartFdtCommunicationSchemaTransformer { Fdt120Compatibility = true };
			DtmParameterSchemaTransformer = new HartDtmParameterSchemaTransformer { Fdt120Compatibility = true };
		}

		public string BuildFdt1ConnectRequest(ConnectRequest request)
		{
			// A request of another type becomes null through 'as' and is handed to the transformer
			// as null.
			var hartRequest = request as HartConnectRequest;
			return FdtCommunicationSchemaTransformer.CreateConnectRequestXml(hartRequest);
		}

		public ConnectResponse ConvertToFdt2ConnectResponse(string fieldbusFrame)
		{
			ConnectResponse response = FdtCommunicationSchemaTransformer.CreateConnectResponseFromXml(fieldbusFrame);
			return response;
		}

		public string BuildFdt1TransactionRequest(FdtList<TransactionRequest> requestList, Guid communicationReference)
		{
			// Only the first request of the list is converted, together with the communication
			// reference.
			var hartRequest = requestList[0] as HartTransactionRequest;
			return FdtCommunicationSchemaTransformer.CreateTransactionRequestXml(hartRequest, communicationReference);
		}

		public FdtList<TransactionResponse> ConvertToFdt2TransactionResponse(string fieldbusFrame, FdtList<TransactionRequest> requestList, Guid communicationReference)
		{
			TransactionResponse transactionResponse;
			// try to convert the field bus frame to a DTM communication transaction response
			try
			{
				// First attempt: read the frame as a normal transaction response.
				transactionResponse = FdtCommunicationSchemaTransformer.CreateTransactionResponseFromXml(fieldbusFrame);
			}
			catch(FdtXmlTransformationException fdtXmlEx)
			{
				// if communication transaction response creation fails --- try to create a communication error
				try
				{
					// A frame that is not a transaction response may still be a communication
					// error; it is wrapped so the caller receives it as a transaction response
					// that carries the error.
					CommunicationError communicationError = FdtCommunicationSchemaTransformer.CreateCommunicationErrorFromXml(fieldbusFrame);
					transactionResponse = new DtmCommunicationErrorTransactionResponse(communicationReference, communicationError);
				}
				catch
				{
					// we don't know the document
					// throw the original exception
					throw new FdtXmlTransformationException(fdtXmlEx.Message, fdtXmlEx);
				}
			}

			// Copies the first request's Id onto the response in both the normal and the error
			// path, pairing it with the request that BuildFdt1TransactionRequest converted.
			transactionResponse.Id = requestList[0].Id;

			return new FdtList<TransactionResponse>(transactionResponse);
		}

		public string BuildFdt1DisconnectRequest(DisconnectRequest request)
		{
			var hartRequest = request as HartDisconnectRequest;
			return FdtCommunicationSchemaTransformer.CreateDisconnectRequestXml(hartRequest);
		}

		public DisconnectResponse ConvertToFdt2DisconnectResponse(string fieldbusFrame)
		{
			DisconnectResponse response = FdtCommunicationSchemaTransformer.CreateDisconnectResponseFromXml(fieldbusFrame);
			return response;
		}

		/// <summary>
		/// Builds a HART abort message for the FDT 2 reference with a single detail entry holding
		/// the message text and the GUI label.
		/// </summary>
		public AbortMessage BuildAbortMessage(Guid fdt2CommunicationReference, string dtmSystemGuiLabel, string message)
		{
			// FDT 1.2 abort message handling is not supported
			return new HartAbortMessage
				(fdt2CommunicationReference,
				new FdtList<AbortDetails>(new AbortDetails(message, dtmSystemGuiLabel)));
		}

		/// <summary>
		/// Sample FDT 1.2.1 identification document built from the same prefix, schema, bus
		/// category and protocol values that the overrides below return, with fixed sample values
		/// in the attributes.
		/// </summary>
		public override string Fdt121ExampleXml
		{
			get
			{
				return
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:ident=\"x-schema:DTMIdentSchema.xml\" "
				+ "xmlns:" + IdentSchemaPrefix + "=\"x-schema:FDTHARTIdentSchema.xml\" "
				+ "xmlns:DevId=\"x-schema:" + DevIdSchema + "\" "
				+ "xmlns=\"x-schema:" + DevIdSchema + "\">"
				+ "<DevId:DeviceIdentifications fdt:busCategory=\"" + BusCategory + "\">"
					+ "<DevId:DeviceIdentification " + IdentSchemaPrefix + ":idDTMSupportLevel=\"specificSupport\">"
						+ "<DevId:IdBusProtocol " + IdentSchemaPrefix + ":busProtocol=\"" + Protocol + "\" />"

						// optional universalCommandRevisionLevel 0...255
						+ "<DevId:IdBusProtocolVersion " + IdentSchemaPrefix + ":universalCommandRevisionLevel=\"5\" />"

						+ "<DevId:IdManufacturer " + IdentSchemaPrefix + ":manufacturerIdentificationCode=\"123456\" />"
						+ "<DevId:IdTypeID " + IdentSchemaPrefix + ":deviceTypeID=\"123456\" />"

						+ "<DevId:IdSoftwareRevision>"
							+ "<" + IdentSchemaPrefix + ":RegExpr match=\".*\" />"
						+ "</DevId:IdSoftwareRevision>"

						+ "<DevId:IdHardwareRevision>"
							+ "<" + IdentSchemaPrefix + ":RegExpr match=\".*\" />"
						+ "</DevId:IdHardwareRevision>"

						// optional deviceCommandRevisionLevel 0...255
						+ "<DevId:DeviceCommandRevisionLevel " + IdentSchemaPrefix + ":deviceCommandRevisionLevel=\"7\" />"

						+ "<DevId:DeviceFlag>"
							+ "<" + IdentSchemaPrefix + ":RegExpr match=\".*\" />"
						+ "</DevId:DeviceFlag>"

						+ "<DevId:ManufacturerSpecificExtension />"
					+ "</DevId:DeviceIdentification>"
				+ "</DevId:DeviceIdentifications>"
				+ "</FDT>";
			}
		}

		/// <summary>
		/// Fixed bus category GUID string written into the fdt:busCategory attribute of the example
		/// document.
		/// </summary>
		protected override string BusCategory { get { return "036D1498-387B-11D4-86E1-00E0987270B9"; } }
		protected override string DevIdSchema { get { return "FDTHARTDeviceTypeIdentSchema.xml"; } }
		protected override string Protocol { get { return "HART"; } }
		/// <summary>
		/// Namespace prefix used for every HART identification attribute and for the RegExpr
		/// elements.
		/// </summary>
		protected override string IdentSchemaPrefix { get { return "hartident"; } }

		/// <summary>
		/// Writes one DevId:DeviceIdentification element with its children in a fixed order:
		/// protocol, protocol version, manufacturer, type, software and hardware revision, command
		/// revision level, flags and manufacturer extension; each child is opened and closed here
		/// and WriteDeviceIdentValue writes the value inside it.
		/// </summary>
		protected override void WriteDeviceIdentification(XmlWriter writer, DeviceIdentInfo deviceIdentInfo)
		{
			// write device identification
			writer.WriteStartElement("DevId", "DeviceIdentification", null);
			writer.WriteAttributeString(IdentSchemaPrefix, "idDTMSupportLevel", null, XmlConverter.ToXml(deviceIdentInfo.SupportLevel));
			// IdBusProtocol
			writer.WriteStartElement("DevId", "IdBusProtocol", null);
			// The protocol name comes from the device's own protocol id, not from the fixed
			// Protocol property.
			writer.WriteAttributeString(IdentSchemaPrefix, "busProtocol", null, deviceIdentInfo.ProtocolId.ToCommunicationProtocol().ToString());
			writer.WriteEndElement();		// IdBusProtocol
			// IdBusProtocolVersion
			writer.WriteStartElement("DevId", "IdBusProtocolVersion", null);
			// Protocol-specific values are looked up by their exact property name; the command
			// revision level, flags and manufacturer extension below use the same name-based
			// lookup.
			WriteDeviceIdentValue(writer, "universalCommandRevisionLevel", deviceIdentInfo.ProtocolSpecificProperties.Find(prop => prop.ProtocolSpecificName == "Bus Protocol Version"));
			writer.WriteEndElement();		// IdBusProtocolVersion
			// IdManufacturer
			writer.WriteStartElement("DevId", "IdManufacturer", null);
			WriteDeviceIdentValue(writer, "manufacturerIdentificationCode", deviceIdentInfo.ManufacturerId);
			writer.WriteEndElement();		// IdManufacturer
			// IdTypeID
			writer.WriteStartElement("DevId", "IdTypeID", null);
			WriteDeviceIdentValue(writer, "deviceTypeID", deviceIdentInfo.DeviceTypeId);
			writer.WriteEndElement();		// IdTypeID
			// IdSoftwareRevision
			writer.WriteStartElement("DevId", "IdSoftwareRevision", null);
			WriteDeviceIdentValue(writer, "softwareRevision", deviceIdentInfo.SoftwareRevision);
			writer.WriteEndElement();		// IdSoftwareRevision
			// IdHardwareRevision
			writer.WriteStartElement("DevId", "IdHardwareRevision", null);
			WriteDeviceIdentValue(writer, "hardwareRevision", deviceIdentInfo.HardwareRevision);
			writer.WriteEndElement();		// IdHardwareRevision
			// IdDeviceCommandRevisionLevel
			writer.WriteStartElement("DevId", "DeviceCommandRevisionLevel", null);
			WriteDeviceIdentValue(writer, "deviceCommandRevisionLevel", deviceIdentInfo.ProtocolSpecificProperties.Find(prop => prop.ProtocolSpecificName == "Device Command Revision Level"));
			writer.WriteEndElement();		// DevID_DeviceCommandRevisionLevel
			// IdDeviceFlag
			writer.WriteStartElement("DevId", "DeviceFlag", null);
			WriteDeviceIdentValue(writer, "deviceFlag", deviceIdentInfo.ProtocolSpecificProperties.Find(prop => prop.ProtocolSpecificName == "Device Flags"));
			writer.WriteEndElement();		// IdDeviceFlag
			// IdManufacturerSpecificExtension
			writer.WriteStartElement("DevId", "ManufacturerSpecificExtension", null);
			WriteDeviceIdentValue(writer, "manufacturerSpecificExtension", deviceIdentInfo.ProtocolSpecificProperties.Find(prop => prop.ProtocolSpecificName == "ManufacturerSpecificExtension"));
			writer.WriteEndElement();   // IdManufacturerSpecificExtension

			writer.WriteEndElement();		// DeviceIdentification
		}

		public BusCategory ToBusCategory(Guid protocolId)
		{
			return protocolId.ToHartBusCategory();
		}

		/// <summary>
		/// Takes only the first active protocol of the network data; that protocol's network data
		/// info and address go into the generated document together with the full supported
		/// protocol list.
		/// </summary>
		public string CreateParameterXml(DeviceTypeInfo deviceTypeInfo, Fdt.Dtm.DataAccess.ModificationInDtm modifiedInDtm, Fdt.Dtm.DataAccess.ModificationInDevice modifiedInDevice, Fdt.Dtm.Network.INetworkData networkData, string systemGuiLabel, Fdt.Dtm.IO.IProcessData processData)
		{
			var activeProtocolId = networkData.ActiveProtocols[0].ProtocolId;
			var networkDataInfo = networkData.GetNetworkDataInfo(activeProtocolId);
			var address = networkData.GetAddressInfo(activeProtocolId);

			var fdt2DocumentFrame = DtmParameterSchemaTransformer.CreateParameterXml(deviceTypeInfo, modifiedInDtm, modifiedInDevice, null, null, networkDataInfo, address, systemGuiLabel, SupportedProtocolsIdList);

			// The transformer output names the first supported protocol, and this swaps in the
			// active one. Example: with HART basic first in the list and wireless active, the
			// entry becomes index 2 with the upper-case wireless GUID.
			fdt2DocumentFrame = CorrectActiveProtocolId(fdt2DocumentFrame, activeProtocolId, SupportedProtocolsIdList[0]);

			return fdt2DocumentFrame;
		}

		private string CorrectActiveProtocolId(string document, Guid activeProtocolId, Guid firstInSupportedProtocols)
		{
			// Matches a Variable element that ends in an enumerator entry with a single-digit
			// index and the first supported protocol's GUID as its name; IgnoreCase lets the GUID
			// match in either letter case.
			var regex = new Regex(string.Format("<fdt:Variable>[^</fdt:Variable>]*<fdt:EnumeratorEntry index=\"\\d\" name=\"{0}\" />", firstInSupportedProtocols), RegexOptions.Singleline | RegexOptions.IgnoreCase);

			// ToIndex throws ArgumentOutOfRangeException for any protocol other than HART basic,
			// FSK or wireless, so an unsupported active protocol fails here.
			var activeProtocolIndex = activeProtocolId.ToIndex();
			
			// Every match is replaced, using the index from ToIndex and the active GUID in upper
			// case.
			return regex.Replace(document, string.Format("<fdt:Variable> <fdt:EnumeratorEntry index=\"{0}\" name=\"{1}\" />", activeProtocolIndex, activeProtocolId.ToString().ToUpperInvariant()));

		}

		/// <summary>
		/// Returns one AddressInfo per supported protocol, keyed by its id. It returns an empty
		/// dictionary when the slave address cannot be read and null when extension errors are
		/// fatal. activeProtocolId falls back to DefaultProtocolId, and networkData is always null.
		/// </summary>
		public Dictionary<Guid, AddressInfo> ParseParameterXml(XmlDocument xmlDocument, XmlNamespaceManager namespeceManager, out Guid activeProtocolId, out NetworkData networkData, out string parsingErrors)
		{
			networkData = null;
			var result = new Dictionary<Guid, AddressInfo>();

			// The slave address is required, because every address built below takes it as its
			// short address.
			byte hartAddress = FindSlaveAddress(xmlDocument, out parsingErrors);

			var supportedProtocolIds = SupportedProtocolsIdList;
			activeProtocolId = DefaultProtocolId;

			// Without a slave address nothing is built: the caller gets an empty dictionary, the
			// default active protocol and the slave address error.
			if(parsingErrors != null)
			{
				return result;
			}

			// try to read the extension data first
			// if the DTM doesn't have network handling specificities
			// the extension data is not defined

			// if we read it successfully
			// we should be able to create all AddressInfo types
			// that this DTM supports
			// we can ignore all wrong protocol ids

			// if reading the extension data failed
			// we read the data from the slave address
			// in the schema
			// we have only one address for one protocol id
			// to make sure that at least one data can be created
			// we should have exactly one supported protocol

			// currently no larger data is defined for the other protocols
			// and therefore can't be parsed


			// get extended HART data
			FdtHartExtensionInfo extInfo = GetFdtHartExtension(xmlDocument, namespeceManager, out parsingErrors);

			// Example: a supported list of only {HART basic} tolerates a broken extension, while
			// {HART basic, FSK} or {wireless} logs the error and returns null.
			if (supportedProtocolIds.Count != 1 || supportedProtocolIds[0] != HartBasicInfo.ProtocolId)
			{
				// unless HART basic is the only supported protocol
				// parsing errors of the extension data are fatal
				if (parsingErrors != null)
				{
					Logger.LogError(GetType(), parsingErrors);
					return null;
				}
			}

			// Null here only when the extension read stopped with an error before it set an
			// address; the default address then receives the slave address below.
			if (extInfo.HartDeviceAddress == null)
			{
				extInfo.HartDeviceAddress = DtmNetworkDataHart.GetDefaultHartDeviceAddress();
			}

			// If the extension was missing or failed, ActiveProtocolId is still Guid.Empty here
			// and the default set above is kept.
			if (extInfo.ActiveProtocolId != Guid.Empty)
			{
				activeProtocolId = extInfo.ActiveProtocolId;
			}


			// Basic and FSK entries share one address object, so each of them writes the slave
			// address into the same instance. After the wireless case replaces
			// extInfo.HartDeviceAddress, later entries in the list use the wireless address.
			foreach (Guid supportedProtocolId in supportedProtocolIds)
			{
				FdiDtm.ProtocolHart.HartProtocol hartProtocol = supportedProtocolId.ToHartProtocol();
				switch (hartProtocol)
				{
					case FdiDtm.ProtocolHart.HartProtocol.Basic:
					case FdiDtm.ProtocolHart.HartProtocol.FSK:
						// The slave address from BusInformation becomes the short address.
						extInfo.HartDeviceAddress.ShortAddress = hartAddress;
						break;

					case FdiDtm.ProtocolHart.HartProtocol.Wireless:
						// Copies the tags, addressing mode and long address into a wireless
						// address, uses the slave address as its short address, and adds the
						// network id from the extension, which is null when it was absent.
						extInfo.HartDeviceAddress = new HartDeviceWirelessAddress(
							extInfo.HartDeviceAddress.ShortTag,
							extInfo.HartDeviceAddress.LongTag,
							hartAddress,
							extInfo.HartDeviceAddress.AddressingMode,
							extInfo.HartDeviceAddress.LongAddress)
						{
							NetworkID = extInfo.NetworkId
						};
						break;

					default:
						// Protocols that map to no known HART variant are logged and get no entry
						// in the result.
						Logger.LogWarning(GetType(), string.Format("Error parsing parametersXml: Protocol {0} not supported", hartProtocol));
						continue;
				}

				DeviceAddress<HartDeviceAddress> ddr = new DeviceAddress<HartDeviceAddress>((int)hartProtocol, extInfo.HartDeviceAddress);

				// The AddressInfo protocol id is derived back from the HART enum, while the
				// dictionary key stays the original supported id.
				AddressInfo ai = new AddressInfo
				{
					ProtocolId = hartProtocol.ToHartProtocolId(),
					DeviceAddresses = new FdtList<Fdt.Dtm.Network.DeviceAddress>(ddr),
				};

				// Dictionary.Add throws ArgumentException if the supported list holds the same id
				// twice.
				result.Add(supportedProtocolId, ai);
			}

			return result;
		}

		/// <summary>
		/// Reads the slaveAddress attribute of the BusInformation/SlaveAddress element as a byte;
		/// on any failure it returns 0 and sets parsingErrors, which otherwise stays null.
		/// </summary>
		private byte FindSlaveAddress(XmlDocument xmlDocument, out string parsingErrors)
		{
			byte slaveAddress = 0;
			parsingErrors = null;
			var nameSpaceMamager = new XmlNamespaceManager(xmlDocument.NameTable);
			nameSpaceMamager.AddNamespace("fdt", "x-schema:FDTDataTypesSchema.xml");
			// The path has no prefix, so under XPath 1.0 it only matches elements in no namespace;
			// the fdt prefix registered above is not used by it.
			const string path = "/FDT/DtmDevice/BusInformation/SlaveAddress";
			var node = xmlDocument.SelectSingleNode(path, nameSpaceMamager);
			if (node == null)
			{
				parsingErrors = "node '"+ path + "' not found";
			}
			else
			{
				XmlElement element = node as XmlElement;
				if (element == null || !element.HasAttributes)
				{
					parsingErrors = "node '" + path + "' does not have attributes";
				}
				else
				{
					const string slaveAddressLabel = "slaveAddress";
					string slaveAddressVal = element.GetAttribute(slaveAddressLabel);
					// byte.TryParse rejects non-numbers and values outside 0..255, such as '256'
					// or '-1', and leaves slaveAddress at 0.
					if (!byte.TryParse(slaveAddressVal, out slaveAddress))
					{
						parsingErrors = "Expected '" + slaveAddressLabel + "'  range [0, 255], was " + slaveAddressVal;
					}
				}
			}

			return slaveAddress;
		}

		/// <summary>
		/// Fills an FdtHartExtensionInfo from the nested DtmVariables block. A missing block yields
		/// defaults with no error, while missing required variables or bad values end in
		/// parsingErrors, and whatever was read so far is returned.
		/// </summary>
		private FdtHartExtensionInfo GetFdtHartExtension(XmlDocument xmlDocument, XmlNamespaceManager namespaceManager, out string parsingErrors)
		{
			FdtHartExtensionInfo extInfo = new FdtHartExtensionInfo();
			parsingErrors = null;

			try
			{
				// SelectSingleNode returns the first DtmVariables element nested anywhere below
				// the exported DtmVariables block, in document order; the fdt prefix must be
				// defined in the caller's namespace manager.
				XmlNode hartExtensionNode = xmlDocument.SelectSingleNode (
							"/FDT/DtmDevice/ExportedVariables/fdt:DtmVariables" +
							"//fdt:DtmVariables", namespaceManager);
				
				// if the node doesn't exist use the default values
				if (hartExtensionNode == null)
				{
					extInfo.HartDeviceAddress = DtmNetworkDataHart.GetDefaultHartDeviceAddress();
					return extInfo;
				}

				// read the variables from the document
				extInfo.ActiveProtocolId = GetActiveProtocolId(hartExtensionNode);

				XmlNode hartDeviceAddressNode = GetNodeByName(hartExtensionNode, DtmVariablesNodeName, "HartDeviceAddress");
				if (hartDeviceAddressNode == null)
				{
					throw new InvalidParametersXmlDocumentException(hartExtensionNode, "node 'HartDeviceAddress' not found");
				}
				extInfo.HartDeviceAddress = GetHartDeviceAddress(hartDeviceAddressNode);
				extInfo.NetworkId = GetNetworkId(hartDeviceAddressNode);

				// HartNetworkData
				XmlNode hartNetworkDataNode = GetNodeByName(hartExtensionNode, DtmVariablesNodeName, "HartNetworkData");
				if (hartNetworkDataNode == null)
				{
					throw new InvalidParametersXmlDocumentException(hartExtensionNode, "node 'HartNetworkData' not found");
				}

				// A bad hartVersion returns early, so the polling address range is left unset.
				extInfo.HartVersion = GetHartVersion(hartNetworkDataNode, out parsingErrors);
				if (parsingErrors != null)
				{
					// parsing error found
					return extInfo;
				}
				extInfo.PollingAddressRangeSelection = GetPollingAddressRange(hartNetworkDataNode);
			}
			catch (InvalidParametersXmlDocumentException exceptonDetails)
			{
				// Builds the error text from the offending node's name and outer XML, plus the
				// inner exception's message when a parse error was wrapped.
				parsingErrors = exceptonDetails.Message + ", node '" + exceptonDetails.XmlNode.LocalName + "', outher XML : '" + exceptonDetails.XmlNode.OuterXml + "' ";
				if (exceptonDetails.InnerException != null)
				{
					parsingErrors += "Details: " + exceptonDetails.InnerException.Message;
				}
			}
			catch (Exception exception)
			{
				// Any other exception, such as a malformed GUID or networkID, is turned into full
				// text and logged rather than rethrown, so the caller decides from parsingErrors.
				parsingErrors = exception.ToString();
				this.Logger.LogError(GetType(), exception, parsingErrors);
			}

			return extInfo;
		}

		/// <summary>
		/// Starts from the default HART address and overlays the values found; addressingMode and
		/// the five long address bytes are required, and the tags are optional.
		/// </summary>
		private HartDeviceAddress GetHartDeviceAddress(XmlNode hartDeviceAddressNode)
		{
			HartDeviceAddress address = DtmNetworkDataHart.GetDefaultHartDeviceAddress();

			// get addressingMode
			XmlNode node = GetNodeByName(hartDeviceAddressNode, DtmVariableNodeName, "addressingMode");
			if (node == null)
			{
				throw new InvalidParametersXmlDocumentException(hartDeviceAddressNode, "'addressingMode' not found");
			}
			string exportedValue = GetExportedVariableValue(node);
			switch (exportedValue)
			{
				case "shortAddress":
					address.AddressingMode = HartDeviceAddress.AddressingModeSelection.HartShortAddress;
					break;
				case "shortTag":
					address.AddressingMode = HartDeviceAddress.AddressingModeSelection.HartShortTag;
					break;
				case "longTag":
					address.AddressingMode = HartDeviceAddress.AddressingModeSelection.HartLongTag;
					break;
				case "longAddress":
					address.AddressingMode = HartDeviceAddress.AddressingModeSelection.HartLongAddress;
					break;
				default:
					// An unknown mode is only logged: the address keeps its default mode and
					// parsing continues.
					Logger.LogError(GetType(), "Unknown enumeration value '" + exportedValue + "'");
					break;
			}

			// get shortTag
			XmlNode shortTagNode = GetNodeByName(hartDeviceAddressNode, DtmVariableNodeName, "shortTag");
			if (shortTagNode != null)
			{
				address.ShortTag = GetExportedVariableValue(shortTagNode);
			}

			// get longTag
			XmlNode longTagNode = GetNodeByName(hartDeviceAddressNode, DtmVariableNodeName, "longTag");
			if (longTagNode != null)
			{
				address.LongTag = GetExportedVariableValue(longTagNode);
			}

			// get longAddress
			byte[] longAdr = GetLongAddress(hartDeviceAddressNode);
			// Byte order follows the node names, so longAddressByte1 is passed first.
			address.LongAddress = new HartLongAddress(longAdr[0], longAdr[1], longAdr[2], longAdr[3], longAdr[4]);

			return address;
		}

		/// <summary>
		/// The exported value must be a GUID string; otherwise the Guid constructor throws, and
		/// that reaches the generic catch in GetFdtHartExtension.
		/// </summary>
		private Guid GetActiveProtocolId(XmlNode fdtHartExtensionNode)
		{
			XmlNode activeProtocolIdNode = GetNodeByName(fdtHartExtensionNode, DtmVariableNodeName, "activeProtocolId");
			if (activeProtocolIdNode == null)
			{
				throw new InvalidParametersXmlDocumentException(fdtHartExtensionNode, "'activeProtocolId' not found");
			}
			string activeProtocolId = GetExportedVariableValue(activeProtocolIdNode);
			return new Guid(activeProtocolId);
		}

		/// <summary>
		/// Optional: null when networkID is absent or has no value; a value outside 0..65535, for
		/// example '70000', makes ushort.Parse throw OverflowException.
		/// </summary>
		private ushort? GetNetworkId(XmlNode hartDeviceAddressNode)
		{
			ushort? networkId = null;

			XmlNode networkIdNode = GetNodeByName(hartDeviceAddressNode, DtmVariableNodeName, "networkID");
			if (networkIdNode != null)
			{
				string exportedVariableValue = GetExportedVariableValue(networkIdNode);
				if (exportedVariableValue != null)
				{
					networkId = ushort.Parse(exportedVariableValue);
				}
			}

			return networkId;
		}

		/// <summary>
		/// Returns 0 with no error when hartVersion is absent, and 0 with error text when its value
		/// is not an int.
		/// </summary>
		private int GetHartVersion(XmlNode hartNetworkDataNode, out string parsingErrors)
		{
			parsingErrors = null;
			int hartVersion = 0; // default value

			// HartVersion
			XmlNode hartVersionNode = GetNodeByName(hartNetworkDataNode, DtmVariableNodeName, "hartVersion");
			if (hartVersionNode != null)
			{
				bool parsed = int.TryParse(GetExportedVariableValue(hartVersionNode), out hartVersion);
				if ( !parsed )
				{
					// hax version parsing error

					// currently the rule is to have a default value on failures
					// since the Hart Version is value is not used at the moment
					// and may never be used

					parsingErrors = "Error parsing hartVersion {value}";
					return 0;
				}
			}

			return hartVersion;
		}

		/// <summary>
		/// Reads longAddressByte1 to longAddressByte5 into indexes 0 to 4, so longAddressByte3 =
		/// '17' sets longAddress[2] to 17; a missing byte node is an error.
		/// </summary>
		private byte[] GetLongAddress(XmlNode hartDeviceAddressNode)
		{
			byte[] longAddress = new byte[5];

			// longAddressByte 1 ... 5
			for (int byteNumber = 0; byteNumber < 5; ++byteNumber) // the hart long address has [0...5)
			{
				XmlNode longAddressByteNode = null;
				string nodeName = "longAddressByte" + (byteNumber + 1).ToString();
				try
				{
					longAddressByteNode = GetNodeByName(hartDeviceAddressNode, DtmVariableNodeName, nodeName);
					if (longAddressByteNode == null)
					{
						throw new InvalidParametersXmlDocumentException(hartDeviceAddressNode, nodeName + " not found");
					}

					string exportedValue = GetExportedVariableValue(longAddressByteNode);
					// byte.Parse throws FormatException for text and OverflowException for values
					// such as '256'; both are rethrown below with the failing node attached.
					longAddress[byteNumber] = byte.Parse(exportedValue);
				}
				catch (FormatException formatException)
				{
					throw new InvalidParametersXmlDocumentException(longAddressByteNode, "Error parsing '" + nodeName + "'", formatException);
				}
				catch (OverflowException overflowException)
				{
					throw new InvalidParametersXmlDocumentException(longAddressByteNode, "Error parsing '" + nodeName + "'", overflowException);
				}
			}


			return longAddress;
		}

		/// <summary>
		/// An absent range node keeps Range15; any text other than the two exact strings is an
		/// error.
		/// </summary>
		private HartNetworkData.PollingAddressRangeSelection GetPollingAddressRange(XmlNode hartNetworkDataNode)
		{
			HartNetworkData.PollingAddressRangeSelection pollingAddressRange = HartNetworkData.PollingAddressRangeSelection.Range15;

			// PollingAddressRange
			XmlNode pollingAddressRangeNode = GetNodeByName(hartNetworkDataNode, DtmVariableNodeName, "pollingAddressRange");
			if (pollingAddressRangeNode != null)
			{
				string pollingAddressRangeValue = GetExportedVariableValue(pollingAddressRangeNode);

				switch (pollingAddressRangeValue)
				{
					case "0 to 15":
						pollingAddressRange = HartNetworkData.PollingAddressRangeSelection.Range15;
						break;

					case "0 to 63":
						pollingAddressRange = HartNetworkData.PollingAddressRangeSelection.Range63;
						break;

					default:
						throw new InvalidParametersXmlDocumentException(pollingAddressRangeNode, "Unknown PollingAddressRangeSelection " + pollingAddressRangeValue);
				}
			}

			return pollingAddressRange;
		}

		/// <summary>
		/// Searches only direct children and returns the first element whose local name and name
		/// attribute both match exactly (case-sensitive), or null when none does.
		/// </summary>
		private XmlNode GetNodeByName(XmlNode xmlNode, string localName, string name)
		{
			XmlNode coorectNode = null;
			foreach (XmlNode node in xmlNode.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null || element.LocalName != localName || !element.HasAttributes || element.GetAttribute("name") != name)
				{
					continue;
				}

				coorectNode = node;
				break;
			}
			return coorectNode;
		}

		/// <summary>
		/// Looks through the Value children for the first Variant element that has attributes and
		/// returns its value as text according to dataType. It returns null when no such Variant
		/// exists and throws for an unknown dataType.
		/// </summary>
		private string GetExportedVariableValue(XmlNode xmlNode)
		{

			foreach (XmlNode child in xmlNode.ChildNodes)
			{
				if (child.LocalName != "Value")
				{
					continue;
				}

				foreach (XmlNode variant in child.ChildNodes)
				{
					if (variant is XmlElement element && element.LocalName == "Variant" && element.HasAttributes)
					{
						string dataType = element.GetAttribute("dataType");
						switch (dataType)
						{
							case "ascii":
							case "packedAscii":
								string stringValue = GetValue(variant, "StringData", "string");
								return stringValue;

							case "signed":
							case "unsigned":
							case "int":
							case "byte":
								string numberValue = GetValue(variant, "NumberData", "number");
								return numberValue;

							case "enumerator":
								string enumValue = GetEnumerationValue(variant);
								return enumValue;

							default:
								throw new InvalidParametersXmlDocumentException(element, "Unknown datatype '" + dataType + "'");
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the attribute of the last matching child, since the loop does not stop at the
		/// first match; returns an empty string when nothing matches.
		/// </summary>
		private string GetValue(XmlNode node, string localName, string attributeName)
		{
			string value = string.Empty;
			foreach (object child in node.ChildNodes)
			{
				XmlElement element = child as XmlElement;
				if (element != null && element.LocalName == localName)
				{
					value = element.GetAttribute(attributeName);
				}
			}
			return value;
		}

		/// <summary>
		/// Follows EnumeratorVariable, then Variable, then EnumeratorEntry, and returns the name of
		/// the first entry found; returns an empty string if that chain is incomplete.
		/// </summary>
		private string GetEnumerationValue(XmlNode node)
		{
			string value = string.Empty;

			foreach (object child in node.ChildNodes)
			{
				XmlElement element = child as XmlElement;
				if (element != null && element.LocalName == "EnumeratorVariable")
				{
					foreach (object variableChild in element.ChildNodes)
					{
						element = variableChild as XmlElement;
						if (element != null && element.LocalName == "Variable")
						{
							foreach (object entryChild in element.ChildNodes)
							{
								element = entryChild as XmlElement;
								if (element != null && element.LocalName == "EnumeratorEntry")
								{
									value = element.GetAttribute("name");
									return value;
								}
							}
						}
					}
				}
			}
			return value;
		}

		/// <summary>
		/// Carries the results of GetFdtHartExtension to ParseParameterXml; ActiveProtocolId stays
		/// Guid.Empty and NetworkId stays null when they were not read.
		/// </summary>
		class FdtHartExtensionInfo
		{
			public HartDeviceAddress HartDeviceAddress { get; set; }
			public Guid ActiveProtocolId { get; set; }
			public int HartVersion { get; set; }
			public ushort? NetworkId { get; set; }
			public Fdt.Dtm.Network.Hart.HartNetworkData.PollingAddressRangeSelection PollingAddressRangeSelection { get; set; }
		}

		/// <summary>
		/// Keeps the node that failed, so the message built in GetFdtHartExtension can include its
		/// name and outer XML.
		/// </summary>
		internal class InvalidParametersXmlDocumentException : Exception
		{
			public readonly XmlNode XmlNode;

			public InvalidParametersXmlDocumentException(XmlNode node, string message, Exception innException = null) : base(message, innException)
			{
				XmlNode = node;
			}
		}



		public string GetChannelParameters(string channelId, string protocolId, Fdt.Dtm.CommonComponent.Contract.Configuration.IdentityInfo versionInfo, Fdt.Dtm.IO.ProcessDataInfo processDataInfo)
		{
			throw new NotSupportedException();
		}

		public bool SetChannelParameters(string channelId, Guid protocolId, string parameters, Fdt.Dtm.IO.IProcessData processData, string systemTag)
		{
			throw new NotSupportedException();
		}


		/// <summary>
		/// Explicit interface member that returns the base class result unchanged.
		/// </summary>
		string IDtmAdapterCommunicationProtocolProvider.BuildFdt1DeviceIdentificiationInformation(DeviceIdentInfo deviceIdentInfo)
		{
			return base.BuildFdt1DeviceIdentificiationInformation(deviceIdentInfo);
		}
	}

}
