/*
 * Severity scale from Fatal (0) up; Success takes no explicit value, so it is 3.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions
{
    internal enum ExceptionClassification
    {
        Fatal = 0,
        Error = 1,
        Warning = 2,
        Success
    }
}
