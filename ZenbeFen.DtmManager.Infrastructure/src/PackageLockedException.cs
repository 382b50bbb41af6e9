/*
 * Exception for a locked package, optionally carrying a cause text in a public read-only field.
 */
using ZenbeFen.DtmManager.Environment;

namespace ZenbeFen.DtmManager.Infrastructure
{
    public class PackageLockedException: DtmException
    {
        public readonly string Cause;

        public PackageLockedException(string cause = null): base(null, null)
        {
            Cause = cause;
        }
    }

}
