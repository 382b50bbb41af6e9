/*
 * Read-only view pairing an instance id with its IDtmFunction and display settings.
 */
using System;

namespace ZenbeFen.FdiDtm.FunctionManagement
{
    public interface IDtmFunctionInstance
    {
        Guid InstanceId { get; }
        IDtmFunction Function { get; }
        bool IsModal { get; }
        int GuiLockLevel { get; }
    }
}
