/*
 * Contract for the object built by CreateChannelDynamicProxy, which casts Create's result to it;
 * Initialize takes the instance name, channel and runtime information.
 */
namespace ZenbeFen.DtmTransparentProxy.DynamicProxy
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using Jigfdt.Fdt100;

    [ComVisible(false)]
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "channel")]
    public interface IDynamicProxyCommunicationChannel
    {
        void Initialize(string dtmProxyInstance, IFdtChannel channel, ZenbeFen.DtmTransparentProxy.RuntimeInformation runtimeInformation);
    }
}
