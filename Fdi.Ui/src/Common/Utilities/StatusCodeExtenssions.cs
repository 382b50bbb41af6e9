/*
 * Sorts device access status codes into good, uncertain and bad groups through extension methods;
 * IsBad is derived from the other two.
 */
using Fdi.DeviceAccess;

namespace Fdi.Ui.Common.Utilities
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    /// <summary>
    /// Provides extenssions methods to examine StatusCode values.
    /// </summary>
    static class StatusCodeExtenssions
    {
        public static bool IsGood(this StatusCode statusCode)
        {
            // Only these five codes count as good; any other value returns false.
            switch (statusCode)
            {
                case StatusCode.Good:
                case StatusCode.Good_LocalOverride:
                case StatusCode.Good_Edited:
                case StatusCode.Good_PostActionFailed:
                case StatusCode.Good_DependentValueChanged:
                    return true;
            }

            return false;
        }

        public static bool IsUncertain(this StatusCode statusCode)
        {
            // Ten uncertain codes are recognised; everything else returns false.
            switch (statusCode)
            {
                case StatusCode.Uncertain:
                case StatusCode.Uncertain_NoCommunicationLastValue:
                case StatusCode.Uncertain_InitialValue:
                case StatusCode.Uncertain_EngineeringUnitsExceeded:
                case StatusCode.Uncertain_Subnormal:
                case StatusCode.Uncertain_DominantValueChanged:
                case StatusCode.Uncertain_DependentValueChanged:
                case StatusCode.Uncertain_LastUsableValue:
                case StatusCode.Uncertain_SubstituteValue:
                case StatusCode.Uncertain_SensorNotAccurate:
                    return true;
            }

            return false;
        }

        public static bool IsBad(this StatusCode statusCode)
        {
          // Bad is the remainder: any code in neither list is reported as bad, including values
          // outside the enum's named members.
          return !IsGood(statusCode) && !IsUncertain(statusCode);
        }
    }
}
