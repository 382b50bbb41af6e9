/*
 * Resolves a text key to a display string for the chosen language, asking IDbEngine for the key's
 * translations on every call and caching nothing. SetLanguage stores the culture that later
 * Localize calls use.
 */
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.ManagerData.Queries;
using ZenbeFen.Infrastructure.LightInject;
using System.Diagnostics.CodeAnalysis;


namespace ZenbeFen.FdiDtm.ManagerData
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Bigger design is necessary to handle CRUD.")]
    internal class DbLocalizer : ILocalizer
    {
        private readonly IDbEngine _DbEngine;
        private string _Language;

        public DbLocalizer([Inject]IDbEngine dbEngine)
        {
            _DbEngine = dbEngine;
        }

        /// <summary>
        /// Returns the chosen culture's text at once, otherwise the last en-US text seen, otherwise
        /// the key, and an empty string for a null key. With no language set, the check for a
        /// chosen culture is skipped and en-US wins. Example: with de-DE set and only an en-US row
        /// "Save file", the result is "Save file".
        /// </summary>
        public string Localize(string key)
        {
            string fallback = null;
            foreach (var translation in _DbEngine.GetTranslations(key, _Language))
            {
                if (_Language != null && translation.Culture == _Language)
                {
                    return translation.Text;
                }

                if (translation.Culture == "en-US")
                {
                    fallback = translation.Text;
                }
            }

            return fallback ?? key ?? string.Empty;
        }

        public void SetLanguage(string language)
        {
            _Language = language;
        }
    }
}
