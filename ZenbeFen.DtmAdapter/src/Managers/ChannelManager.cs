/*
 * Exposes the device's process data as DTM channels and forwards reading and writing of channel
 * parameters to the active protocol provider. Each method treats the first entry of the active
 * protocols as the device's protocol. Each one fetches process data through a Begin/End pair
 * called back to back, which blocks until the data is ready.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using ZenbeFen.DtmAdapter.ProtocolSupport;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.IO;
using System.Linq;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmAdapter.Managers
{
  class ChannelManager : DtmAdapterServiceComponent
  {
    public ChannelManager([Inject] IDtmAdapterEnvironment env,
      [Inject] Lazy<IDtmAdapterCommunicationProtocolProviderFactory> protocolProviderFactory,
      [Inject] Lazy<LifetimeManager> lifetimeManager)
      : base(env)
    { }

    /// <summary>
    /// Returns null when ProcessData is absent or anything fails; an empty collection only means
    /// the device reported no process data items.
    /// </summary>
    public DtmChannelCollection GetChannels()
    {
      var channels = new DtmChannelCollection();
      try
      {
        var processData = DtmMain.ProcessData;
        if (processData == null)
        {
          this.Logger.LogInfo(this, $"GetChannels return null since ProcessData is not implemented for {Env.ActiveDeviceType.Protocol} protocol");
          return null;
        }

        var hostDtmReference = new HostDtmReference(((IDtmAdapterServiceEnvironment)this.Env).DtmAdapterSystemTag.ToString());

        // Currently we only support one communication protocol per device at design time
        var protocolId = DtmMain.NetworkData.ActiveProtocols[0].ProtocolId;
        // The protocol Guid is viewed as an EddGuid only to get its protocol name, which is stored
        // on every channel.
        var protocolName = (EddGuid)protocolId;
        var protocolNameStr = protocolName.Protocol.ToString();
        var processDataInfoAsynResult = processData.BeginGetProcessData(protocolId, null, null);
        var processDataInfo = processData.EndGetProcessData(processDataInfoAsynResult);

        // Each item becomes a process channel keyed by item.Id, with a path made of the adapter
        // system tag, a slash and the id; for example, tag Dev1 and item AI1 give Dev1/AI1.
        processDataInfo.ProcessDataItems.Select(item => new DtmChannel(item.Id, hostDtmReference, DtmChannelType.Process, protocolNameStr, ((IDtmAdapterServiceEnvironment)this.Env).DtmAdapterSystemTag.ToString() + "/" + item.Id, new[] { protocolId })).ToList().ForEach(item =>
        {
          channels.Add(item.Identifier, item);
        });
      }
      catch (Exception ex)
      {
        this.Logger.LogError(this, ex, "Error by calling GetChannels()");
        channels = null;
      }

      return channels;
    }

    /// <summary>
    /// This method has no try/catch, so a missing ProcessData or an empty protocol list reaches the
    /// caller as an exception; the protocolId argument goes to the provider, while process data is
    /// read for the first active protocol.
    /// </summary>
    public string GetChannelParameters(DtmChannel channel, string parameterPath, string protocolId)
    {
      var processData = DtmMain.ProcessData;
      var processDataInfoAsynResult = processData.BeginGetProcessData(DtmMain.NetworkData.ActiveProtocols[0].ProtocolId, null, null);
      var processDataInfo = processData.EndGetProcessData(processDataInfoAsynResult);

      IdentityInfo identityInfo = ((TypeConfiguration)this.Env.ActiveDeviceTypeConfiguration).Identity;
      return this.Env.ActiveProtocolProvider.GetChannelParameters(channel.Identifier, protocolId, identityInfo, processDataInfo);
    }

    public bool SetChannelParameters(DtmChannel channel, string parameterPath, string protocolId, string parameters)
    {
      bool result = false;
      try
      {
        // The protocolId argument is not used; the first active protocol id is passed instead, and
        // any exception turns into a false result.
        result = this.Env.ActiveProtocolProvider.SetChannelParameters(channel.Identifier, DtmMain.NetworkData.ActiveProtocols[0].ProtocolId, parameters, DtmMain.ProcessData, DtmMain.DtmSystemTag.ToString());
      }
      catch (Exception e)
      {
        this.Logger.LogError(this, e, "Error by calling SetChannelParameters");
      }

      return result;
    }
  }
}
