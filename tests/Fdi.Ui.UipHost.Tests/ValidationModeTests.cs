using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Fdi.Ui.UipHost.Tests
{
    /// <summary>
    /// Fdi.Ui.UipHost.MSIL.exe VALIDATE_WORKING_FOLDER_ACCESS, as the DtmManager's UIP-settings check
    /// starts it: it writes, reads back and deletes a file in its working folder and tells the
    /// outcome by its exit code (100200 all right, 100203 cannot write, ...). A Linux process keeps
    /// only the low byte of its exit code: 100200 arrives as 104, 100203 as 107.
    /// </summary>
    public class ValidationModeTests : IDisposable
    {
        private const string TestFileName = "UIP123ZXY.test";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "uiphost-" + Guid.NewGuid().ToString("N"));
        private readonly string _hostCopy = Path.Combine(Path.GetTempPath(), "uiphost-exe-" + Guid.NewGuid().ToString("N"));

        public ValidationModeTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Chmod("755", _folder);
            Directory.Delete(_folder, true);
            if (Directory.Exists(_hostCopy))
            {
                Directory.Delete(_hostCopy, true);
            }
        }

        [Fact]
        public void AWritableFolderPassesAndIsLeftClean()
        {
            var exitCode = RunValidation(_folder, asUnprivilegedUser: false);

            Assert.Equal(100200 & 0xFF, exitCode);
            Assert.False(File.Exists(Path.Combine(_folder, TestFileName)));
        }

        [Fact]
        public void AReadOnlyFolderIsReportedAsNotWritable()
        {
            Chmod("555", _folder);

            // root writes into a read-only folder all the same, so the host runs as nobody there.
            var exitCode = RunValidation(_folder, asUnprivilegedUser: Environment.UserName == "root");

            Assert.Equal(100203 & 0xFF, exitCode);
        }

        [Fact]
        public void AnyOtherArgumentStartsTheHostInsteadOfTheCheck()
        {
            // The check runs only for exactly one, case-sensitive argument; any other starts the host mode,
            // which under Mono ends at a TypeLoadException (no WPF) before it reaches a UIP service, and never
            // writes the test file.
            var exitCode = Run(_folder, false, "validate_working_folder_access");

            Assert.NotEqual(100200 & 0xFF, exitCode);
            Assert.False(File.Exists(Path.Combine(_folder, TestFileName)));
        }

        private int RunValidation(string workingFolder, bool asUnprivilegedUser)
        {
            return Run(workingFolder, asUnprivilegedUser, "VALIDATE_WORKING_FOLDER_ACCESS");
        }

        private int Run(string workingFolder, bool asUnprivilegedUser, string arguments)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UipHost", "Fdi.Ui.UipHost.MSIL.exe");
            Assert.True(File.Exists(exe), exe + " is missing");
            if (asUnprivilegedUser)
            {
                // nobody may not enter the folders above the checkout (a 0700 home or temp folder): the host runs
                // from a copy of its folder beside the working folder, which all may read.
                Directory.CreateDirectory(_hostCopy);
                foreach (var file in Directory.GetFiles(Path.GetDirectoryName(exe)))
                {
                    File.Copy(file, Path.Combine(_hostCopy, Path.GetFileName(file)));
                }
                exe = Path.Combine(_hostCopy, Path.GetFileName(exe));
            }

            var monoCommand = "mono \"" + exe + "\" " + arguments;
            var startInfo = asUnprivilegedUser
                ? new ProcessStartInfo("setpriv", "--reuid=65534 --regid=65534 --clear-groups " + monoCommand)
                : new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
            startInfo.WorkingDirectory = workingFolder;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            using (var process = Process.Start(startInfo))
            {
                process.StandardOutput.ReadToEndAsync();
                process.StandardError.ReadToEndAsync();
                Assert.True(process.WaitForExit(60000), "the UIP host did not end");
                return process.ExitCode;
            }
        }

        private static void Chmod(string mode, string path)
        {
            using (var process = Process.Start(new ProcessStartInfo("chmod", mode + " \"" + path + "\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }
    }
}
