/*
 * Interface for looking up text by key, optionally for a named language.
 */
namespace ZenbeFen.DtmManager.Environment.Interfaces
{
	public interface ILocalizer
	{
		string Localize( string key, string language );

		string Localize( string key );
	}
}
