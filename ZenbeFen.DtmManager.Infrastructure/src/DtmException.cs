/*
 * Defines the exception types for DTM errors: DtmException derives from ApplicationException, and
 * DtmSecurityException and DtmAuthorizeDenyException derive from it, so catching DtmException also
 * catches both. Each type offers the same three constructors and passes the message and inner
 * exception straight to its base.
 */
using System;

namespace ZenbeFen.DtmManager.Infrastructure
{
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

    /// <summary>
    /// Kept as its own type so a caller can tell an authorization denial apart from other DTM
    /// errors by type alone.
    /// </summary>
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
}
