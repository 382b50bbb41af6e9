/*
 * Callbacks for navigation arriving, with an argument, and for navigation leaving.
 */
namespace ZenbeFen.DtmManager.Environment.Interfaces
{
	public interface INavigationAware
	{
		void OnNavigateTo( object arg );

		void OnNavigateFrom();
	}
}
