/*
 * Defines the package-management exceptions: DtmException with three constructors,
 * BrokenCatalogException carrying only the underlying exception as inner with a null message, and
 * PackageLockedException carrying an optional Cause string and no inner exception.
 */
using System;

namespace ZenbeFen.iDtm.PackageManagement
{
 
    public class DtmException : ApplicationException
    {

        public DtmException()
        {
            
        }
        public DtmException(string message) : base(message)
        {

        }
        public DtmException(string message, Exception exception) : base(message, exception)
        {

        }
    }

    public class BrokenCatalogException : DtmException
    {
        public BrokenCatalogException(Exception exception):base(null, exception)
        {
            
        }
    }
    public class PackageLockedException : DtmException
    {
        public readonly string Cause = null;
        public PackageLockedException(string cause = null) : base(null, null)
        {
            Cause = cause;
        }
    }

}
