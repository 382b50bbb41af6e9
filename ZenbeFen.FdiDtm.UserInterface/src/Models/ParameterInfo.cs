using System;
using System.Globalization;
using Fdi.DataTypes;

namespace ZenbeFen.FdiDtm.UserInterface.Models
{
    /// <summary>
    /// A parameter shown in the header of a DTM function: its label, unit, current value as text and the column
    /// (order) it is placed in.
    /// </summary>
    public sealed class ParameterInfo
    {
        public ParameterInfo(string label, string unit, string value, uint order)
        {
            Label = label;
            Unit = unit;
            Value = value;
            Order = order;
        }

        public string Label { get; }
        public string Unit { get; }
        public string Value { get; private set; }
        public uint Order { get; }

        /// <summary>Takes the value of a data change notification.</summary>
        public void SetValue(DataValue value)
        {
            Value = Convert.ToString(value?.Value, CultureInfo.CurrentCulture) ?? string.Empty;
        }
    }
}
