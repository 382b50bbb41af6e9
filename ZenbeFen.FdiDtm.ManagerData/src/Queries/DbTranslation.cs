/*
 * Holds one translation row; Culture and Text are null for a key that has no texts.
 */
using ZenbeFen.FdiDtm.ManagerData.Queries;

namespace ZenbeFen.FdiDtm.ManagerData.Queries
{
    internal sealed class DbTranslation
    {
        public int idTranslationKey { get; set; }

        public string Culture { get; set; }

        public string Text { get; set; }
    }
}
