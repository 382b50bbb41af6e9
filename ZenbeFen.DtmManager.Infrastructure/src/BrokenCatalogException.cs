/*
 * Wraps a caught exception as the inner exception of a DtmException.
 */
using System;
using ZenbeFen.DtmManager.Environment;

namespace ZenbeFen.DtmManager.Infrastructure
{
    public class BrokenCatalogException : DtmException
    {
        public BrokenCatalogException(Exception exception) : base(null, exception) { }

    }
}
