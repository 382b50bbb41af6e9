/*
 * Process result codes: Success is 0 and Failure, numbered implicitly, is 1.
 */
namespace ZenbeFen.iDtm
{
    public enum ExitCode
    {
        Success = 0,
        Failure
    }
}
