/*
 * Converts each device model services value into the FDI data value of the matching kind with a
 * type switch, with one case per DMS value class.
 */
using System.Linq;
using Fdi;

namespace ZenbeFen.FdiDtm.FdiLayer.Extensions
{
    internal static partial class FdiDmsConverter
    {
        /// <summary>
        /// Converts a DMS value into the FDI data value of the same kind (the reverse of ToDmsValue); null stays
        /// null. Arrays convert element by element; an enumeration keeps index and label.
        /// </summary>
        public static Fdi.DataTypes.DataValue ToFdiDataValue(this Fdi.DeviceModelServices.Managed.Value dmsValue)
        {
            // The cases are tested in order and the first match wins; a value whose class none of
            // them lists falls through to the default and throws.
            switch (dmsValue)
            {
                // A type pattern never matches null, so this case must stay; without it a null
                // value would reach the default and throw instead of returning null.
                case null:
                    return null;
                case Fdi.DeviceModelServices.Managed.BooleanValue v:
                    return new Fdi.DataTypes.BooleanValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.ByteValue v:
                    return new Fdi.DataTypes.ByteValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.IntValue v:
                    return new Fdi.DataTypes.IntValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.UIntValue v:
                    return new Fdi.DataTypes.UIntValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.LongValue v:
                    return new Fdi.DataTypes.LongValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.ULongValue v:
                    return new Fdi.DataTypes.ULongValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.FloatValue v:
                    return new Fdi.DataTypes.FloatValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.DoubleValue v:
                    return new Fdi.DataTypes.DoubleValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.StringValue v:
                    return new Fdi.DataTypes.StringValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.BinaryValue v:
                    return new Fdi.DataTypes.BinaryValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.DateTimeValue v:
                    return new Fdi.DataTypes.DateTimeValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.TimeSpanValue v:
                    return new Fdi.DataTypes.TimeSpanValue(v.GetValue());
                case Fdi.DeviceModelServices.Managed.EnumValue v:
                    // Only the index and the label text carry over; the second part of the
                    // localized text is always given an empty string.
                    return new Fdi.DataTypes.EnumValue(new Fdi.DataTypes.EnumEntry(v.GetValue(), new Fdi.DataTypes.LocalizedText(v.Label, string.Empty)));
                case Fdi.DeviceModelServices.Managed.EUInfoValue v:
                    // The unit id is cast to int and paired with the unit's display name;
                    // GetValue() is called once for each part.
                    return new Fdi.DataTypes.EUInfoValue(new Fdi.DataTypes.EUInfo((int)v.GetValue().UnitId, new Fdi.DataTypes.LocalizedText(v.GetValue().DisplayName, string.Empty)));
                case Fdi.DeviceModelServices.Managed.ArrayValue v:
                    // Each element goes back through this method, so nested arrays convert level
                    // by level and a null element stays null; one element of an unlisted class
                    // makes the whole array conversion throw.
                    return new Fdi.DataTypes.ArrayValue<Fdi.DataTypes.DataValue>(v.GetValue().Select(ToFdiDataValue).ToArray());
                default:
                    throw new System.InvalidOperationException("Unknown DMS Data Value type.");
            }
        }
    }
}
