using Fdi.DeviceAccess;

namespace Fdi.Ui.Common.Utilities
{
    /// <summary>
    /// Provides extenssions methods to examine StatusCode values.
    /// </summary>
    static class StatusCodeExtenssions
    {
        public static bool IsGood(this StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Good:
                case StatusCode.GoodPassedValidation:
                case StatusCode.GoodReadback:
                case StatusCode.GoodUnknownReadback:
                case StatusCode.GoodLocalOverride:
                    return true;
            }

            return false;
        }

        public static bool IsUncertain(this StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Uncertain:
                case StatusCode.UncertainFailedValidation:
                case StatusCode.UncertainInitialValue:
                case StatusCode.UncertainOutOfRange:
                case StatusCode.UncertainUnitViolation:
                case StatusCode.UncertainUnverifiedReadback:
                case StatusCode.UncertainUnverifiedSimpleGet:
                case StatusCode.UncertainLastUsableValue:
                case StatusCode.UncertainSubstituteValue:
                case StatusCode.UncertainSensorNotAccurate:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any code that is not listed as good or uncertain, including codes added later, counts as
        /// bad.
        /// </summary>
        public static bool IsBad(this StatusCode statusCode)
        {
          return !IsGood(statusCode) && !IsUncertain(statusCode);
        }
    }
}
