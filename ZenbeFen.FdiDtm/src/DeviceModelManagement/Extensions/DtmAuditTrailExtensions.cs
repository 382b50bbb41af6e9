/*
 * Turns a ReadResult's value into display strings for the audit trail: the value text, and the
 * engineering unit's display name when the value is an EUInfoValue. Both methods return an empty
 * string when there is nothing to show.
 */
using Fdi.DataTypes;
using Fdi.DeviceModelServices.Managed;
using ZenbeFen.FdiDtm.FdiLayer.Extensions;
using EUInfoValue = Fdi.DataTypes.EUInfoValue;

namespace ZenbeFen.FdiDtm.DeviceModelManagement.Extensions
{
  internal static class DtmAuditTrailExtensions
  {
    public static string ToValueString(this ReadResult readResult)
    {
      var dataValue = readResult.Value.ToFdiDataValue();
      var valueAsString = string.Empty;
      if (dataValue != null)
      {
        // An empty string is returned when the conversion yields null.
        valueAsString = dataValue.Value.ToString();
      }

      return valueAsString;
    }

    public static string ToUnitString(this ReadResult readResult)
    {
      var dataValue = readResult.Value.ToFdiDataValue();
      var valueAsString = string.Empty;
      // Only an EUInfoValue carries a unit. Any other value type, or null, yields an empty string.
      var euInfoValue = dataValue as EUInfoValue;
      if (euInfoValue != null)
      {
        valueAsString = euInfoValue.Value.DisplayName.Text;
      }

      return valueAsString;
    }
  }
}
