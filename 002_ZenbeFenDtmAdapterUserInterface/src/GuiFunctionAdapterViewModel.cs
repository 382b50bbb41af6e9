using System;
using System.Linq;
using Fdt.Dtm.Ui;
using ZenbeFen.DtmAdapter.UserInterface.Commands;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmAdapter.UserInterface;

/// <summary>
/// The view model of the hosted UI function: the function's control and its standard and custom actions.
/// </summary>
internal sealed class GuiFunctionAdapterViewModel : GuiAdapterViewModel
{
    readonly Lazy<IDtmUiFunctionNonModal> _GuiFunction;

    public GuiFunctionAdapterViewModel([Inject] IGuiAdapterEnvironment env, [Inject] Lazy<IDtmUiFunctionNonModal> function) : base(env)
    {
        _GuiFunction = function;
    }

    public override void CreateControl()
    {
        var function = _GuiFunction.Value;
        SetProperty(() => DtmFunctionControl, function.CreateControl());

        if (function.StandardActions != null)
            foreach (var item in function.StandardActions.StandardActionItems ?? Enumerable.Empty<Fdt.Dtm.Functions.StandardActionItem>())
                Actions.Add(new StandardCommand(function.StandardActions, item, ILocalizerExtensions.Loc(item.ActionId.ToString(), Alize), Logger));
        if (function.CustomActions != null)
            foreach (var item in function.CustomActions.ApplicationSpecificActionItems ?? Enumerable.Empty<Fdt.Dtm.Functions.ApplicationSpecificActionItem>())
                Actions.Add(new CustomCommand(function.CustomActions, item, item.Label, Logger));
    }

    public override void ControlLoaded() => _GuiFunction.Value.ControlLoaded();
}
