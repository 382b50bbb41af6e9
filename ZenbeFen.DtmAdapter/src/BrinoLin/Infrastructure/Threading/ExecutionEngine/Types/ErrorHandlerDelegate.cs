/*
 * Error callback that gets the failing method and exception, plus flags to show a message and to
 * pass the exception on.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types
{
    using System;
    using System.Reflection;

    internal delegate void ErrorHandlerDelegate(MethodBase method, Exception ex, bool showMessage, bool propagateException);
    
}
