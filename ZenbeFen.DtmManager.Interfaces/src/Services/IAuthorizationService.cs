/*
 * Handles an optional password passed as SecureString, and exposes whether access is authorized
 * and whether a password is in use.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System.Security;
    using System.Threading.Tasks;

    public interface IAuthorizationService
    {
        bool IsAuthorized { get; }

        Task AuthorizeAsync(SecureString secureString);

        void SetPassword(SecureString secureString);

        bool IsPasswordUsed();

        void ClearPassword();
    }
}
