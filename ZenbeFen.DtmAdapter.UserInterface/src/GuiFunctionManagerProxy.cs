using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.IO;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;

namespace ZenbeFen.DtmAdapter.UserInterface;

/// <summary>
/// Runs the <see cref="GuiFunctionManager"/> of one <see cref="GuiAdapter"/> in its own AppDomain and hands its view
/// out as a System.AddIn contract.
/// </summary>
internal sealed class GuiFunctionManagerProxy : MarshalByRefObject
{
    public static GuiFunctionManagerProxy Create()
    {
        // The frame process loads this assembly by its COM CodeBase, so the new domain looks for assemblies beside it.
        var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(GuiFunctionManagerProxy).Assembly.Location) };
        var domain = AppDomain.CreateDomain($"{nameof(GuiAdapter)}-{Guid.NewGuid()}", null, setup);
        return (GuiFunctionManagerProxy)domain.CreateInstanceAndUnwrap(typeof(GuiFunctionManagerProxy).Assembly.FullName,
            typeof(GuiFunctionManagerProxy).FullName);
    }

    readonly IGuiAdapterEnvironment _Env;
    readonly GuiFunctionManager _Manager;

    public GuiFunctionManagerProxy()
    {
        _Env = GuiAdapterEnvironment.NewInstance(this);
        _Manager = _Env.IoC.GetInstance<GuiFunctionManager>();
        FunctionControl = FrameworkElementAdapters.ViewToContractAdapter(_Env.IoC.GetInstance<GuiAdapterHost>().AdapterView);
    }

    public INativeHandleContract FunctionControl { get; }

    public override object InitializeLifetimeService() => null;

    public bool DtmActiveXControlInit(string invokeId, string functionCall, IGuiMessageConnector guiMessageConnector) =>
        _Manager.DtmActiveXControlInit(invokeId, functionCall, guiMessageConnector);

    public bool DtmActiveXControlPrepareToRelease() => _Manager.DtmActiveXControlPrepareToRelease();

    public void FdiDtmUserControlRemove() => _Manager.FdiDtmUserControlRemove();

    public void Release()
    {
        _Manager.Release();
        _Env.Release();
        AppDomain.Unload(AppDomain.CurrentDomain);
    }
}
