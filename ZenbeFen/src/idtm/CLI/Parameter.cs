/*
 * Holds one named command-line parameter with its help text, parse state and default, and keys a
 * collection of them by Name for lookup during argument parsing.
 */
using System;
using System.Collections.ObjectModel;

namespace ZenbeFen.idtm.CLI;

public class Parameter
{
    public String   Name  { get; set; }
    public String   Usage { get; set; }
    public String[] UsageExamples { get; set; } = new string[0];
    public String[] Descriptions { get; set; } = new string[0];
    public String   Value { get; set; }
    public bool     IsSet { get; set; }
    public Object   DefaultValue { get; set; }

    /// <summary>
    /// With no Usage set, Name "r" gives "--r".
    /// </summary>
    public String GetParameterUsage() => this.Usage ?? "--" + this.Name;
}

public class ParameterDictionary : KeyedCollection<String,Parameter>
{
    /// <summary>
    /// Keys come from Name, so adding two parameters with the same Name throws, and lookups match
    /// case-sensitively.
    /// </summary>
    protected override string GetKeyForItem(Parameter item) => item.Name;

    public bool TryGetValue(string key, out Parameter parameter)
    {
        if (Contains(key))
        {
            parameter = this[key];
            return true;
        }
        parameter = null;
        return false;
    }
}
