using System;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.FdiDtm.Core.FdiLayer.Extensions
{
    /// <summary>Reads the communication profile names that the catalog stores (the FDI package's names, e.g. "hart_fsk").</summary>
    public static class CommunicationProfileExtensions
    {
        /// <summary>The profile of <paramref name="communicationProfileName"/>; a name that is no profile gives Unknown.</summary>
        public static CommunicationProfile ToCommunicationProfile(this string communicationProfileName)
        {
            return Enum.TryParse(communicationProfileName, out CommunicationProfile profile) ? profile : CommunicationProfile.Unknown;
        }
    }
}
