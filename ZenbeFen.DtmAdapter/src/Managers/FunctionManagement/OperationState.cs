/*
 * Operation phase, with Undefined first, so it is the default value.
 */
namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    public enum OperationState
    {
        Undefined,
        NotSupported,
        Engineering,
        Commissioning,
        Runtime
    }
}
