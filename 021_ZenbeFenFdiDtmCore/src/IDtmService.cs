using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>A service of a DTM instance that is released with it.</summary>
    public interface IDtmService
    {
        IServiceContainer IoC { get; }
        IDtmLogger Logger { get; }
        void Release();
    }
}
