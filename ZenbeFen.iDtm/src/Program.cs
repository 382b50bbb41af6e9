/*
 * Runs the command-line tool: parses the arguments into the static ProgramParameters, then
 * executes the command of every set parameter in list order and returns the last executed
 * command's exit code unless Quiet is set. Failures are reported to standard error with their
 * inner-exception chain and become ExitCode.Failure. An instance built with storeOutput true
 * echoes name, version and arguments, gathers command output in Output instead of printing it, and
 * ends with a timing line; Main uses the private constructor, so none of that happens there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using ZenbeFen.iDtm.CLI;
using ZenbeFen.iDtm.Commands;

namespace ZenbeFen.iDtm
{
    public class Program
    {
        public static readonly AssemblyName AssemblyName;
        /// <summary>
        /// Static but recreated by each Program instance, so a new run starts with empty header and
        /// warning text.
        /// </summary>
        public static StringBuilder Header { get; private set; }
        public static StringBuilder Warnings { get; private set; }

        static Program()
        {
            AssemblyName = Assembly.GetExecutingAssembly().GetName();
        }

        /// <summary>
        /// The private constructor leaves _StoreOutput false and _Stopwatch null; the stopwatch is
        /// read only when _StoreOutput is true.
        /// </summary>
        internal static int Main(string[] args)
        {
            var program = new Program();
            return program.RunMain(args, out var _);
        }


        private readonly bool _StoreOutput;
        private readonly Stopwatch _Stopwatch;
        private string _Output;
        private static string GetTimeStamp()
        {
            var ts = DateTime.Now;
            // Milliseconds are padded to four digits, e.g. 09:05:03 with 42 ms gives 09h 05m
            // 03.0042s.
            return string.Format("{0:D2}h {1:D2}m {2:D2}.{3:D4}s ", ts.Hour, ts.Minute, ts.Second, ts.Millisecond);
        }

        public string Output => _Output;
        public Program(bool storeOutput) : this()
        {
            _StoreOutput = storeOutput;
            _Stopwatch = Stopwatch.StartNew();
        }

        private Program():base()
        {
            Header = new StringBuilder();
            Warnings = new StringBuilder();
        }
        public int RunMain(string[] args, out string error)
        {
            error = null;

            ExitCode result;
            try
            {
                if (_StoreOutput)
                {
                    Console.WriteLine(string.Format("{0} v. {1}", AssemblyName.Name, AssemblyName.Version));
                    for (int i = 0; i < args.Length; i++)
                    {
                        Console.WriteLine(string.Format("arg[{0}]={1}", i, args[i]));
                    }
                }
                result = RunInternal(args);
            }
            catch (Exception ex) when (!(ex is ThreadAbortException || ex is StackOverflowException || ex is OutOfMemoryException))
            {
                //Output was not written properly, e.g. an warning test during parameter parsing
                if (Warnings.Length > 0)
                {
                    Console.Error.Write(Warnings);
                }
                // The returned text also reaches the caller through error; ThreadAbortException,
                // StackOverflowException and OutOfMemoryException skip this handler and propagate.
                error =Error(ex, "Error: ");
                result = ExitCode.Failure;
            }

            if (_StoreOutput)
            {
                var timestamp = GetTimeStamp();
                Console.WriteLine(string.Format("{0} completed with exitCode {1}({2}) ({3} ms) {4}", AssemblyName.Name, (int)result, result, _Stopwatch.ElapsedMilliseconds, timestamp));
                Console.WriteLine("");
            }
            return (int)result;
        }
        
        private ExitCode RunInternal(string[] args)
        {
            var statusCode = ExitCode.Success;
            // ProgramParameters is static, so it is reset before parsing to drop values left from
            // an earlier run in the same process.
            ProgramParameters.Reset();
            ProgramParameters.ParseArguments(args);
            if (!ProgramParameters.Quiet.IsSet)
            {
                WriteProgramHeader();
            }
            // Help ends the run with Success before any command executes.
            if (ProgramParameters.Help.IsSet)
            {
                ProgramParameters.WriteUsage();
                return ExitCode.Success;
            }

            var list = ProgramParameters.GetParameterList();
            foreach (var programParameter in list)
            {
                if (!programParameter.IsSet)
                {
                    continue;
                }

                if (programParameter.Command == null)
                {
                    continue;
                }
                // statusCode takes each executed command's code in turn, so Success then Failure
                // returns Failure, while Failure then Success returns Success; with Quiet set,
                // results are neither recorded nor printed and the code stays Success.
                var output = programParameter.Command.Execute();
                
                if (ProgramParameters.Quiet.IsSet)
                {
                    continue;
                }

                statusCode = output.ExitCode;
                if (_StoreOutput)
                {
                    _Output += output?.ToString();
                }
                else
                {
                    Console.WriteLine(output);
                }
            }
            return statusCode;
        }







        /// <summary>
        /// Writes the prefixed message and recurses into the inner exception with prefix " - " and
        /// no blank line, stopping when the inner is absent or repeats the message without a
        /// further inner. The help hint appears only at that last level unless printHelp is false
        /// or Quiet is set; the same text, joined across levels, is returned.
        /// </summary>
        private string Error(Exception ex, string prefix, bool printHelp = true, TextWriter errorOutput = null, bool newLine = true)
        {
            errorOutput = errorOutput ?? Console.Error;
            string text = null;

            if (newLine)
            {
                errorOutput.WriteLine();
            }
            errorOutput.WriteLine(prefix + ex.Message);
            text += prefix + ex.Message;

            var exInner = ex.InnerException;
            if (exInner != null && (exInner.Message != ex.Message || exInner.InnerException != null))
            {
                text +=Error(ex.InnerException, " - ", printHelp, errorOutput, newLine: false);
            }
            else if (printHelp && !ProgramParameters.Quiet.IsSet)
            {
                errorOutput.WriteLine();
                var assemblyLocation = typeof(Program).Assembly.Location;
                var assemblyName = Path.GetFileName(assemblyLocation);
                var help = "For more help, call '" + assemblyName + " -?'";
                errorOutput.WriteLine(help);
                text = text + help + Environment.NewLine;
            }
            return text;
        }

        /// <summary>
        /// Only appends to the static Header builder; nothing here writes it to the console.
        /// </summary>
        private void WriteProgramHeader()
        {
            var assembly = typeof(Program).Assembly;
            var version = assembly.GetName().Version;
            Header.AppendLine($"iDtm Application {version}");
            Header.AppendLine("Copyright (c) ZenbeFen GmbH.  All rights reserved.");
            Header.AppendLine();
        }
    }
}
