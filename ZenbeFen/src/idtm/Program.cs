/*
 * Entry point of the iDtm command-line tool. It parses the arguments and prints usage when help is
 * requested; otherwise it runs the command of every set parameter in list order and prints each
 * result unless quiet mode is on. RunMain catches any failure, writes it to standard error with
 * its inner exception chain and returns exit code 1; success returns 0.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ZenbeFen.idtm.Commands;
using ZenbeFen.idtm.CLI;

namespace ZenbeFen.idtm
{
    class Program
    {
        /// <summary>
        /// Both builders are static and publicly readable, and they stay null until the constructor
        /// runs inside Main.
        /// </summary>
        public static StringBuilder Header { get; private set; }
        public static StringBuilder Warnings { get; private set; }

        static int Main(string[] args)
        {
            var program = new Program();
            return program.RunMain(args);
        }
        private Program()
        {
            Header = new StringBuilder();
            Warnings = new StringBuilder();
        }

        // Main Entry
        private int RunMain(string[] args)
        {
            try
            {
                RunInternal(args);
            }
            catch (Exception ex)
            {
                // Fatal runtime exceptions are rethrown unhandled instead of being turned into an
                // error message and an exit code.
                if (ex is System.Threading.ThreadAbortException
                    || ex is StackOverflowException
                    || ex is OutOfMemoryException)
                    throw;

                // Collected warnings are shown only on failure, ahead of the error text.
                if (Warnings.Length > 0)
                    Console.Error.Write(Warnings);

                Error(ex, "Error: ");
                return ExitCode.Failure;
            }
            return ExitCode.Success;
        }

        // program parameters
        private void RunInternal(string[] args)
        {
            // Parse Args based on the Command Line Interface Definition
            ProgramParameters.ParseArguments(args);

            // print header beginning with the Version
            if (!ProgramParameters.Quiet.IsSet)
                WriteProgramHeader();

            // Help takes precedence: when it is set, no command runs, even if other parameters are
            // set as well.
            if (ProgramParameters.Help.IsSet)
            {
                ProgramParameters.WriteUsage();
            }
            else
            {
                var args_from_cli = ProgramParameters.GetParameterList();
                foreach (ProgramParameter programParameter in args_from_cli)
                {
                    if (programParameter.IsSet && programParameter.Command != null) // only set arguments are of interest
                    {
                        CommandOutput output = programParameter.Command.Execute();
                        if (!ProgramParameters.Quiet.IsSet)
                        {
                            Console.WriteLine(output);
                        }
                    }
                }
            }
        }

        // error output
        private void Error(Exception ex, string prefix, bool printHelp = true, TextWriter errorOutput = null, bool newLine = true)
        {
            errorOutput = errorOutput ?? Console.Error;
            if (newLine)
                errorOutput.WriteLine();

            errorOutput.WriteLine(prefix + ex.Message);

            var inner = ex.InnerException;
            // The inner exception is printed only when it adds something, either a different
            // message or a further inner exception. For example, an outer "Load failed" with an
            // inner "File not found" prints both lines, the second prefixed with " - ". An inner
            // that repeats the outer message and has nothing below it is skipped.
            if (inner != null && (inner.Message != ex.Message || inner.InnerException != null))
            {
                Error(ex.InnerException, prefix: " - ", printHelp: printHelp, errorOutput: errorOutput, newLine: false);
            }
            else if (printHelp && !ProgramParameters.Quiet.IsSet)
            {
                errorOutput.WriteLine();
                string programPath = typeof(Program).Assembly.Location;
                string programName = Path.GetFileName(programPath);
                errorOutput.WriteLine("For more help, call '{0} -?'", programName);
            }
        }

        // output, header
        private void WriteProgramHeader()
        {
            var version = typeof(Program).Assembly.GetName().Version;
            Header.AppendLine($"iDtm Application {version}");
            Header.AppendLine("Copyright (c) ZenbeFen GmbH.  All rights reserved.");
            Header.AppendLine();
        }

        static class ExitCode
        {
            public const int Success = 0;
            public const int Failure = 1;
        }
    }
}
