/*
 * Reads and updates UIP records and the UIP-related option rows through the data access service.
 * Each UIP row becomes a DTO by mapping the row and looking up its assembly and runtime, and the
 * owning package is added when one is given. Execution credentials and the temporary data path are
 * stored as named options. Saving first validates the settings into the caller's Conflicts, then
 * removes and rewrites the options inside one transaction. Reading maps those options back, and
 * NO_UIP_EXECUTION_CREDENTIALS equal to "1" selects the current user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using ZenbeFen.DtmManager.Infrastructure.CustomProcessingLogic;
using ZenbeFen.DtmManager.Infrastructure.Validators;
using ZenbeFen.DtmManager.Interfaces;
using Columns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Uip.Columns;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Solutions.MappingProviders;
using ZenbeFen.FdiDtm.Common.Extension;
using UipObject = ZenbeFen.DtmManager.Interfaces.TransferObjects.UipObject;
using AssemblyObject = ZenbeFen.DtmManager.Interfaces.TransferObjects.AssemblyObject;
using RuntimeObject = ZenbeFen.DtmManager.Interfaces.TransferObjects.RuntimeObject;
using OptionColumns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Option.Columns;
using PackageColumns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Package.Columns;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    class UipService : IUipService
    {
        private readonly IPasswordCrypter _Crypter;
        private readonly ILoggerFacade    _Logger;

        private readonly IDataAccessService _DataAccessService;

        public UipService(IDataAccessService dataAccessService, IPasswordCrypter crypter, ILoggerFacade logger)
        {
            _Crypter           = crypter;
            _Logger            = logger;
            _DataAccessService = dataAccessService;
        }

        /// <summary>
        /// Maps rows in input order, and an empty input gives an empty list. A row whose assembly
        /// or runtime is missing throws, which ends the whole call.
        /// </summary>
        private ICollection<UipObject> CreateUipObjects(IEnumerable<Columns> uips, PackageColumns package = null)
        {
            var uipLogics = new List<UipObject>();
            foreach (var uip in uips)
            {
                var uipLogic = CreateUipObject(uip, package);
                uipLogics.Add(uipLogic);
            }
            return uipLogics;
        }

        /// <summary>
        /// The package is attached only when one is given, so results from GetByGuid have no
        /// Package.
        /// </summary>
        private UipObject CreateUipObject(Columns uip, PackageColumns package)
        {
            var uipObject = UipMapper.MapToDto(uip);

            uipObject.Assembly = GetAssembly(uip);
            uipObject.Runtime = GetRuntime(uip);
            if (package != null)
            {
                uipObject.Package = PackageMapper.MapToDto(package);
            }
            return uipObject;
        }

        private RuntimeObject GetRuntime(Columns uip)
        {
            // Takes the first runtime matching the row's idRuntime and throws a DtmException
            // naming the UIP guid when there is none, rather than returning a DTO without a
            // runtime.
            var runtime = _DataAccessService.DataBaseFacade.RuntimeRepository.Find(x => x.idRuntime == uip.idRuntime, 1).FirstOrDefault();
            if (runtime == null)
            {
                throw new Infrastructure.DtmException($"Runtime for uip {uip.UipGuid} not found");
            }

            return RuntimeMapper.MapToDto(runtime);
        }


        public ICollection<UipObject> GetByPackage(PackageColumns package)
        {
            // Gathers the UIPs whose idPackage equals package.Id, and each one gets its own
            // Package DTO mapped from the given package.
            var findResult = _DataAccessService.DataBaseFacade.UipRepository.Find(x => x.idPackage == package.Id);

            return CreateUipObjects(findResult, package);
        }

        private AssemblyObject GetAssembly(Columns uip)
        {
            // Uses the same lookup as GetRuntime, keyed by idAssembly.
            var assembly = _DataAccessService.DataBaseFacade.AssemblyRepository.Find(x => x.idAssembly == uip.idAssembly, 1).FirstOrDefault();
            if (assembly == null)
            {
                throw new Infrastructure.DtmException($"Assembly for uip {uip.UipGuid} not found");
            }

            return AssemblyMapper.MapToDto(assembly) ;
        }

        public void SetRestriction(UipObject uipObject, bool isRestricted)
        {
            try
            {
                // Runs in a transaction. A read-only data access service throws a DtmException,
                // which the empty catch below swallows, so the call then changes nothing and
                // reports nothing.
                _DataAccessService.DoInTransaction(() =>
                {
                    if (_DataAccessService.IsReadOnly)
                    {
                        throw new Infrastructure.DtmException();
                    }

                    // Every row with the GUID is updated, not just one. uipObject is remapped from
                    // each row, so it ends up holding the values of the last row.
                    foreach (var uip in _DataAccessService.DataBaseFacade.UipRepository.Find(columns => columns.UipGuid == uipObject.UipGuid))
                    {

                        if (isRestricted)
                        {
                            // A restriction is stored as the UTC time it was set, and lifting it
                            // writes null.
                            uip.Restricted = DateTime.UtcNow;
                        }
                        else
                        {
                            uip.Restricted = null;

                        }

                        _DataAccessService.DataBaseFacade.UipRepository.Update(uip);
                        UipMapper.MapToDto(uip, uipObject);

                    }
                });
            }
            catch (Infrastructure.DtmException)
            {

            }
        }


        public void Update(UipObject uipObject)
        {

            try
            {
                _DataAccessService.DoInTransaction(() =>
                {
                    // Reads the row by Id and copies it onto uipObject, which refreshes the DTO
                    // from the database. Nothing is written back, and a DtmException from the
                    // lookup is swallowed.
                    var findById = _DataAccessService.DataBaseFacade.UipRepository.FindById(uipObject.Id);
                    UipMapper.MapToDto(findById, uipObject);
                });
            }
            catch (Infrastructure.DtmException)
            {

            }



        }

        public ICollection<UipObject> GetByGuid(string guid)
        {
                var findResult = _DataAccessService.DataBaseFacade.UipRepository.Find(x => x.UipGuid == guid);
                return CreateUipObjects(findResult);
         }

        public Task<IUipSettingsLogic> GetSettingsAsync()
        {
            // GetSettings runs on a thread-pool thread, so the option reads happen off the
            // caller's thread.
            return Task.Run(() => GetSettings());
        }

        public void SetDefaultUipSettings()
        {
            //remove obsolete settings
            try
            {
                _Logger.Info("SetDefaultUipSettings started");

                var optionRepository = _DataAccessService.DataBaseFacade.OptionRepository;
                // Existing rows are removed before the defaults are added, so the Add calls below
                // do not stack a second row for the same name.
                var option = optionRepository.Find(x => x.OptionName == "UIP_TEMP_DATA_PATH", 1).FirstOrDefault();
                if (option != null)
                {
                    _Logger.Info("Removing UIP_TEMP_DATA_PATH");
                    optionRepository.Remove(option);
                }

                var option2 = optionRepository.Find(x => x.OptionName == "NO_UIP_EXECUTION_CREDENTIALS", 1).FirstOrDefault();
                if (option2 != null)
                {
                    _Logger.Info("Removing NO_UIP_EXECUTION_CREDENTIALS");
                    optionRepository.Remove(option2);
                }

                //Add default settings
                var destDefaultPath = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location).ToDtmDataPath(), "UipRuntimeData");
                // The default path is the UipRuntimeData folder under the assembly directory after
                // ToDtmDataPath converts it. Stored username and password options are left in
                // place, but the "1" flag makes LoadExecutionCredentials ignore them.
                _Logger.Info("Adding UIP_TEMP_DATA_PATH: " + destDefaultPath);
                optionRepository.Add(new OptionColumns { OptionName  = "UIP_TEMP_DATA_PATH", OptionValue = destDefaultPath });
                _Logger.Info("Adding NO_UIP_EXECUTION_CREDENTIALS: 1");
                optionRepository.Add(new OptionColumns { OptionName  = "NO_UIP_EXECUTION_CREDENTIALS", OptionValue = "1" });
            }
            catch (AggregateException e)
            {
                // Errors are logged and not rethrown, and these writes run outside a transaction,
                // so a failure partway can leave the old options removed without the defaults
                // added.
                _Logger.Error("-", e);
                if (e.InnerExceptions.Count > 0)
                {
                    // Only the first inner exception is logged.
                    _Logger.Error("Inner exception ", e.InnerExceptions[0]);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Exception", e);
            }
            finally
            {
                _Logger.Info("SetDefaultUipSettings completed");
            }
        }

        private IUipSettingsLogic GetSettings()
        {
            var ret = new UipSettingsLogic();
            LoadExecutionCredentials(ret);

            LoadTempDataPath(ret);

            return ret;
        }

        public Task SetSettingsAsync(IUipSettingsLogic settings, Conflicts conflicts)
        {
            return Task.Run(() =>
            {
                SetSettings(settings, conflicts);
            });
        }

        private void SetSettings(IUipSettingsLogic settings, Conflicts conflicts)
        {
            // The validator writes its findings into the caller's conflicts object, so the caller
            // sees them after the task completes.
            var uipSettingsValidator = new UipSettingsValidator(_Logger, settings)
            {
                Result = conflicts
            };
            uipSettingsValidator.Validate();
            // Any critical conflict stops the save before the transaction starts. Every conflict,
            // critical or not, is logged as an error.
            if (conflicts.IsCriticalExists)
            {
                foreach (var conflict in conflicts)
                {
                    _Logger.Error("Conflict while storing the UipSettings: " + conflict.Details);
                }
                return;
            }

            // Both option groups are rewritten in one transaction, credentials first.
            _DataAccessService.DoInTransaction(() =>
            {
                SetExecutionCredential(settings);


                SetTempDataPath(settings);
            });
        }

        private void LoadTempDataPath(UipSettingsLogic settings)
        {
            OptionColumns option = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "UIP_TEMP_DATA_PATH", 1).FirstOrDefault();

            // A missing option gives a null DataStorageLocation.
            settings.DataStorageLocation = option?.OptionValue;
        }

        private void SetTempDataPath(IUipSettingsLogic settings)
        {
            OptionColumns option = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "UIP_TEMP_DATA_PATH", 1).FirstOrDefault();

            // The old row is removed first, so a blank or whitespace location clears the option
            // instead of keeping the old value.
            if (option != null)
            {
                _DataAccessService.DataBaseFacade.OptionRepository.Remove(option);
            }

            if (string.IsNullOrWhiteSpace(settings.DataStorageLocation))
            {
                return;
            }


            _DataAccessService.DataBaseFacade.OptionRepository.Add(new OptionColumns
            {
                OptionName  = "UIP_TEMP_DATA_PATH",
                OptionValue = settings.DataStorageLocation
            });
        }

        private void LoadExecutionCredentials(UipSettingsLogic settings)
        {
            var noCredentials = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "NO_UIP_EXECUTION_CREDENTIALS", 1).FirstOrDefault();

            // if optional exists as true or nothing => current user is used
            if (noCredentials != null && noCredentials.OptionValue == "1")
            {
                settings.UseCurrentUser();
                return;
            }

            // When neither the flag nor a username is stored, the method returns without choosing
            // a user and leaves the settings object as it was built.
            OptionColumns usernameData = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "UIP_EXECUTION_USERNAME", 1).FirstOrDefault();
            if (usernameData == null)
            {
                return;
            }

            OptionColumns passwordData = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "UIP_EXECUTION_PASSWORD", 1).FirstOrDefault();
            // The stored value is the encrypted text written by AddExecutionCredential, decrypted
            // here into a SecureString.
            SecureString password = _Crypter.Decrypt(passwordData.OptionValue);
            settings.UseCustomUser(usernameData.OptionValue, password);
        }

        private void SetExecutionCredential(IUipSettingsLogic settings)
        {
            // All three credential options are removed before writing. Switching from a custom
            // user to the current user therefore leaves no stale username or password, and
            // switching back leaves no stale flag.
            RemoveExecutionCredential();

            AddExecutionCredential(settings);
        }

        private void RemoveExecutionCredential()
        {
            OptionColumns username = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "UIP_EXECUTION_USERNAME", 1).FirstOrDefault();
            if (username != null)
            {
                _DataAccessService.DataBaseFacade.OptionRepository.Remove(username);
            }

            OptionColumns password = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "UIP_EXECUTION_PASSWORD", 1).FirstOrDefault();
            if (password != null)
            {
                _DataAccessService.DataBaseFacade.OptionRepository.Remove(password);
            }

            OptionColumns noCredentials = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "NO_UIP_EXECUTION_CREDENTIALS", 1).FirstOrDefault();
            if (noCredentials != null)
            {
                _DataAccessService.DataBaseFacade.OptionRepository.Remove(noCredentials);
            }
        }

        private void AddExecutionCredential(IUipSettingsLogic settings)
        {
            var optionRepository = _DataAccessService.DataBaseFacade.OptionRepository;
            // Current-user mode stores only the "1" flag. Custom mode stores FullUserName and the
            // encrypted password, never the plain password.
            if (settings.IsCurrentUserUsed)
            {
                optionRepository.Add(new OptionColumns { OptionName = "NO_UIP_EXECUTION_CREDENTIALS", OptionValue = "1" });
            }
            else
            {
                var password = _Crypter.Encrypt(settings.UserPassword);
                optionRepository.Add(new OptionColumns
                {
                    OptionName  = "UIP_EXECUTION_USERNAME",
                    OptionValue = settings.FullUserName
                });

                optionRepository.Add(new OptionColumns
                {
                    OptionName  = "UIP_EXECUTION_PASSWORD",
                    OptionValue = password
                });
            }
        }
    }
}
