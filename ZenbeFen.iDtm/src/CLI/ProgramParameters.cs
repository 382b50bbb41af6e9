/*
 * Defines the tool's command-line commands and global switches, and parses arguments into them.
 * Reset builds the six command descriptors and clears the quiet and help flags. Each descriptor
 * pairs help text with a command object and its allowed double-dash options. ParseArguments then
 * marks the matched command and options as set and stores their values on those same static
 * objects. GetParameterList finds descriptors by reflection over this class's public static
 * properties, and both WriteUsage and the parser's lookup map are built from it. Reset must
 * therefore run before parsing or printing help for the commands to be known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ZenbeFen.iDtm.CLI;

public static class ProgramParameters
{
    /// <summary>
    /// Taken from the running assembly's name and used in every usage line and example, so the help
    /// text shows the actual executable name.
    /// </summary>
    static string ExecutableName = Program.AssemblyName.Name;
    /// <summary>
    /// These backing fields stay null until Reset runs; GetParameterList skips null values, so
    /// before Reset only quiet and help can be matched.
    /// </summary>
    private static ProgramParameter _List;
    private static ProgramParameter _ListDetailed;
    private static ProgramParameter _PackageInfo;
    private static ProgramParameter _Add;
    private static ProgramParameter _Remove;
    private static ProgramParameter _SetUipRuntimeDataPath;

    public static ProgramParameter List => _List;
    public static ProgramParameter ListDetailed => _ListDetailed;
    public static ProgramParameter PackageInfo => _PackageInfo;
    public static ProgramParameter Add => _Add;
    public static ProgramParameter Remove => _Remove;
    public static ProgramParameter SetUipRuntimeDataPath => _SetUipRuntimeDataPath;

    /// <summary>
    /// Replaces all six command descriptors with new objects, so flags, values and options left by
    /// an earlier parse are dropped with the old objects. Quiet and Help are get-only objects
    /// created once, so only their flags are cleared here.
    /// </summary>
    public static void Reset()
    {
        Quiet.IsSet = false;
        Help.IsSet = false;
        var l = new ProgramParameter
        {
            Name = "list",
            Usage = ExecutableName + " -list --j[son-output]",
            Descriptions = new[]
            {
                "command -list: list available device types in catalog.",
                "option --j (--json-output) specifies default console output as JSON format."
            },
            UsageExamples = new[]
            {
                $">{ExecutableName} -list --j",
                $">{ExecutableName} -list --json-output"
            },
            Command = new Commands.CommandList(),
            Parameters = [
                new Parameter
                {
                    // The short and long spellings are separate entries, so each one sets its own
                    // Parameter's IsSet, and the option recorded in Options carries whichever
                    // spelling was typed.
                    Name = "j"
                },
                new Parameter
                {
                    Name = "json-output"
                },
                new Parameter
                {
                    Name = "d"
                }
            ],
        };
        _List = l;

        var ld = new ProgramParameter
        {
            Name = "list-detailed",
            Usage = ExecutableName + " -list-detailed --j[son-output]",
            Descriptions = new[]
            {
                "command -list-detailed: detailed list available device types in catalog.",
                "option --j (--json-output) specifies default console output as JSON format."
            },
            UsageExamples = new[]
            {
                $">{ExecutableName} -list-detailed --j",
                $">{ExecutableName} -list --json-output"
            },
            Command = new Commands.CommandListDetailed(),
            Parameters =
            [
                new Parameter
                {
                    Name = "j"
                },
                new Parameter
                {
                    Name = "json-output"
                },
                new Parameter
                {
                    Name = "d"
                }
            ],
        };
        _ListDetailed = ld;

        var pi = new ProgramParameter
        {
            Name = "package-info",
            Usage = ExecutableName + " -package-info --j[son-output] --r[ecursive] <path1>",
            Descriptions = new[]
            {
                "command -package-info: get package info and device type info.",
                "option --j (--json-output) specifies default console output as JSON format.",

            },
            UsageExamples = new[]
            {
                $">{ExecutableName} -package-info \"package name.fdix\" ",
                $">{ExecutableName} -package-info \"package name.fdix\" -j idtmAdd.json",

            },
            Command = new Commands.CommandPackageInfo(),
            Parameters =
            [
                new Parameter
                {
                    Name = "j"
                },
                new Parameter
                {
                    Name = "json-output"
                },
                new Parameter
                {
                    Name = "d"
                }
            ],
        };
        _PackageInfo = pi;

        // Only this command also accepts r, recursive and no-user. Its options are built with a
        // ParameterDictionary collection initializer, and the parser looks them up by the text
        // after the two dashes, as for the other commands.
        var ad = new ProgramParameter
        {
            Name = "add",
            Usage = ExecutableName + " -add --j[son-output] --r[ecursive] <path1>",
            Descriptions = new[]
            {
                "command -add: import device types from fdix-packages to catalog.",
                "option --j (--json-output) specifies default console output as JSON format.",
                "option --r (--recursive) specifies to search recursively for fdix-packages in specified folder and subfolders.",
                "                         if specified fdix-package path is ignored.",
                "option --no-user         specifies not to copy fdix-packages to UserPackages folder."

            },
            UsageExamples = new[]
            {
                $">{ExecutableName} -add \"package name.fdix\" ",
                $">{ExecutableName} -add \"package name.fdix\" -j idtmAdd.json",
                $">{ExecutableName} -add c:\\packages\\*",
                $">{ExecutableName} -add \"c:\\package folder\" ",
                $">{ExecutableName} -add --r c:\\packages",
                $">{ExecutableName} -add --recursive \"c:\\package folder\" ",
                $">{ExecutableName} -add --no-user \"package name.fdix\" "
            },
            Command = new Commands.CommandAdd(),
            Parameters = new ParameterDictionary
            {
                new Parameter
                {
                    Name = "j"
                },
                new Parameter
                {
                    Name = "json-output"
                },
                new Parameter
                {
                    Name = "d"
                },
                new Parameter
                {
                    Name = "r"
                },
                new Parameter
                {
                    Name = "recursive"
                },
                new Parameter
                {
                    Name = "no-user"
                }
            },
        };
        _Add = ad;

        // Several GUIDs after -remove end up in the command's single Value, joined by single
        // spaces in ParseArguments.
        var rm = new ProgramParameter
        {
            Name = "remove",
            Usage = ExecutableName + " -remove --j[son-output] <EddGuid> [EddGuid 2] [EddGuid n]",
            Descriptions = new[]
            {
                "command -remove: remove (one or multiple) device type(s) with specified edd guid from catalog.",
                "option --j (--json-output) specifies default console output as JSON format."
            },
            UsageExamples = new[]
            {
                $">{ExecutableName} -remove 1523a9ac9ac0406ea0af9acc9be9442e",
                $">{ExecutableName} -remove -j 1523a9ac9ac0406ea0af9acc9be9442e",
                $">{ExecutableName} -remove --json-output 1523a9ac9ac0406ea0af9acc9be9442e 2523a9ac9ac0406ea0af9acc9be9442e"
            },
            Command = new Commands.CommandRemove(),
            Parameters =
            [
                new Parameter
                {
                    Name = "j"
                },
                new Parameter
                {
                    Name = "json-output"
                },
                new Parameter
                {
                    Name = "d"
                }
            ],
        };
        _Remove = rm;

        // The name is kept in one local so the descriptor's Name and its help text cannot drift
        // apart. The parser matches that Name against the text after the leading dash.
        string setUipDataPathCommandName = "set-uip-data-path";
        var srdp = new ProgramParameter
        {
            Name = setUipDataPathCommandName,
            Usage = ExecutableName + " -" + setUipDataPathCommandName + " --j[son-output] <path>",
            Descriptions = new[]
            {
                $"command -{setUipDataPathCommandName}: set UIP runtime data path.",
                "option --j (--json-output) specifies default console output as JSON format."
            },
            UsageExamples = new[]
            {
                $">{ExecutableName} -{setUipDataPathCommandName} \"path\" "
            },
            Command = new Commands.CommandSetUipDataPath(),
            Parameters =
            [
                new Parameter
                {
                    Name = "j"
                },
                new Parameter
                {
                    Name = "json-output"
                },
                new Parameter
                {
                    Name = "d"
                }
            ],
        };
        _SetUipRuntimeDataPath = srdp;
    }

    #region program parameters
    /// <summary>
    /// Global switches, unlike the commands, exist from type initialization on. GetParameterList
    /// therefore always returns them, and ParseArguments accepts them even before Reset has run.
    /// </summary>
    public static ProgramParameter Quiet { get; } = new ProgramParameter
    {
        Name = "quiet",
        Usage = "-quiet",
        Descriptions = new[]
        {
            "Quiet mode. This option will suppress any output other than error messages."
        }
    };
    /// <summary>
    /// Also matched as -? through the extra entry added in GetParameterMap, and set by
    /// ParseArguments when no command is given at all.
    /// </summary>
    public static ProgramParameter Help { get; } = new ProgramParameter
    {
        Name = "help",
        Usage = "-help | -?",
        Descriptions = new[]
        {
            "Displays this help text."
        }
    };

    #endregion program parameters


    /// <summary>
    /// Prints one block per descriptor: a separator of two spaces and 120 dashes, the usage line,
    /// each description indented four spaces, and any examples under an examples heading indented
    /// three spaces. A final separator closes the output. Blocks appear in the order
    /// GetParameterList returns.
    /// </summary>
    public static void WriteUsage()
    {
        var usege = new StringBuilder();
        usege.AppendLine("Usage: " + ExecutableName + " -command --[options]:");
        usege.AppendLine("  commands and options:");

        var fragmentPattern = "  " + new string('-', 120);

        var commandParameters = GetParameterList();
        foreach (var e in commandParameters)
        {
            usege.AppendLine(fragmentPattern);
            usege.AppendFormat("  {0}", e.Usage);
            usege.AppendLine();

            foreach (var detail in e.Descriptions)
            {
                usege.AppendFormat("    {0}", detail);
                usege.AppendLine();
            }
            if (e.UsageExamples.Length > 0)
            {
                usege.AppendLine();
                usege.AppendLine("  examples:");
                foreach (var example in e.UsageExamples)
                {
                    usege.AppendFormat("   {0}", example);
                    usege.AppendLine();
                }
            }
        }
        usege.AppendLine(fragmentPattern);
        Console.WriteLine(usege.ToString());
    }

    /// <summary>
    /// Reads the current value of every public static property; values that are null or not
    /// ProgramParameter fail the type pattern and are skipped. Reflection does not promise a
    /// property order, so callers should not depend on the order of the array.
    /// </summary>
    public static ProgramParameter[] GetParameterList()
    {
        var result = new List<ProgramParameter>();
        var flags = BindingFlags.Static
            | BindingFlags.Public
            | BindingFlags.GetProperty;
        var properties = typeof(ProgramParameters).GetProperties(flags);
        foreach (var e in properties)
        {
            if (e.GetValue(null) is ProgramParameter p)
            {
                result.Add(p);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Keys are descriptor names without the leading dash, plus "?" as an alias for Help.
    /// Dictionary.Add throws if two descriptors share a name.
    /// </summary>
    static Dictionary<string, ProgramParameter> GetParameterMap()
    {
        var result = new Dictionary<string, ProgramParameter>();
        var commandParameters = GetParameterList();
        foreach (var e in commandParameters)
        {
            result.Add(e.Name, e);
        }
        result.Add("?", Help);

        return result;
    }

    /// <summary>
    /// Walks the arguments left to right, tracking the current command and an option still waiting
    /// for its value. A double-dash argument must follow a command and be one of that command's
    /// options, and a single-dash argument switches to another command. A bare argument goes to a
    /// pending option first, otherwise to the current command. Example: -add --r c:\packages sets
    /// Add and its r option, and c:\packages becomes the option's value rather than the command's.
    /// Any unmatched argument throws InvalidOperationException.
    /// </summary>
    public static void ParseArguments(IEnumerable<string> args)
    {
        var parameterMap = GetParameterMap();
        ProgramParameter currentParameter = null;
        Option currentOption = null;
        string optionName = null;

        foreach (var e in args)
        {
            // This test must come before the single-dash test, because every double-dash argument
            // also starts with one dash.
            if (e.StartsWith("--"))
            {
                // option
                if (currentParameter == null)
                {
                    throw new InvalidOperationException("Unknown argument or wrong position: " + e);
                }
                optionName = e.Substring(2);
                if (currentParameter.Parameters.TryGetValue(optionName, out var parameter))
                {
                    parameter.IsSet = true;
                    // The option stays pending so the next bare argument becomes its value; an
                    // option directly followed by another option or command keeps no value.
                    currentOption = new Option(optionName, false);
                    currentParameter.Options.Add(currentOption);
                }
                else
                {
                    throw new InvalidOperationException("Unknown argument: " + e);
                }
                continue;
            }
            if (e.StartsWith("-"))
            {
                // new program parameter
                if (parameterMap.TryGetValue(e.Substring(1), out var parameter))
                {
                    parameter.IsSet = true;
                    currentParameter = parameter;
                    // Clearing the pending option keeps a value after the new command from being
                    // assigned to an option of the previous command.
                    currentOption = null;
                }
                else
                {
                    throw new InvalidOperationException("Unknown argument: " + e);
                }
                continue;
            }
            if (currentOption != null)
            {
                currentOption.Value = e;
                // An option takes exactly one value; further bare arguments fall through to the
                // current command.
                currentOption = null;
                continue;
            }
            if (currentParameter != null)
            {
                // parameter value
                if (string.IsNullOrEmpty(currentParameter.Value))
                {
                    currentParameter.Value = e;
                }
                else
                {
                    // Extra values are appended with one space, e.g. -remove g1 g2 leaves Value as
                    // "g1 g2".
                    currentParameter.Value = currentParameter.Value + " " + e;
                }
                continue;
            }
            throw new InvalidOperationException("Unknown argument: " + e);
        }
        // Any argument before a command throws, so this is reached only with an empty argument
        // list, which counts as a request for help.
        if (currentParameter == null)
        {
            Help.IsSet = true;
        }
    }
}
