/*
 * Severity levels numbered from Error at 0 up to Release at 4.
 */
namespace ZenbeFen.iDtm.JsonTypes
{
    public enum LogLevel
    {
        Error = 0,
        Warn,
        Info,
        Debug,
        Release
    }
}
