/*
 * Translates a UI function's FDT application identifier into an "fdt"-prefixed string such as
 * "fdtDiagnosis", returning null when no identifier is set.
 */
using IFdtUiFunction = Fdt.Dtm.Functions.UiFunction;
using IFdtApplicationId = Fdt.ApplicationId;

namespace ZenbeFen.DtmAdapter.Extensions
{
    internal static class UiFunctionExtensions
    {
        /// <summary>
        /// Passes the nullable ApplicationId straight through, so a function without one yields
        /// null rather than an exception.
        /// </summary>
        public static string GetApplicationId(this IFdtUiFunction function)
        {
            return function.ApplicationId.ToFdt1ApplicationId();
        }

        /// <summary>
        /// Each enum member maps to its own name with an "fdt" prefix, so OnlineCompare becomes
        /// "fdtOnlineCompare".
        /// </summary>
        public static string ToFdt1ApplicationId(this IFdtApplicationId? appId)
        {
            // A missing id is handled before the switch, so null never reaches the default branch,
            // which throws.
            if (appId == null)
            {
                return null;
            }

            switch (appId)
            {
                case IFdtApplicationId.AdjustSetValue: return "fdtAdjustSetValue";
                case IFdtApplicationId.AssetManagement: return "fdtAssetManagement";
                case IFdtApplicationId.AuditTrail: return "fdtAuditTrail";
                case IFdtApplicationId.Configuration: return "fdtConfiguration";
                case IFdtApplicationId.Diagnosis: return "fdtDiagnosis";
                case IFdtApplicationId.Force: return "fdtForce";
                case IFdtApplicationId.Observe: return "fdtObserve";
                case IFdtApplicationId.OfflineCompare: return "fdtOfflineCompare";
                case IFdtApplicationId.OfflineParameterize: return "fdtOfflineParameterize";
                case IFdtApplicationId.OnlineCompare: return "fdtOnlineCompare";
                case IFdtApplicationId.OnlineParameterize: return "fdtOnlineParameterize";
                case IFdtApplicationId.Identify: return "fdtIdentify";
                case IFdtApplicationId.Calibration: return "fdtCalibration";
                case IFdtApplicationId.MainOperation: return "fdtMainOperation";
                case IFdtApplicationId.NetworkManagement: return "fdtNetworkManagement";
                // A value outside the listed members throws ArgumentOutOfRangeException instead of
                // producing a string.
                default: throw new System.ArgumentOutOfRangeException(nameof(appId), appId, null);
            }
        }
    }
}
