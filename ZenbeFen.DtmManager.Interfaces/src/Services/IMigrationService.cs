/*
 * Runs migration for the chosen MigrationActions flags and imports default packages and licences.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System.Threading.Tasks;

    public interface IMigrationService
    {
        Task MigrateAsync(MigrationActions migrationActions);

        void ImportDefaultPackagesAndLicenses();
    }
}
