/*
 * Answers DTM catalog queries from the device type configuration. It serializes the configured
 * device types into one information XML, and for a single device type plus protocol id it builds
 * identification information through the matching communication protocol provider. The
 * configuration and the resource converter are injected lazily and resolved only on first use.
 * Each interface method logs exceptions and returns null instead of throwing, so callers must
 * treat null as failure.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Dtm.Fdt100;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Jigfdt.Fdt100;
using System;
using System.Linq;
using DtmDeviceTypeElement = ZenbeFen.DtmAdapter.Managers.CatalogManagement.DtmDeviceTypeElement;
using DtmInformationDocument = ZenbeFen.DtmAdapter.Managers.CatalogManagement.DtmInformationDocument;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.DtmAdapter.ProtocolSupport;

namespace ZenbeFen.DtmAdapter.Managers
{
  sealed class CatalogManager :
    DtmAdapterServiceComponent,
    IDtmInformation,
    IDtmInformation2
  {
    /// <summary>
    /// Lazy so the configuration is not resolved at construction time; the DtmConfiguration
    /// property forces it on first access.
    /// </summary>
    private readonly Lazy<IDtmConfiguration> _DtmConfiguration;
    private readonly Lazy<DtmResourceConverter> _DtmResourceConverter;

    public CatalogManager([Inject] IDtmAdapterEnvironment env,
      [Inject] Lazy<IDtmConfiguration> dtmConfiguration,
      [Inject] Lazy<DtmResourceConverter> dtmResourceConverter)
      : base(env)
    {
      this._DtmConfiguration = dtmConfiguration;
      this._DtmResourceConverter = dtmResourceConverter;
    }

    public IDtmConfiguration DtmConfiguration => this._DtmConfiguration.Value;

    string IDtmInformation.GetInformation()
    {
      string xml = null;
      try
      {
        // OfType keeps only DeviceTypeConfiguration instances, so any other kind of entry returned
        // here is left out of the XML without notice.
        var deviceTypeConfigs = this.DtmConfiguration.GetDeviceTypes(null).OfType<DeviceTypeConfiguration>();

        xml = DtmInformationDocument.ToXml(Env, this._DtmResourceConverter.Value, deviceTypeConfigs);
      }
      catch (Exception x)
      {
        // Any failure in reading the configuration or building the XML ends here, and the method
        // returns null.
        Logger.LogError(this, x, "Error calling GetInformation.");
      }

      return xml;
    }

    string IDtmInformation2.GetDeviceIdentificationInformation(string deviceType, string protocolId)
    {
      string deviceIdentificationInformation = null;
      try
      {
        // An empty EddGuid signals a parse failure; errorMessage then holds the reason, which the
        // final else branch logs.
        var eddGuid = DtmDeviceTypeElement.Parse(deviceType, out string errorMessage);
        if (eddGuid != EddGuid.Empty)
        {
          // A device type that is not a DeviceTypeConfiguration throws InvalidCastException here,
          // which the outer catch handles.
          var deviceTypeConfiguration = (DeviceTypeConfiguration)this.DtmConfiguration.GetDeviceType(eddGuid);
          var protocol = ((EddGuid)deviceTypeConfiguration.Identity.Id).Protocol;
          // The provider is obtained, and initialized if needed, before protocolId is matched, so
          // this happens even when no bus category is found below.
          var protocolProvider = GetCommunicationProtocolProvider(protocol: protocol, busCategories: deviceTypeConfiguration.BusCategories);

          // Currently we only support one communication protocol per device
          var protocolIdGuid = System.Guid.Parse(protocolId);
          // Guid.Parse above throws on a malformed protocolId, which the catch handles; the first
          // bus category with exactly that protocol id is used.
          var endPointInfo = deviceTypeConfiguration.BusCategories.FirstOrDefault(b => b.ProtocolId == protocolIdGuid);
          if (endPointInfo != null)
          {
            // Currently we only support one device identity
            var deviceIdentityInfo = deviceTypeConfiguration.GetDeviceIdentInfos(endPointInfo)?.FirstOrDefault();
            if (deviceIdentityInfo != null)
            {
              deviceIdentificationInformation = protocolProvider.BuildFdt1DeviceIdentificiationInformation(deviceIdentityInfo);
            }
            else
            {
              Logger.LogError(this, "Error by calling GetDeviceIdentificationInformation(). No DeviceIdentInfo was found for protocolId {0}", protocolId);
            }
          }
          else
          {
            Logger.LogError(this, "Error by calling GetDeviceIdentificationInformation(). No BusCategory was found for protocolId {0}", protocolId);
          }
        }
        else
        {
          Logger.LogError(this, "Error by calling GetDeviceIdentificationInformation(). The 'deviceType' XML document parsing failed: {0}", errorMessage);
        }
      }
      catch (Exception x)
      {
        Logger.LogError(this, x, "Error calling GetDeviceIdentificationInformation.");
      }

      return deviceIdentificationInformation;
    }

    /// <summary>
    /// Initializes a provider once per protocol, using the bus categories of whichever device type
    /// asks first; later callers get that provider even if their bus categories differ.
    /// </summary>
    private IDtmAdapterCommunicationProtocolProvider GetCommunicationProtocolProvider(CommunicationProtocol protocol, System.Collections.Generic.IEnumerable<Fdt.BusCategory> busCategories)
    {
      var protocolProviderFactory = Env.IoC.GetInstance<IDtmAdapterCommunicationProtocolProviderFactory>();
      if (!protocolProviderFactory.IsProviderInitialized(protocol))
      {
        protocolProviderFactory.InitializeProvider(protocol, busCategories, Logger);
      }
      return protocolProviderFactory.GetProvider(protocol);
    }

    #region Topology interaction

    public DeviceTypeConfiguration GetDeviceTypeConfiguration(EddGuid deviceTypeIdWithoutEddGuidVersion)
    {
      try
      {
        // Any lookup failure, including a result that is not a DeviceTypeConfiguration, is logged
        // and yields null.
        return (DeviceTypeConfiguration)this.DtmConfiguration.GetDeviceType(deviceTypeIdWithoutEddGuidVersion);
      }
      catch (Exception x)
      {
        this.Logger.LogError(this, x, "Device type not found for id={0}", deviceTypeIdWithoutEddGuidVersion);
      }

      return null;
    }
    #endregion
  }
}
