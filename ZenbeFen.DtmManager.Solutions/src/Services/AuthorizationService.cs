/*
 * Guards the application with a single password that is stored encrypted in the option table under
 * "DTM_MANAGER_PASSWORD". Each login attempt decrypts the stored value and compares it with the
 * input. Failed attempts are counted in memory against a limit of three. Each assignment of true
 * to IsAuthorized publishes "UserAuthenticated". That happens on a correct password, on a
 * "ResetWithSuccess" event, and when IsPasswordUsed finds no password. SetPassword and
 * ClearPassword edit the option row inside DoInTransaction.
 */
using System;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces;
using Columns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Option.Columns;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    internal class AuthorizationService : IAuthorizationService
    {
        private readonly IPasswordCrypter _Crypter;
        /// <summary>
        /// Counts every Authorize call that passes the limit check, successful or not; nothing in
        /// this class resets it.
        /// </summary>
        private int _LoginAttempts;
        private bool _IsAuthorized;
        private readonly IEventAggregator _EventAggregator;

        public bool IsAuthorized
        {
            get { return _IsAuthorized; }
            // Only true publishes, and it publishes again on every true assignment even if already
            // authorized.
            private set
            {
                _IsAuthorized = value;

                if (_IsAuthorized)
                {
                    _EventAggregator.Publish("UserAuthenticated",this);
                }
            }
        }

        private readonly IDataAccessService _DataAccessService;
        private int _LoginAttemptsLimit = 3;

        public AuthorizationService(IPasswordCrypter crypter, IDataAccessService dataAccessService, IEventAggregator eventAggregator)
        {
            _Crypter = crypter;
            _DataAccessService = dataAccessService;
            _EventAggregator = eventAggregator;
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            _EventAggregator.Subscribe("ResetWithSuccess",OnResetWithSuccess,true);
        }

        public Task AuthorizeAsync(SecureString secureString)
        {
            return Task.Run(() => Authorize(secureString));
        }

        private void Authorize(SecureString secureString)
        {
            // An authorized caller returns at once, so no attempt is counted and the password is
            // not checked again.
            if (IsAuthorized)
            {
                return;
            }

            ThrowBeforeAuthorizeIfNeccesary();

            // The count rises before the lookup, so a lookup or decrypt failure still uses up an
            // attempt.
            _LoginAttempts++;

            var row =
                _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "DTM_MANAGER_PASSWORD", 1).FirstOrDefault();

            // With no stored password row, the attempt fails and ThrowIfNeccesary reports a wrong
            // password.
            if (row == null)
            {
                IsAuthorized = false;
            }
            else
            {
                IsAuthorized = _Crypter.IsEqual(secureString, _Crypter.Decrypt(row.OptionValue));
            }

            ThrowIfNeccesary();
        }

        private void OnResetWithSuccess(object obj)
        {
           IsAuthorized = true;
        }

        private void ThrowBeforeAuthorizeIfNeccesary()
        {
            // After three failures the count is 3 and 3 - 3 = 0, so every later call throws here
            // without counting, and the count stays at 3.
            if (_LoginAttemptsLimit - _LoginAttempts == 0)
            {
                throw new DtmAuthorizeDenyException(LocalizationHelper.L("Wrong password"));
            }
        }

        private void ThrowIfNeccesary()
        {
            if (!IsAuthorized)
            {
                // Traced with a limit of 3: the first failure leaves 2 ("2 attempts left"), the
                // second 1 ("1 attempt left"), and the third 0, which throws
                // DtmAuthorizeDenyException instead.
                int attemptsLeft = _LoginAttemptsLimit - _LoginAttempts;
                if (attemptsLeft == 0)
                {
                    throw new DtmAuthorizeDenyException(LocalizationHelper.L("Wrong password"));
                }

                throw new DtmSecurityException(
                    $"{LocalizationHelper.L("Wrong password")} ({attemptsLeft} {(attemptsLeft > 1 ? LocalizationHelper.L("attempts") : LocalizationHelper.L("attempt"))} {LocalizationHelper.L("left")})");
            }
        }

        public void SetPassword(SecureString secureString)
        {
            // Removing any old row before adding the new one keeps a single password row, and the
            // transaction groups both steps; IsAuthorized is left unchanged.
            _DataAccessService.DoInTransaction(() => SetPasswordInternal(secureString));
        }

        private void SetPasswordInternal(SecureString secureString)
        {
            var row =
                _DataAccessService.DataBaseFacade.OptionRepository.
                    Find(x => x.OptionName == "DTM_MANAGER_PASSWORD", 1).FirstOrDefault();

            if (row != null)
            {
                _DataAccessService.DataBaseFacade.OptionRepository.Remove(row);
            }

            var encryptedText = _Crypter.Encrypt(secureString);

            row = new Columns() {OptionName = "DTM_MANAGER_PASSWORD", OptionValue = encryptedText};

            _DataAccessService.DataBaseFacade.OptionRepository.Add(row);
        }

        /// <summary>
        /// Doubles as an unlock: with no password stored it sets IsAuthorized and publishes
        /// "UserAuthenticated" on every call.
        /// </summary>
        public bool IsPasswordUsed()
        {
            var row =
                _DataAccessService.DataBaseFacade.OptionRepository.
                    Find(x => x.OptionName == "DTM_MANAGER_PASSWORD", 1).FirstOrDefault();

            bool result = row != null;

            if (!result)
            {
                IsAuthorized = true;
            }

            return result;
        }

        /// <summary>
        /// Removes the stored row if present; an absent row is a no-op, and the current
        /// IsAuthorized state is kept.
        /// </summary>
        public void ClearPassword()
        {
            _DataAccessService.DoInTransaction(ClearPasswordInternal);
        }

        private void ClearPasswordInternal()
        {
            var row =
                _DataAccessService.DataBaseFacade.OptionRepository.
                    Find(x => x.OptionName == "DTM_MANAGER_PASSWORD", 1).FirstOrDefault();

            if (row != null)
            {
                _DataAccessService.DataBaseFacade.OptionRepository.Remove(row);
            }
        }
    }
}
