using System;
using System.Linq;
using Fdt;
using Fdt.Dtm;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    internal static class DtmRequestMessageListExtensions
    {
        /// <summary>True when one of the requests is of one of the message types.</summary>
        public static bool Contains(this FdtList<DtmRequestMessage> requests, params Type[] messageTypes)
        {
            return requests.Any(request => messageTypes.Any(messageType => messageType.IsInstanceOfType(request)));
        }
    }
}
