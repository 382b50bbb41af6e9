/*
 * Defines the fixed set of top-level commands in a static constructor, prints help built from
 * them, and parses the argument list into their shared static state. ParseArguments looks up each
 * "-name" in a map built by reflection over this class's ProgramParameter properties. It marks the
 * match IsSet and collects its "--" options and plain arguments. Callers then read IsSet, Value
 * and Options from these same objects, and that state lasts for the whole process.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using ZenbeFen.idtm.Commands;

namespace ZenbeFen.idtm.CLI;

public static class ProgramParameters
{
    public static ProgramParameter List { get; }

    public static ProgramParameter Add { get; }

    public static ProgramParameter Remove { get; }

    public static ProgramParameter Quiet { get; }

    public static ProgramParameter Help { get; }

    /// <summary>
    /// List, Add and Remove each carry a Command instance; Quiet and Help carry none, so their
    /// Command stays null.
    /// </summary>
    static ProgramParameters()
    {
        // The names in Parameters are the only options ParseArguments accepts after -list; "d" is
        // accepted though the help text does not describe it.
        List = new ProgramParameter
        {
            Name  = "list",
            Usage = "idtm -list --j[son-output]",
            Descriptions = new[]
            {
                "command -list: list available device types in catalog.",
                "option --j (--json-output) specifies default console output as JSON format."
            },
            UsageExamples = new[]
            {
                ">idtm -list --j",
                ">idtm -list --json-output",
                
            },
            Command = new CommandList(),
            Parameters = new ParameterDictionary
            {
                new Parameter { Name = "j" },
                new Parameter { Name = "json-output" },
                new Parameter { Name = "d" },
            },
        };
            
        // For -add, a path given right after --r or --j is parsed as that option's value and not
        // as the command's Value.
        Add = new ProgramParameter
        {
            Name  = "add",
            Usage = "idtm -add --j[son-output] --r[ecursive] <path1>",
            Descriptions = new[]
            {
                "command -add: import device types from fdix-packages to catalog.",
                "option --j (--json-output) specifies default console output as JSON format.",
                "option --r (--recursive) specifies to search recursively for fdix-packages in specified folder and subfolders.",
                "                         if specified fdix-package path is ignored."
            },
            UsageExamples = new[]
            {
                ">idtm -add \"package name.fdix\" ",
                ">idtm -add \"package name.fdix\" -j %Temp%\\idtmAdd.json",
                ">idtm -add c:\\packages\\*",
                ">idtm -add \"c:\\package folder\" ",
                ">idtm -add --r c:\\packages",
                ">idtm -add --recursive \"c:\\package folder\" ",
            },
            Command = new CommandAdd(),
            Parameters = new ParameterDictionary
            {
                new Parameter { Name = "j" },
                new Parameter { Name = "json-output" },
                new Parameter { Name = "d" },
                new Parameter { Name = "r" },
                new Parameter { Name = "recursive" },
            },
        };

        // Each GUID after -remove is appended to Value with a single space between them, and
        // CommandRemove splits it again on that space.
        Remove = new ProgramParameter()
        {
            Name = "remove",
            Usage = "idtm -remove --j[son-output] <EddGuid> [EddGuid 2] [EddGuid n]",
            Descriptions = new[]
            {
                "command -remove: remove (one or multiple) device type(s) with specified edd guid from catalog.",
                "option --j (--json-output) specifies default console output as JSON format."
            },
            UsageExamples = new[]
            {
                ">idtm -remove 1523a9ac9ac0406ea0af9acc9be9442e",
                ">idtm -remove -j 1523a9ac9ac0406ea0af9acc9be9442e",
                ">idtm -remove --json-output 1523a9ac9ac0406ea0af9acc9be9442e 2523a9ac9ac0406ea0af9acc9be9442e",
            },
            Command = new CommandRemove(),
            Parameters = new ParameterDictionary
            {
                new Parameter { Name = "j" },
                new Parameter { Name = "json-output" },
                new Parameter { Name = "d" },
            },
        };


        // Quiet and Help have empty Parameters, so any "--" option after them is rejected as
        // unknown.
        Quiet = new ProgramParameter
        {
            Name  = "quiet",
            Usage = "-quiet",
            Descriptions = new[]
            {
                "Quiet mode. This option will suppress any output other than error messages."
            }
        };

        Help = new ProgramParameter
        {
            Name  = "help",
            Usage = "-help | -?",
            Descriptions = new[]
            {
                "Displays this help text."
            }
        };
    }

    /// <summary>
    /// Writes one block per entry from GetParameterList: a rule of 120 dashes, the Usage line, each
    /// description indented, then the examples if there are any. A final rule closes the list.
    /// </summary>
    public static void WriteUsage()
    {
        var output = new StringBuilder();
        output.AppendLine("Usage: idtm.exe -command --[options]:");
        output.AppendLine("  commands and options:");
        var strLine = "  " + new string('-', 120);
        foreach (var programParameter in GetParameterList()) {
            output.AppendLine(strLine);
            output.AppendFormat("  {0}", programParameter.Usage);
            output.AppendLine();

            foreach (var description in programParameter.Descriptions) {
                output.AppendFormat("    {0}", description);
                output.AppendLine();
            }

            if (programParameter.UsageExamples.Length > 0) {
                output.AppendLine();
                output.AppendLine("  examples:");
                foreach (var example in programParameter.UsageExamples) {
                    output.AppendFormat("   {0}", example);
                    output.AppendLine();
                }
            }
        }

        output.AppendLine(strLine);

        var txt = output.ToString();
        Console.WriteLine(txt);
    }

    /// <summary>
    /// Collects every public static property of this class whose value is a ProgramParameter, which
    /// here means List, Add, Remove, Quiet and Help.
    /// </summary>
    public static ProgramParameter[] GetParameterList()
    {
        var rtn = new List<ProgramParameter>();
            
        var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty;
        var props = typeof(ProgramParameters).GetProperties(flags);

        foreach (var prop in props)
        {
            if (!(prop.GetValue(null,null) is ProgramParameter param))
                continue;
            rtn.Add(param);
        }
        return rtn.ToArray();
    }
        
    /// <summary>
    /// Keys are command names without the leading dash, plus "?" as a second key for Help; a
    /// duplicate Name would make Add throw.
    /// </summary>
    private static Dictionary<string, ProgramParameter> GetParameterMap()
    {
        var map = new Dictionary<string, ProgramParameter>();
        var list = GetParameterList();
        foreach (var parameter in list)
            map.Add(parameter.Name, parameter);
        map.Add("?", Help);
        return map;
    }

    /// <summary>
    /// Walks the arguments left to right while tracking the current command and a pending option
    /// that waits for a value. Example: "-add --r c:\pkgs" sets Add.IsSet, marks its "r" parameter
    /// IsSet, then stores "c:\pkgs" as the r option's Value, while "-remove a b" leaves
    /// Remove.Value as "a b".
    /// </summary>
    public static void ParseArguments(IEnumerable<string> args)
    {
        var map              = GetParameterMap();
        ProgramParameter parameter = null;
        Option           option    = null;
        string           name      = null;

        foreach (var arg in args)
        {
            if (arg.StartsWith("--"))
            {
                if (parameter == null) {
                    throw new InvalidOperationException("Unknown argument or wrong position: " + arg);
                }

                // A previous option that got no value is stored before the new one starts.
                if (option != null) {
                    parameter.Options.Add(option);
                }

                // The name is looked up in the current command's Parameters, so "--x" is valid
                // only if that command lists "x".
                name = arg.Substring(2);
                if (parameter.Parameters.TryGetValue(name, out var option1))
                {
                    option1.IsSet = true;
                    option = new Option(name);
                }
                else
                    throw new InvalidOperationException("Unknown argument: " + arg);
            }
            else if (arg.StartsWith("-"))
            {
                // A new command replaces the current one and drops any pending option without
                // storing it; commands seen earlier keep IsSet true.
                if (map.TryGetValue(arg.Substring(1), out var parameter1))
                {
                    parameter1.IsSet = true;
                    parameter = parameter1;
                    option = null;
                }
                else
                    throw new InvalidOperationException("Unknown argument: " + arg);
            }
            else if (option != null)
            {
                // The first plain argument after an option becomes that option's value and closes
                // it, so later plain arguments go to the command's Value.
                option.Value = arg;
                parameter.Options.Add(option);
                option = null;
            }
            else if (parameter != null)
            {
                // Plain arguments are joined with one space, so "a" then "b" gives "a b".
                if (string.IsNullOrEmpty(parameter.Value))
                    parameter.Value = arg;
                else
                    parameter.Value = parameter.Value + " " + arg;
            }
            else
                throw new InvalidOperationException("Unknown argument: " + arg);
        }

        if (option != null) {
            // A final option with no value is stored as well.
            parameter.Options.Add(option);
        }

        // With no command on the line, including an empty argument list, help is requested.
        if (parameter == null) {
            Help.IsSet = true;
        }
    }
}
