using System.ServiceModel;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// The UIP service context implementation of an UIP WCF service.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class UipService : UipServiceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UipService" /> class.
        /// </summary>
        /// <param name="uipInfo"><see cref="IUipInfo"/>.</param>
        public UipService(IUipInfo uipInfo) : base(uipInfo)
        {
        }

        /// <summary>
        /// Gets the UIP service context callbacks of this service.
        /// </summary>
        /// <param name="operationContext">The operation context.</param>
        /// <returns>The UIP service callback of this service.</returns>
        protected override IUipServiceCallbackContract GetCallbackChannel(OperationContext operationContext)
        {
            // Gives the duplex callback of the client that made the current call, so callbacks
            // reach that caller; the context must be the one for the ongoing operation.
            return operationContext.GetCallbackChannel<IUipServiceCallbackContract>();
        }
    }
}
