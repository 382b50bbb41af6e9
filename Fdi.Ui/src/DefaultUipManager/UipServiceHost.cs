/*
 * Hosts a UIP service over a WCF named pipe at an address that is unique to each host. The
 * constructor passes the service object to the base host, builds the address from a new GUID and
 * adds one IUipServiceContract endpoint. UipServiceContractUri exposes that address so clients can
 * connect. The host is not opened here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Fdi.Ui.DefaultUipManager
{
    internal class UipServiceHost : UipServiceHostBase
    {
        private const string ServiceUriFormat = "net.pipe://localhost/fieldcomm.org/fdi.ui.uipmanager/{0}/v.1.1";
        private readonly Uri _serviceUri;
        /// <summary>
        /// Initializes a new instance of the <see cref="UipServiceHost"/> class.
        /// </summary>
        /// <param name="hostingService">The hosting service.</param>
        public UipServiceHost(UipService hostingService)
            : base(hostingService)
        {
            // Each instance gets its own GUID, so two hosts on the same machine never share a pipe
            // address.
            var uniqueString = Guid.NewGuid().ToString();

            this._serviceUri = new Uri(string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                ServiceUriFormat,
                uniqueString));

            // Transport security is used, and every timeout is TimeSpan.MaxValue, so calls and
            // idle sessions never time out at the binding level. Messages up to int.MaxValue bytes
            // are accepted.
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport)
            {
                OpenTimeout = TimeSpan.MaxValue,
                ReceiveTimeout = TimeSpan.MaxValue,
                CloseTimeout = TimeSpan.MaxValue,
                SendTimeout = TimeSpan.MaxValue,
                MaxReceivedMessageSize = int.MaxValue
            };

            var contractType = typeof(IUipServiceContract);
            this.AddServiceEndpoint(contractType, binding, this._serviceUri);
        }

        /// <summary>
        /// Gets the uip service contract URI.
        /// </summary>
        /// <value>The uip service contract URI.</value>
        public override Uri UipServiceContractUri
        {
            get => this._serviceUri;
        }
    }
}
