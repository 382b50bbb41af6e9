/*
 * Stores and reads translated texts by joining TranslationKey with TranslationText on
 * idTranslationKey. AddTranslations writes one culture's texts row by row and reports every failed
 * key at once. The two GetTranslations overloads read either one key or all keys for a culture,
 * together with the en-US rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using ZenbeFen.DtmManager.Infrastructure.DataBase;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class LocalizationRepository : RepositoryBase, ILocalizationRepository
    {
        public LocalizationRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction)
        {
        }

        public void AddTranslations(string language, Dictionary<string, string> translations)
        {
            // Collects the failing keys so that every row is tried before a single exception lists
            // them all.
            var illegalKeys = string.Empty;
            foreach (var translation in translations)
            {
                // REPLACE INTO is SQLite's INSERT OR REPLACE: a row that would break a uniqueness
                // constraint is removed and the new one is written. The subquery resolves the key
                // to its id; a key missing from TranslationKey gives NULL.
                string sql = @"
                     REPLACE INTO
                            TranslationText (Text,idTranslationKey,Culture)
                        VALUES
                            (@Text, (SELECT 
                                        k.idTranslationKey 
                                    FROM TranslationKey as k 
                                    LEFT JOIN TranslationText AS t ON t.idTranslationKey = k.idTranslationKey
                                    WHERE k.Key = @Key), @Language)";

                var param = new
                {
                    Key = translation.Key,
                    Text = translation.Value,
                    Language = language
                };

                try
                {
                    Connection.QueryEntitySafe<DbTranslation>(sql, param);

                }
                catch (Exception)
                {
                    // Any exception for this row is recorded under its key and the loop continues;
                    // rows already written are not undone here. Example: if only key B fails, the
                    // message ends with [B] on its own line.
                    illegalKeys += "[" + translation.Key + "]\r\n";
                }
            }

            if (!string.IsNullOrEmpty(illegalKeys))
            {
                throw new Exception("Found translations keys which are in translation file but not in source code:\r\n" + illegalKeys);
            }
        }

        public IEnumerable<DbTranslation> GetTranslations(string key, string language)
        {
            string langCond = String.Empty;
            object param = new { Key = key };

            // With a null language there is no culture filter, and every culture for the key is
            // returned. Otherwise the requested culture and en-US rows both come back so the
            // caller can fall back; Language is bound only when the condition uses it.
            if (language != null)
            {
                langCond = " AND (t.Culture = @Language OR t.Culture = 'en-US')";
                param = new { Key = key, Language = language };
            }

            // A key without any text still yields one row with null Culture and Text, but only
            // when language is null, since the culture condition drops such rows.
            string sql = $@"
                        SELECT
                            k.idTranslationKey,
                            k.Key,
                            t.Culture,
                            t.Text
                        FROM TranslationKey AS k
                        LEFT JOIN TranslationText AS t ON t.idTranslationKey = k.idTranslationKey
                        WHERE k.Key = @Key{langCond};";

            return Connection.QueryEntitySafe<DbTranslation>(sql, param);
        }

        public IEnumerable<DbTranslation> GetTranslations(string language)
        {
            var param = new
            {
                Language = language
            };

            // The culture test in WHERE drops keys that have no text in either culture. A null
            // language matches no row, leaving only the en-US rows.
            string sql = @"
                        SELECT
                            k.idTranslationKey,
                            k.Key,
                            t.Culture,
                            t.Text
                        FROM TranslationKey AS k
                        LEFT JOIN TranslationText AS t ON t.idTranslationKey = k.idTranslationKey
                        WHERE  (t.Culture = @Language OR t.Culture = 'en-US')";

            return Connection.QueryEntitySafe<DbTranslation>(sql, param);
        }
    }
}
