#pragma warning disable 1591

using System.Collections.Generic;
using Fdt;

namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using ZenbeFen.FdiDtm.Common;

    /// <summary>
    /// A list of bus categories tagged with one communication protocol.
    /// </summary>
    public class BusCategoryList : List<BusCategory>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BusCategoryList"/> class.
        /// </summary>
        public BusCategoryList()
        {
            // Protocol starts at the type default until a caller sets it.
            Protocol = default(CommunicationProtocol);
        }

        public CommunicationProtocol Protocol { get; set; }
    }
}
