using System;

namespace ZenbeFen.idtm.PackageManagement
{
    /// <summary>
    /// The base of this tool's package errors. Catching it catches all the types below.
    /// </summary>
    public class DtmException : ApplicationException
    {
        public DtmException()
        {
        }
        public DtmException(string message)
            : base(message)
        {
        }

        public DtmException(string message, Exception exception)
            : base(message, exception)
        {
        }
    }

    public class DtmSecurityException : DtmException
    {
        public DtmSecurityException()
            : base()
        { }
        public DtmSecurityException(string message)
            : base(message)
        { }

        public DtmSecurityException(string message, Exception exception)
            : base(message, exception)
        { }
    }

    public class DtmAuthorizeDenyException : DtmException
    {
        public DtmAuthorizeDenyException()
            : base()
        { }
        public DtmAuthorizeDenyException(string message)
            : base(message)
        { }

        public DtmAuthorizeDenyException(string message, Exception exception)
            : base(message, exception)
        { }
    }

    public class BrokenCatalogException : DtmException
    {
        /// <summary>
        /// The message is null, so the base supplies a default one and the real detail is only in
        /// InnerException.
        /// </summary>
        public BrokenCatalogException(Exception exception)
            : base(null, exception)
        { }
    }

    public class PackageLockedException : DtmException
    {
        public readonly string Cause = null;

        /// <summary>
        /// Cause carries the reason. The message stays the default one.
        /// </summary>
        public PackageLockedException(string cause = null)
            : base(null, null)
        {
            Cause = cause;
        }
    }
}
