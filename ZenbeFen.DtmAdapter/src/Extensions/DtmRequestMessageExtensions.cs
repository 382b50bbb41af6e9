namespace ZenbeFen.DtmAdapter.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fdt.Dtm;

    internal static class DtmRequestMessageExtensions
    {
        /// <summary>True when one of the request messages is of one of the given types.</summary>
        public static bool Contains(this IEnumerable<DtmRequestMessage> requests, params Type[] messageTypes)
        {
            return requests.Any(request => request != null && Enumerable.Contains(messageTypes, request.GetType()));
        }
    }
}
