using System;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>
    /// What every DTM service gets from its environment: identity, container, paths, logger, localizer and
    /// the operation controller. <see cref="DtmServiceEnvironment"/> is the typical implementation.
    /// </summary>
    public interface IDtmServiceEnvironment
    {
        DtmInstanceId InstanceId { get; }
        IServiceContainer IoC { get; }
        ILocalizer Localizer { get; }
        Guid DtmSystemTag { get; }
        string DtmRootPath { get; set; }
        string DtmDataPath { get; set; }
        IDtmLogger Logger { get; set; }
        IDtmOperationController AsyncOperation { get; set; }
        string DtmLanguage { get; set; }
        int NewAsyncOperationId();
        void Release();
    }
}
