namespace ZenbeFen.DtmAdapter.BrinoLin
{
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals;
    using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.Core.Extensions;

    /// <summary>
    /// What the host answers to a call when the call produces no result of its own (the engine was stopped, the call
    /// failed or timed out, the frame did not answer): an empty document of the call's schema, an empty collection,
    /// or "not done".
    /// </summary>
    internal static class DefaultReturnValues
    {
        internal static class IDtm
        {
            /// <summary>A DTM function document without functions.</summary>
            public const string GetFunctions =
                "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:DTMFunctionsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" " +
                "xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\"><Functions label=\"Standard Functions\" fdt:name=\"\" help=\"\"></Functions></FDT>";
        }

        internal static class IDtmAuditTrailEvents
        {
            public const bool OnStartTransaction = false;

            public const bool OnEndTransaction = false;
        }

        internal static class IDtmChannel
        {
            /// <summary>No channels (a new collection each time, as callers may keep it).</summary>
            public static DtmChannelCollection GetChannels => new DtmChannelCollection();
        }

        internal static class IDtmDocumentation
        {
            /// <summary>A documentation document that only says, in the DTM's language, that there is none.</summary>
            public static string GetDefaultDocumentation(ILocalizer localizer)
            {
                var title = System.Security.SecurityElement.Escape("No documentation available".Loc(localizer));
                return "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:DTMDocumentationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" title=\"" + title + "\"/>";
            }
        }

        internal static class IFdtChannel
        {
            public static IFdtChannelDataContainer.GetChannelParameters.Response GetChannelParameters => new IFdtChannelDataContainer.GetChannelParameters.Response(string.Empty);

            public static IFdtChannelDataContainer.SetChannelParameters.Response SetChannelParameters => new IFdtChannelDataContainer.SetChannelParameters.Response(false);
        }

        internal static class IFdtCommunication
        {
            public const bool ConnectRequestOutgoing = false;

            public const bool DisconnectRequestOutgoing = false;

            public const bool TransactionRequestOutgoing = false;
        }
    }
}
