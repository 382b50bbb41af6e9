/*
 * Declares four DTM-side operations, get parameters, set parameters, get channels and execute
 * direct, each taking a NestedHandleObject, an Int32 call identifier and the target DtmInstance,
 * and none returning a value. Set adds an XML document string to the path, and execute direct
 * passes a function name with a string array of parameters; the interface is hidden from COM.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces
{
    using System;
    using System.Runtime.InteropServices;

    using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
    using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology.DtmAccessService;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Diagnostics;
    
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;

    [ComVisible(false)]
    interface IDtmCallbacks
    {
        void GetDtmParametersRequest(NestedHandleObject nestedHandleObject, Int32 callIdentifier, DtmInstance dtmInstance, String path);

        void SetDtmParametersRequest(NestedHandleObject nestedHandleObject, Int32 callIdentifier, DtmInstance dtmInstance, String path, String xmlDocument);

        void GetDtmChannelsRequest(NestedHandleObject nestedHandleObject, Int32 callIdentifier, DtmInstance dtmInstance);

        void ExecuteDirect(NestedHandleObject nestedHandleObject, Int32 callIdentifier, DtmInstance dtmInstance, String function, String[] parameters);
    }
}
