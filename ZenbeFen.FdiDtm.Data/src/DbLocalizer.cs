/*
 * Turns keys into display text for the language set through SetLanguage, using rows from
 * IDbEngine.GetTranslations.
 */
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.FdiDtm.Data.Queries;

namespace ZenbeFen.FdiDtm.Data
{
    internal class DbLocalizer : ILocalizer
    {
        private readonly IDbEngine _DbEngine;
        private string _Language;

        public DbLocalizer([Inject] IDbEngine dbEngine)
        {
            _DbEngine = dbEngine;
        }

        /// <summary>
        /// Prefers a text in the set language, then an en-US text, then the key itself, then an
        /// empty string for a null key; with no language set, only en-US rows count. With "fr-FR"
        /// set and rows for en-US and fr-FR, the fr-FR text is returned.
        /// </summary>
        public string Localize(string key)
        {
            string FallBackTranslation = null;
            foreach (var Translation in _DbEngine.GetTranslations(key, _Language))
            {
                if (_Language != null && Translation.Culture == _Language)
                {
                    return Translation.Text;
                }

                //'en-US' is the FDI Dtm Library default a fallback language
                if (Translation.Culture == "en-US")
                {
                    FallBackTranslation = Translation.Text;
                }
            }
            return FallBackTranslation ?? key ?? string.Empty;
        }

        public void SetLanguage(string language)
        {
            _Language = language;
        }
    }
}
