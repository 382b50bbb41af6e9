/*
 * Reads a command-line Parameter's text Value as an int or an enum, and falls back to its
 * DefaultValue when the parameter was not set. The nullable OrDefault readers hold the parsing
 * rules. The other overloads build on them and turn a null result into an exception or into a
 * default the caller gives.
 */
using System;

namespace ZenbeFen.idtm.CLI.Extensions;

public static class ParameterExtensions
{
    /// <summary>
    /// Example: a set parameter with Value "42" gives 42 and one with "4x" throws. An unset
    /// parameter, or a set one with a null Value, returns DefaultValue, which must be null or a
    /// boxed int or the cast fails.
    /// </summary>
    public static int? GetValueInt32OrDefault(this Parameter parameter)
    {
        if (parameter.IsSet)
        {
            if (int.TryParse(parameter.Value, out var value))
                return value;

            if (parameter.Value != null)
                throw new InvalidOperationException("The " + parameter.GetParameterUsage() + " has wrong format.");
        }
        return (int?) parameter.DefaultValue;
    }

    public static int GetValueInt32(this Parameter parameter)
    {
        var value = parameter.GetValueInt32OrDefault();
        if (value != null)
            return (int)value;
        throw new InvalidOperationException("The " + parameter.GetParameterUsage() + " has no value and DefaultValue is not set.");
    }

    /// <summary>
    /// The caller's default is used only when both Value and DefaultValue give null.
    /// </summary>
    public static int GetValueInt32(this Parameter parameter, int defaultValue)
    {
        return parameter.GetValueInt32OrDefault() ?? defaultValue;
    }

    public static TEnum? GetValueEnumOrDefault<TEnum>(this Parameter parameter)
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        if (!typeof(TEnum).IsEnum)
            throw new ArgumentException("TEnum must be an enumerated type.");

        if (parameter.IsSet)
        {
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric text; any parse
                // failure, including a null Value, is rethrown as a format error.
                var result = (TEnum) Enum.Parse(typeof (TEnum), parameter.Value);
                return result;
            }
            catch
            {
                throw new InvalidOperationException($"The {parameter.GetParameterUsage()} has wrong format.");
            }
        }
        return (TEnum?)parameter.DefaultValue;
    }

    public static TEnum GetValueEnum<TEnum>(this Parameter parameter)
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        var value = parameter.GetValueEnumOrDefault<TEnum>();
        if (value != null)
            return (TEnum)value;
        throw new InvalidOperationException("The " + parameter.GetParameterUsage() + " has no value and DefaultValue is not set.");
    }
}
