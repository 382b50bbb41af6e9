/*
 * Reports version and protocol facts: the manager version from this assembly's version, the FDI
 * technology version from FdiTechnology, and protocol names from the CommunicationProfile enum
 * members.
 */
#region Using Directives

using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.FdiDtm.Common;
using System;

#endregion

namespace ZenbeFen.DtmManager.Solutions.Services
{
  internal class SupportedInfoService : ISupportedInfoService
  {
    #region Methods

    public Version GetManagerVersion()
    {
      return typeof(SupportedInfoService).Assembly.GetName().Version;
    }

    public Version GetSupportedFdiTechnologyVersion()
    {
      return FdiTechnology.Version;
    }

    public string[] GetSupportedProtocols()
    {
      return Enum.GetNames(typeof(CommunicationProfile));
    }

    #endregion Methods
  }
}
