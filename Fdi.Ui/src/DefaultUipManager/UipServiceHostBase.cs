using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// Base class for the UIP service hosts.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Codependant UI service host classes.")]
    public abstract class UipServiceHostBase : ServiceHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UipServiceHostBase"/> class.
        /// </summary>
        /// <param name="serviceInstance">The hosted service instance.</param>
        protected UipServiceHostBase(object serviceInstance)
            : base(serviceInstance)
        {
        }

        /// <summary>
        /// Gets the URIs of the UIP service contract.
        /// </summary>
        /// <value>The URIs of the UIP service contract.</value>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "The contract URI can be a non well-formed system directory URI and thus can not fit in a .Net Uri")]
        public abstract Uri UipServiceContractUri { get; }
    }
}
