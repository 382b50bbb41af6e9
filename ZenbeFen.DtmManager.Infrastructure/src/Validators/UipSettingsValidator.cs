/*
 * Validates settings for running a UIP host under a chosen account, in three steps that each add
 * conflicts to Result. The data storage path must not be blank, and the host executable must exist
 * beside this assembly. The host is then started with a validation switch in the expanded storage
 * folder, and its exit code is mapped to conflicts. The last two steps are skipped once a critical
 * conflict exists, so the host is never launched after an earlier failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using CriticalConflict = ZenbeFen.DtmManager.Interfaces.CriticalConflict;

namespace ZenbeFen.DtmManager.Infrastructure.Validators
{
    public class UipSettingsValidator : BaseValidator<IUipSettingsLogic>
    {
        /// <summary>
        /// Exit codes the host returns for the validation switch; any other code is reported as an
        /// unexpected exit.
        /// </summary>
        private static class ValidationExitCode
        {
            public const int AllOk = 100200;
            public const int AccessDenied = 100201;
            public const int WorkingDirectoryNotExists = 100202;
            public const int CannotWrite = 100203;
            public const int CannotRead = 100204;
            public const int CannotDelete = 100205;
        }

        private readonly ILoggerFacade _Logger;

        private const string UipHost = "Fdi.Ui.UipHost.MSIL.exe";

        private const string UipHostValidateSwitch = "VALIDATE_WORKING_FOLDER_ACCESS";

        public UipSettingsValidator(ILoggerFacade logger, IUipSettingsLogic item) : base(item)
        {
            _Logger = logger;
        }

        public override void Validate()
        {
            EnsureUipDataPathNotEmpty();
            EnsureUipHostExistsIfNecessary();
            EnsureUipHostConfigurationIfNecessary();
        }

        private void EnsureUipDataPathNotEmpty()
        {
            if (string.IsNullOrWhiteSpace(Item.DataStorageLocation))
                Result.Add(new CriticalConflict("Data storage location can not be empty"));
        }

        private void EnsureUipHostConfigurationIfNecessary()
        {
            if (Result.IsCriticalExists)
                return;

            EnsureUipHostConfiguration();
        }

        private void EnsureUipHostConfiguration()
        {
            // A custom account needs a non-blank user name and a non-null password. With the
            // current user both are passed as null, so the host runs under the caller's account.
            if (!Item.IsCurrentUserUsed && string.IsNullOrWhiteSpace(Item.UserName))
            {
                Result.Add(new CriticalConflict("Custom user name can not be empty"));
                LogConflicts();
                return;
            }
            if (!Item.IsCurrentUserUsed && Item.UserPassword == null)
            {
                Result.Add(new CriticalConflict("Custom user password can not be empty"));
                LogConflicts();
                return;
            }
            var accountSource = Item.AccountSource;
            var userName = Item.IsCurrentUserUsed ? null : Item.UserName;
            var userPassword = Item.IsCurrentUserUsed ? null : Item.UserPassword;
            // Environment variables in the stored path, written as %NAME%, are expanded before the
            // path is used as the working directory.
            var workDir = System.Environment.ExpandEnvironmentVariables(Item.DataStorageLocation);

            // UseShellExecute must be false for the user name and password to be applied;
            // CreateNoWindow keeps the host hidden.
            var startInfo = new ProcessStartInfo
            {
                FileName = GetUipHostLocation(),
                Arguments = UipHostValidateSwitch,
                Domain = accountSource,
                UserName = userName,
                Password = userPassword,
                WorkingDirectory = workDir,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            try
            {
                var process = Process.Start(startInfo);

                if (process == null)
                {
                    Result.Add(new CriticalConflict("Cannot startup UIP Host with specified settings"));
                    LogConflicts();
                    return;
                }

                // Waits up to 600000 ms, i.e. ten minutes, then kills the host and reports a hang.
                if (!process.WaitForExit(600000))
                {
                    process.Kill();
                    Result.Add(new CriticalConflict("The UIP Host hangup with specified settings"));
                    LogConflicts();
                    return;
                }
                // Read, write and delete failures share one message; e.g. exit code 100203 maps to
                // the privileges conflict.
                switch (process.ExitCode)
                {
                    case ValidationExitCode.AccessDenied:
                        Result.Add(new CriticalConflict("Data storage location can not be accessed"));
                        break;
                    case ValidationExitCode.CannotDelete:
                    case ValidationExitCode.CannotRead:
                    case ValidationExitCode.CannotWrite:
                        Result.Add(new CriticalConflict("Specified user has not enought privileges on data storage location"));
                        break;
                    case ValidationExitCode.WorkingDirectoryNotExists:
                        Result.Add(new CriticalConflict("Data storage location not exists"));
                        break;
                    case ValidationExitCode.AllOk:
                        break;
                    default:
                        Result.Add(new CriticalConflict("The UIP Host exited unexpectedly"));
                        break;
                }
            }
            catch (Exception ex)
            {
                // Start failures, such as rejected credentials or an unusable working folder, land
                // here, and both the full exception text and a summary are recorded.
                Result.Add(new CriticalConflict(ex.ToString()));
                Result.Add(new CriticalConflict("Failed to execute UIP Host with specified settings"));
            }

            LogConflicts();
        }

        /// <summary>
        /// Critical conflicts go to Error and the rest to Warn. Each call logs all of Result, not
        /// just the new entries.
        /// </summary>
        private void LogConflicts()
        {
            foreach (var conflict in Result)
            {
                if (conflict is CriticalConflict)
                    _Logger.Error(conflict.Details, null);
                else
                    _Logger.Warn(conflict.Details, null);
            }
        }

        private void EnsureUipHostExistsIfNecessary()
        {
            if (Result.IsCriticalExists)
                return;

            EnsureUipHostExists();
        }

        private void EnsureUipHostExists()
        {
            try
            {
                // Any exception while probing the file counts the same as the file being absent.
                if (!File.Exists(GetUipHostLocation()))
                    Result.Add(new CriticalConflict("UIP Host application cannot be located"));
            }
            catch
            {
                Result.Add(new CriticalConflict("UIP Host application cannot be located"));
            }
        }

        /// <summary>
        /// When no directory can be taken from the assembly location, the bare file name is
        /// returned and left to the process start rules to resolve.
        /// </summary>
        private string GetUipHostLocation()
        {
            var ourDir = Path.GetDirectoryName(typeof (UipSettingsValidator).Assembly.Location);

            if (!string.IsNullOrWhiteSpace(ourDir))
                return Path.Combine(ourDir, UipHost);

            return UipHost;
        }
    }
}
