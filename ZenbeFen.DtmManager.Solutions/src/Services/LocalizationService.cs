/*
 * Resolves translation keys to text per culture, using a repository and an in-memory cache keyed
 * by (key, culture). The constructor preloads every en-US row. Later lookups check the cache under
 * a lock. On a miss, the key itself is used for the preloaded culture; any other culture queries
 * the repository, and the result is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    public class LocalizationService : ILocalizationService, ILocalizer
    {
        public const string DefaultCulture = "en-US";
        /// <summary>
        /// Maps a (key, culture) pair to its resolved text. Entries are never removed, so a stored
        /// result, even a key fallback, is returned for as long as this instance lives.
        /// </summary>
        private readonly Dictionary<Tuple<string, string>, string> _Cache = new Dictionary<Tuple<string, string>, string>();

        private readonly IDataAccessService _DataAccessService;
        /// <summary>
        /// Set together with _EntireCachedLanguage once preloading finishes. They mark the culture
        /// that is fully cached, so a miss for that culture needs no repository call.
        /// </summary>
        private bool _IsEntireCacheCreated;
        private string _EntireCachedLanguage;
        private readonly object _Sync = new object();

        public LocalizationService(IDataAccessService dataAccessService)
        {
            _DataAccessService = dataAccessService;
            // Preloading runs before the instance is handed out, so it takes no lock, and a
            // repository exception escapes the constructor.
            CacheCurrentLanguage();
        }

        private void CacheCurrentLanguage()
        {
            var language = DefaultCulture;
            var allTranslations = _DataAccessService.DataBaseFacade.LocalizationRepository.GetTranslations(language);
            // Grouping lets several rows for one key collapse into a single cache entry.
            var groupedTranslations = allTranslations.GroupBy(x => x.Key);
            foreach (var grouping in groupedTranslations)
            {
                var key = grouping.Key;
                if (!IsValueExistsInCache(key, language))
                {
                    _Cache.Add(Tuple.Create(key, language), GetTranslationForDbEntries(key, language, grouping));
                }
            }

            _IsEntireCacheCreated = true;
            _EntireCachedLanguage = language;
        }

        public string Localize(string key)
        {
            return Localize(key, DefaultCulture);
        }

        private bool IsValueExistsInCache(string key, string language)
        {
            return _Cache.Keys.Any(x => x.Item1 == key && x.Item2 == language);
        }

        private string GetTranslationFromCache(string key, string language)
        {
            // The existence check runs under the lock; two threads missing on the same key may both
            // compute a translation, and the later store simply overwrites the earlier one.
            bool exists;
            lock (_Sync)
            {
                exists = IsValueExistsInCache(key, language);
            }
            if (!exists)
            {
                // Example: after preloading en-US, Localize("Missing", "en-US") stores and returns
                // "Missing", while "de-DE" queries the repository instead.
                var translation = _IsEntireCacheCreated && language == _EntireCachedLanguage ? key : LocalizeFromDb(key, language);
                lock (_Sync)
                {
                    _Cache[Tuple.Create(key, language)] = translation;
                }
                return translation;
            }

            string result;
            lock (_Sync)
            {
                result = _Cache.Where(x => x.Key.Item1 == key && x.Key.Item2 == language).Select(x => x.Value).First();
            }
            return result;
        }

        private string GetTranslationForDbEntries(string key, string language, IEnumerable<DbTranslation> translations)
        {
            string lastTranslation = null;
            // Example: rows [en-US "Save", de-DE "Speichern"] for "de-DE" return "Speichern" at
            // the first match. With no de-DE row the en-US text is returned, and with neither the
            // key itself; a later en-US row overrides an earlier one.
            foreach (var dbTranslation in translations)
            {
                if (dbTranslation.Culture == language)
                {
                    return dbTranslation.Text;
                }
                
                if (dbTranslation.Culture == DefaultCulture)
                {
                    lastTranslation = dbTranslation.Text;
                }
            }

            return lastTranslation ?? key;
        }

        private string LocalizeFromDb(string key, string language)
        {
            var translations = _DataAccessService.DataBaseFacade.LocalizationRepository.GetTranslations(key, language);
            return GetTranslationForDbEntries(key, language, translations);
        }

        public string Localize(string key, string language)
        {
            return GetTranslationFromCache(key, language);
        }

        /// <summary>
        /// Only the repository is written, so texts already cached for these keys keep their old
        /// values.
        /// </summary>
        public void AddLocalization(string language, Dictionary<string, string> translations)
        {
            _DataAccessService.DataBaseFacade.LocalizationRepository.AddTranslations(language, translations);
        }
    }
}
