// Stands in for: FDT 2 .NET standard, Fdt.Transformers.DtmParameterSchemaTransformer: writes the FDT 1.2.1 DTM
// parameter document (DTMParameterSchema) of a DTM from its FDT 2 network, address and process data, as the DTM adapter
// answers IDtmParameter.GetParameters with it (001 via the protocol providers 022, 031, 032). The bus information
// (BusInformation) and the exported variables are protocol-specific (subclasses).
namespace Fdt.Transformers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Fdt.Dtm;
    using Fdt.Dtm.Channels;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.Network;

    public abstract class DtmParameterSchemaTransformer
    {
        protected static readonly XNamespace Ns = Fdt121Schema.NsDtmParameter;
        protected static readonly XNamespace NsFdt = Fdt121Schema.NsFdt;

        /// <summary>Also accept the unqualified attributes FDT 1.2.0 frames write.</summary>
        public bool Fdt120Compatibility { get; set; }

        /// <summary>
        /// The parameter document: the root's storage and data set states, a device type element (the adapter puts its
        /// own in its place), and the DtmDevice with the device's tag, its modification states, the bus information of the active
        /// address and the exported variables.
        /// </summary>
        public string CreateParameterXml(DeviceTypeInfo deviceTypeInfo, ModificationInDtm modifiedInDtm, ModificationInDevice modifiedInDevice,
            ProcessDataInfo processDataInfo, CommunicationChannelInfo channelInfo, NetworkDataInfo networkDataInfo, AddressInfo addressInfo,
            string systemGuiLabel, List<Guid> supportedProtocolsIdList)
        {
            var device = new XElement(Ns + "DtmDevice",
                new XAttribute(NsFdt + "tag", systemGuiLabel ?? string.Empty),
                new XAttribute(NsFdt + "modifiedInDtm", modifiedInDtm.ToString()),
                new XAttribute(NsFdt + "modifiedInDevice", modifiedInDevice.ToString()));

            var busInformation = new XElement(Ns + "BusInformation");
            AddBusInformation(busInformation, FirstAddress(addressInfo), networkDataInfo);
            device.Add(busInformation);

            var exported = new XElement(NsFdt + "DtmVariables", new XAttribute("name", "ExportedVariables"));
            AddExportedVariables(exported, addressInfo, networkDataInfo, supportedProtocolsIdList ?? new List<Guid>());
            if (exported.HasElements)
            {
                device.Add(new XElement(Ns + "ExportedVariables", exported));
            }

            var root = new XElement(Ns + "FDT",
                new XAttribute(XNamespace.Xmlns + "fdt", NsFdt.NamespaceName),
                new XAttribute(NsFdt + "storageState", "persistent"),
                new XAttribute(NsFdt + "dataSetState", DataSetState(modifiedInDtm)),
                new XElement(NsFdt + "DtmDeviceType"),
                device);
            AddNamespaces(root);
            return Fdt121Xml.ToXml(root);
        }

        /// <summary>The protocol's bus information (address of the device on its bus).</summary>
        protected abstract void AddBusInformation(XElement busInformation, object protocolSpecificAddress, NetworkDataInfo networkDataInfo);

        protected virtual void AddExportedVariables(XElement exported, AddressInfo addressInfo, NetworkDataInfo networkDataInfo, List<Guid> supportedProtocolsIdList)
        {
        }

        protected virtual void AddNamespaces(XElement root)
        {
        }

        /// <summary>The protocol-specific network data of the given type in the network data items, or null.</summary>
        protected static T FindNetworkData<T>(NetworkDataInfo networkDataInfo)
            where T : class
        {
            return networkDataInfo?.NetworkDataItems?.OfType<NetworkData<T>>().Select(item => item.ProtocolSpecificNetworkData).FirstOrDefault(data => data != null);
        }

        // ---- FDT data type variables (DtmVariable with a Value/Variant) ----

        protected static XElement Variables(string name, params object[] content) =>
            new XElement(NsFdt + "DtmVariables", new XAttribute("name", name), content);

        protected static XElement StringVariable(string name, string value) =>
            Variable(name, "ascii", new XElement(NsFdt + "StringData", new XAttribute("string", value ?? string.Empty)));

        protected static XElement NumberVariable(string name, string dataType, long value) =>
            Variable(name, dataType, new XElement(NsFdt + "NumberData", new XAttribute("number", value.ToString(CultureInfo.InvariantCulture))));

        protected static XElement EnumeratorVariable(string name, int index, string entry) =>
            Variable(name, "enumerator", new XElement(NsFdt + "EnumeratorVariable",
                new XElement(NsFdt + "Variable",
                    new XElement(NsFdt + "EnumeratorEntry", new XAttribute("index", index.ToString(CultureInfo.InvariantCulture)), new XAttribute("name", entry)))));

        private static XElement Variable(string name, string dataType, XElement data) =>
            new XElement(NsFdt + "DtmVariable", new XAttribute("name", name),
                new XElement(NsFdt + "Value", new XElement(NsFdt + "Variant", new XAttribute("dataType", dataType), data)));

        private static object FirstAddress(AddressInfo addressInfo)
        {
            var address = addressInfo?.DeviceAddresses?.FirstOrDefault();
            var property = address?.GetType().GetProperty("ProtocolSpecificDeviceAddress");
            return property == null ? null : property.GetValue(address);
        }

        /// <summary>The FDT 1.2 state of the DTM's data set for the FDT 2 modification state.</summary>
        private static string DataSetState(ModificationInDtm modifiedInDtm)
        {
            switch (modifiedInDtm)
            {
                case ModificationInDtm.NoModificationInDtm:
                case ModificationInDtm.AllDataLoaded:
                    return "allDataLoaded";
                case ModificationInDtm.DataModifiedInDtm:
                    return "modified";
                case ModificationInDtm.ValidModified:
                    return "validModified";
                default:
                    return "default";
            }
        }
    }

    /// <summary>
    /// Stands in for: Fdt.Transformers.BasicDtmProtocolsSchemaTransformer: reads the protocols a frame's communication
    /// channel supports (an FDT 1.2.1 protocols document, BusCategory elements with their protocol id and name).
    /// </summary>
    public class BasicDtmProtocolsSchemaTransformer
    {
        public FdtList<BusCategory> CreateBusCategoriesFromXml(string xml)
        {
            var document = Fdt121Xml.Parse(xml);
            var categories = new FdtList<BusCategory>();
            foreach (var element in document.Descendants().Where(e => e.Name.LocalName == "BusCategory"))
            {
                var id = Fdt121Xml.FdtAttribute(element, "busCategory", true);
                var name = Fdt121Xml.FdtAttribute(element, "busCategoryName", true) ?? Fdt121Xml.FdtAttribute(element, "name", true) ?? string.Empty;
                categories.Add(new BusCategory(Fdt121Xml.ReadGuid(id, "busCategory"), name));
            }

            return categories;
        }
    }
}

namespace Fdt.Dtm.Channels
{
    using System.Runtime.Serialization;

    /// <summary>Stands in for: FDT 2 .NET standard, Fdt.Dtm.Channels.CommunicationChannelInfo (a DTM's communication channel).</summary>
    [DataContract]
    public class CommunicationChannelInfo : FdtDatatype<CommunicationChannelInfo>
    {
    }
}
