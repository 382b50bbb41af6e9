/*
 * Serves as the entry point and has two modes. With exactly one argument,
 * VALIDATE_WORKING_FOLDER_ACCESS, it checks the current directory and ends the process with an
 * exit code. Any other arguments are passed to Fdi.Ui.UipHost.Program.Main with a null browser
 * factory and configuration. The checks run in a fixed order: permission demand, directory
 * existence, writing, reading back, then deletion. The first check that fails exits with its own
 * code, so no later check runs.
 */
using System;
using System.IO;
using System.Security.Permissions;

using Fdi.Ui.Web.Backend.Configuration;

namespace Fdi.Ui.UipHost.MSIL
{
    using Fdi.Ui.DefaultUipManager.Web;

    internal class Program
    {
        #region Methods

        private static void Main(string[] args)
        {
            if (ValidationArgumentSpecified(args))
            {
                // The same data string goes to both the write and the read step, so the read step
                // can confirm the file holds exactly what was written.
                string file = Path.Combine(Environment.CurrentDirectory, "UIP123ZXY.test");

                EnsureAccessGranted();
                EnsureWorkingDirectoryExists();
                EnsureCanWriteData(file, "UIP stored test data =$$%%##@@1234567890=");
                EnsureCanReadData(file, "UIP stored test data =$$%%##@@1234567890=");
                EnsureCanDeleteData(file);

                // Only reached if every check passed, because each failure calls Environment.Exit
                // first. Exiting here also keeps validation mode from falling through to the
                // normal start below.
                Environment.Exit(ValidationExitCode.AllOk);
            }

            Fdi.Ui.UipHost.Program.Main(args, (IWebBrowserControlFactory)null, (UipWebConfiguration)null);
        }

        private static bool ValidationArgumentSpecified(string[] args)
        {
            // The match is exact and case-sensitive. Null, extra arguments or any other value lead
            // to a normal start.
            return args != null && args.Length == 1 && args[0] == "VALIDATE_WORKING_FOLDER_ACCESS";
        }

        private static void EnsureAccessGranted()
        {
            try
            {
                FileIOPermission permission =
                    new FileIOPermission(FileIOPermissionAccess.AllAccess, Environment.CurrentDirectory);

                // Demand throws if full access to the directory is not granted. The catch below
                // maps any exception to AccessDenied.
                permission.Demand();
            }
            catch
            {
                Environment.Exit(ValidationExitCode.AccessDenied);
            }
        }

        private static void EnsureWorkingDirectoryExists()
        {
            if (!Directory.Exists(Environment.CurrentDirectory))
            {
                Environment.Exit(ValidationExitCode.WorkingDirectoryNotExists);
            }
        }

        private static void EnsureCanWriteData(string file, string data)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(file))
                {
                    sw.Write(data);
                }
            }
            catch
            {
                Environment.Exit(ValidationExitCode.CannotWrite);
            }
        }

        private static void EnsureCanReadData(string file, string data)
        {
            try
            {
                using (StreamReader sr = new StreamReader(file))
                {
                    // A read that succeeds but returns different content counts as a read failure
                    // too.
                    if (sr.ReadToEnd() != data)
                    {
                        Environment.Exit(ValidationExitCode.CannotRead);
                    }
                }
            }
            catch
            {
                Environment.Exit(ValidationExitCode.CannotRead);
            }
        }

        private static void EnsureCanDeleteData(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch
            {
                Environment.Exit(ValidationExitCode.CannotDelete);
            }
        }

        #endregion Methods

        #region ClassFiles

        /// <summary>
        /// The success code is 100200. Failure codes run from 100201 to 100205 in the same order
        /// the checks are called.
        /// </summary>
        private static class ValidationExitCode
        {
            #region Constants

            public const int AccessDenied = 100201;

            public const int AllOk = 100200;
            public const int CannotWrite = 100203;
            public const int CannotRead = 100204;
            public const int CannotDelete = 100205;
            public const int WorkingDirectoryNotExists = 100202;

            #endregion Constants
        }

        #endregion ClassFiles
    }
}
