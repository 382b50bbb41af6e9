/*
 * Maps each audit-trail function result state to display text by passing the state's English name
 * to the given localizer as the lookup key.
 */
using ZenbeFen.FdiDtm.Core.Extensions;

namespace ZenbeFen.DtmAdapter.Extensions
{
    public static class LocalizationExtensions
    {
        public static string Loc(this Fdt.Frame.AuditTrail.FunctionExecutionResultState result, ZenbeFen.FdiDtm.Core.ILocalizer alize)
        {
            switch (result)
            {
                case Fdt.Frame.AuditTrail.FunctionExecutionResultState.Cancelled: return "Cancelled".Loc(alize);
                case Fdt.Frame.AuditTrail.FunctionExecutionResultState.Succeeded: return "Succeeded".Loc(alize);
                case Fdt.Frame.AuditTrail.FunctionExecutionResultState.Failed: return "Failed".Loc(alize);
                // Any state other than the three handled values throws ArgumentOutOfRangeException
                // instead of returning text.
                default: throw new System.ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }
    }
}
