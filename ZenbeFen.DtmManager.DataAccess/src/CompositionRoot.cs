/*
 * Registers the data-access services with the LightInject container, each with
 * PerContainerLifetime, so one database facade, one database locator and one connection-string
 * provider are shared within a container.
 */
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.DataAccess
{
    public class CompositionRoot : ICompositionRoot
    {
        public void Compose(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.Register<IDataBaseFacade, DataBaseFacade>(new PerContainerLifetime());
            serviceRegistry.Register<IDatabaseLocator, DatabaseLocator>(new PerContainerLifetime());
            serviceRegistry.Register<IConnectionStringProvider, DefaultConnectionStringProvider>(new PerContainerLifetime());
        }
    }    
}
