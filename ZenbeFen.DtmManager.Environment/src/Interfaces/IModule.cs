/*
 * Interface for a module with a single Initialize entry point.
 */
namespace ZenbeFen.DtmManager.Environment.Interfaces
{
	public interface IModule
	{
		void Initialize();
	}
}
