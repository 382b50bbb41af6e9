/*
 * One key's text for one culture; Culture and Text may be null when read without a language.
 */
namespace ZenbeFen.FdiDtm.Data.Queries
{
    internal sealed class DbTranslation
    {
        public int idTranslationKey { get; set; }

        public string Culture { get; set; }

        public string Text { get; set; }
    }
}
