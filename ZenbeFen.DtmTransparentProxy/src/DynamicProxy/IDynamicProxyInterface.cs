/*
 * Cast target of CreateTransparentDynamicProxy; DTMProxyFactory calls Initialize, then
 * SetProxyFactoryInformation.
 */
namespace ZenbeFen.DtmTransparentProxy.DynamicProxy
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public interface IDynamicProxyInterface
    {
        void Initialize();
        void SetProxyFactoryInformation(string classId, string rootPath, string supFDT12OptionalInterfaces);
    }
}
