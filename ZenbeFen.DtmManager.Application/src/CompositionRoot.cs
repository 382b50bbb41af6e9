/*
 * Takes the AppArguments instance from the service registry during composition. In upgrade mode it
 * also registers ConsoleLogger as the ILoggerFacade, one instance per container, so output goes to
 * the console.
 */
using System;
using System.Linq;
using ZenbeFen.DtmManager.Application.Infrastructure;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmManager.Application
{
    public class CompositionRoot : ICompositionRoot
    {
        private AppArguments _AppArguments;
        public void Compose(IServiceRegistry serviceRegistry)
        {
            var serviceRegistration = serviceRegistry.AvailableServices.FirstOrDefault(x => x.ServiceType == typeof(AppArguments));
            if (serviceRegistration == null)
            {
                // Compose depends on the arguments having been registered before composition runs.
                throw new Exception("Application arguments not found");
            }
            _AppArguments = (AppArguments)serviceRegistration.Value;
            ComposeLogger(serviceRegistry);
        }

        private void ComposeLogger(IServiceRegistry serviceRegistry)
        {
            if ( _AppArguments.Upgrade)
            {
                serviceRegistry.Register<ILoggerFacade, ConsoleLogger>(new PerContainerLifetime());
            }
        }
    }
}
