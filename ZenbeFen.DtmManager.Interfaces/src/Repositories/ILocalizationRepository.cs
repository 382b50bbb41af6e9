/*
 * Reads and writes stored translations per language, either all of one language or only those for
 * a single key.
 */
namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System.Collections.Generic;

    public interface ILocalizationRepository
    {
        IEnumerable<DbTranslation> GetTranslations(string key, string language);

        IEnumerable<DbTranslation> GetTranslations(string language);

        void AddTranslations(string language, Dictionary<string, string> translations);
    }
}
