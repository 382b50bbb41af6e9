// Stand-in, not the EDD engine: the engine behind Fdi.DeviceModelServices.Managed is native code that
// interprets a device's EDD. This stand-in does not read EDDs; it knows the parameters and methods of
// one small HART device model of its own (below), each mapped onto HART commands, and serves a plain
// model (no parameters, methods or menus) for a package of another protocol.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Fdi.DeviceModelServices.Managed.Engine
{
    /// <summary>One parameter of the stand-in device model and how it travels over HART.</summary>
    internal sealed class ParameterDefinition
    {
        public string NodePath { get; set; }
        public string Label { get; set; }
        public Value InitialValue { get; set; }
        public ushort ReadCommand { get; set; }
        /// <summary>Takes the reply data (after response code and device status) and gives the value.</summary>
        public Func<byte[], Value> Decode { get; set; }
        /// <summary>0 when the parameter cannot be written.</summary>
        public ushort WriteCommand { get; set; }
        /// <summary>Gives the request data of the write command from the new value and the parameters' current values.</summary>
        public Func<Value, Func<string, Value>, byte[]> Encode { get; set; }
        public bool Upload { get; set; }
        public bool Download { get; set; }
        /// <summary>The parameter's unit; null when it has none.</summary>
        public EUInfo Unit { get; set; }
        public string Name => NodePath.Substring(NodePath.LastIndexOf('/') + 1);
    }

    /// <summary>One method (EDD action) of the stand-in device model: a HART command whose reply is the result.</summary>
    internal sealed class ActionDefinition
    {
        public string NodePath { get; set; }
        public string Label { get; set; }
        public ushort Command { get; set; }
        public Func<byte[], Value> Result { get; set; }
    }

    /// <summary>A device model the stand-in serves: its parameters, methods and root menus.</summary>
    internal sealed class ModelDefinition
    {
        public static readonly ModelDefinition Hart = new ModelDefinition(HartDeviceModel.Parameters, HartDeviceModel.Actions, HartDeviceModel.Menus, HartDeviceModel.MenuItems);

        public static readonly ModelDefinition Plain = new ModelDefinition(new ParameterDefinition[0], new ActionDefinition[0], new Dictionary<string, string>(), new Dictionary<string, string[]>());

        private ModelDefinition(IReadOnlyList<ParameterDefinition> parameters, IReadOnlyList<ActionDefinition> actions, IReadOnlyDictionary<string, string> menus, IReadOnlyDictionary<string, string[]> menuItems)
        {
            Parameters = parameters;
            Actions = actions;
            Menus = menus;
            MenuItems = menuItems;
        }

        public IReadOnlyList<ParameterDefinition> Parameters { get; }

        public IReadOnlyList<ActionDefinition> Actions { get; }

        /// <summary>The root menus (node path, label).</summary>
        public IReadOnlyDictionary<string, string> Menus { get; }

        /// <summary>The parameters each root menu shows.</summary>
        public IReadOnlyDictionary<string, string[]> MenuItems { get; }

        public ParameterDefinition FindParameter(string nodePath) => Parameters.FirstOrDefault(p => string.Equals(p.NodePath, nodePath, StringComparison.OrdinalIgnoreCase));

        public ActionDefinition FindAction(string nodePath) => Actions.FirstOrDefault(a => string.Equals(a.NodePath, nodePath, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The stand-in's device model: a HART transmitter with a long tag, a primary variable, its unit, range and damping.</summary>
    internal static class HartDeviceModel
    {
        public const string ParameterSet = "/ParameterSet";
        public const string ActionSet = "/ActionSet";

        public static readonly IReadOnlyList<ParameterDefinition> Parameters = new[]
        {
            new ParameterDefinition
            {
                NodePath = ParameterSet + "/tag", Label = "Tag", InitialValue = new StringValue(string.Empty),
                ReadCommand = 20, Decode = data => new StringValue(Encoding.GetEncoding("ISO-8859-1").GetString(data, 0, Math.Min(32, data.Length)).TrimEnd('\0', ' ')),
                WriteCommand = 22, Encode = (value, _) => Fixed(Encoding.GetEncoding("ISO-8859-1").GetBytes(((StringValue)value).GetValue() ?? string.Empty), 32),
                Upload = true, Download = true,
            },
            new ParameterDefinition
            {
                NodePath = ParameterSet + "/PV", Label = "Primary variable", InitialValue = new FloatValue(0f),
                ReadCommand = 1, Decode = data => new FloatValue(ToFloat(data, 1)),
            },
            new ParameterDefinition
            {
                NodePath = ParameterSet + "/PV_unit", Label = "PV unit", InitialValue = new ByteValue(0),
                ReadCommand = 1, Decode = data => new ByteValue(data[0]),
                WriteCommand = 44, Encode = (value, _) => new[] { ToByte(value) },
                Upload = true, Download = true,
            },
            new ParameterDefinition
            {
                NodePath = ParameterSet + "/upper_range_value", Label = "Upper range value", InitialValue = new FloatValue(100f),
                ReadCommand = 15, Decode = data => new FloatValue(ToFloat(data, 3)),
                WriteCommand = 35, Encode = (value, current) => Range(current, upper: value),
                Upload = true, Download = true,
            },
            new ParameterDefinition
            {
                NodePath = ParameterSet + "/lower_range_value", Label = "Lower range value", InitialValue = new FloatValue(0f),
                ReadCommand = 15, Decode = data => new FloatValue(ToFloat(data, 7)),
                WriteCommand = 35, Encode = (value, current) => Range(current, lower: value),
                Upload = true, Download = true,
            },
            new ParameterDefinition
            {
                NodePath = ParameterSet + "/damping", Label = "Damping", InitialValue = new FloatValue(0f),
                ReadCommand = 15, Decode = data => new FloatValue(ToFloat(data, 11)),
                WriteCommand = 34, Encode = (value, _) => FromFloat(ToFloat(value)),
                Upload = true, Download = true, Unit = new EUInfo(51, "s"),
            },
        };

        public static readonly IReadOnlyList<ActionDefinition> Actions = new[]
        {
            new ActionDefinition
            {
                // Command 48 (read additional device status): the first status byte is the result.
                NodePath = ActionSet + "/GetHealthStatus", Label = "Get health status", Command = 48,
                Result = data => new ByteValue(data.Length > 0 ? data[0] : (byte)0),
            },
            new ActionDefinition
            {
                // Command 41 (perform self test): done when the device answers.
                NodePath = ActionSet + "/SelfTest", Label = "Self test", Command = 41,
                Result = data => new StringValue("Self test done"),
            },
        };

        /// <summary>The root menus of the device model (node path, label).</summary>
        public static readonly IReadOnlyDictionary<string, string> Menus = new Dictionary<string, string>
        {
            ["/device_root_menu"] = "Device",
            ["/offline_root_menu"] = "Offline",
            ["/diagnostic_root_menu"] = "Diagnostics",
            ["/process_variables_root_menu"] = "Process variables",
        };

        /// <summary>The parameters each root menu shows.</summary>
        public static readonly IReadOnlyDictionary<string, string[]> MenuItems = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["/device_root_menu"] = new[] { "tag", "PV", "PV_unit", "upper_range_value", "lower_range_value", "damping" },
            ["/offline_root_menu"] = new[] { "tag", "PV_unit", "upper_range_value", "lower_range_value", "damping" },
            ["/diagnostic_root_menu"] = new string[0],
            ["/process_variables_root_menu"] = new[] { "PV", "PV_unit" },
        };

        private static byte[] Range(Func<string, Value> current, Value upper = null, Value lower = null)
        {
            // Command 35 writes unit, upper and lower range value together.
            var request = new byte[9];
            request[0] = ToByte(current(ParameterSet + "/PV_unit"));
            FromFloat(ToFloat(upper ?? current(ParameterSet + "/upper_range_value"))).CopyTo(request, 1);
            FromFloat(ToFloat(lower ?? current(ParameterSet + "/lower_range_value"))).CopyTo(request, 5);
            return request;
        }

        private static byte[] Fixed(byte[] data, int length)
        {
            var result = Enumerable.Repeat((byte)' ', length).ToArray();
            Array.Copy(data, result, Math.Min(length, data.Length));
            return result;
        }

        internal static byte ToByte(Value value) => Convert.ToByte(value.GetObject(), System.Globalization.CultureInfo.InvariantCulture);

        internal static float ToFloat(Value value) => Convert.ToSingle(value.GetObject(), System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>HART floats are IEEE 754, most significant byte first.</summary>
        internal static float ToFloat(byte[] data, int offset)
        {
            var bytes = new[] { data[offset + 3], data[offset + 2], data[offset + 1], data[offset] };
            return BitConverter.ToSingle(bytes, 0);
        }

        internal static byte[] FromFloat(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            return new[] { bytes[3], bytes[2], bytes[1], bytes[0] };
        }

        /// <summary>Parses the invariant text form of a value back into a value of the parameter's type.</summary>
        public static Value Parse(ParameterDefinition definition, string text)
        {
            switch (definition.InitialValue)
            {
                case StringValue _: return new StringValue(text);
                case ByteValue _: return new ByteValue(byte.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
                case FloatValue _: return new FloatValue(float.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
                default: throw new NotSupportedException(definition.NodePath);
            }
        }

        /// <summary>Brings a written value to the parameter's type (a host may write a double into a float).</summary>
        public static Value Coerce(ParameterDefinition definition, Value value)
        {
            if (value == null || value.GetValueType() == definition.InitialValue.GetValueType())
            {
                return value;
            }
            return Parse(definition, value.ToString());
        }
    }
}
