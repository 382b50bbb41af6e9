/*
 * Query-result row for a translation: key id, key, culture name and translated text.
 */
using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public sealed class DbTranslation : IQueryResult
	{
		public int idTranslationKey { get; set; }
		public string Key { get; set; }
		public string Culture { get; set; }
		public string Text { get; set; }
	}
}
