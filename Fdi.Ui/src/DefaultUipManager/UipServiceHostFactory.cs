/*
 * A singleton factory, created once by the static constructor, that gives each UIP its own service
 * host. Every call wraps the UIP info in a new UipService and a new host with a fresh pipe
 * address.
 */
namespace Fdi.Ui.DefaultUipManager
{
    internal class UipServiceHostFactory : IUipServiceHostFactory
    {
        private static readonly UipServiceHostFactory _instance;
        static UipServiceHostFactory()
        {

            _instance = new UipServiceHostFactory();
        }

        private UipServiceHostFactory()
        {
        }

        public static UipServiceHostFactory Instance => _instance;
        UipServiceHostBase IUipServiceHostFactory.CreateServiceHost(IUipInfo uipInfo)
        {
            return new UipServiceHost(new UipService(uipInfo));
        }
    }
}
