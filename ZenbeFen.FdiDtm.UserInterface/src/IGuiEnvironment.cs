/*
 * Extends the DTM service environment with the shared state that GUI code reads and sets while a
 * function runs. Every member except the UIP window tracker has a setter.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;

namespace ZenbeFen.FdiDtm.UserInterface
{
    [SuppressMessage("ReSharper","InconsistentNaming")]
    internal interface IGuiEnvironment : IDtmServiceEnvironment
    {
        IUserInterfaceFunctionComponent GuiComponent { get; set; }

        /// <summary>
        /// The system-label of this DTM, needed for UI labels.
        /// </summary>
        string DtmSystemLabel { get; set; }

        DtmFunctionInstanceInfo Instance { get; set; }

        DeviceWindowManager DeviceWindowManager { get; set; }

        /// <summary>
        /// Keys and values are both strings. Reading a missing key through the Dictionary indexer
        /// throws, so use TryGetValue for optional entries.
        /// </summary>
        Dictionary<string, string> DtmOptions { get; set; }

        UipWindowTracker UipWindowTracker { get; }
    }
}
