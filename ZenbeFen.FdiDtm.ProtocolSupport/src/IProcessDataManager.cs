/*
 * Declares process data access: it exposes the process data info, records IO signal lock state,
 * and updates data from UI parameters.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System;
    using System.Collections.Generic;
    using Fdt.Dtm.IO;

    internal interface IProcessDataManager
    {
        ProcessDataInfo ProcessDataInfo { get; }

        void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked);

        void UpdateProcessData(List<UiParameterData> parameters);
    }
}
