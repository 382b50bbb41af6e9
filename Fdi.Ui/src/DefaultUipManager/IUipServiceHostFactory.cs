/*
 * Builds a UipServiceHostBase for a given IUipInfo.
 */
namespace Fdi.Ui.DefaultUipManager
{
	#region IUipServiceHostFactory
	public interface IUipServiceHostFactory
	{
		UipServiceHostBase CreateServiceHost(IUipInfo uipInfo);
	}
	#endregion
}
