/*
 * Turns a key into text for a language and adds translation dictionaries per language.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System.Collections.Generic;

    public interface ILocalizationService
    {
        string Localize(string key, string language);

        void AddLocalization(string language, Dictionary<string, string> translations);
    }
}
