/*
 * Turns a non-modal DTM UI function into the adapter's view model. CreateControl resolves the
 * lazily built function, publishes its control and fills Actions with one command per standard
 * action item, followed by one per custom action item. Whenever either action set changes,
 * UpdateActions starts a refill on the DTM main thread, and FillActions rebuilds the whole list.
 */
using System;
using System.Linq;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.UserInterface.Commands;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmAdapter.UserInterface;

/// <summary>
/// The view model of the hosted UI function: the function's control and its standard and custom actions.
/// </summary>
internal sealed class GuiFunctionAdapterViewModel : GuiAdapterViewModel
{
    /// <summary>
    /// The function is created on the first read of Value, which may come from CreateControl,
    /// ControlLoaded or FillActions.
    /// </summary>
    readonly Lazy<IDtmUiFunctionNonModal> _GuiFunction;

    public GuiFunctionAdapterViewModel([Inject] IGuiAdapterEnvironment env, [Inject] Lazy<IDtmUiFunctionNonModal> function) : base(env)
    {
        _GuiFunction = function;
    }

    public override void CreateControl()
    {
        var function = _GuiFunction.Value;
        SetProperty(() => DtmFunctionControl, function.CreateControl());

        // A changed action set replaces the buttons, on the thread that owns the view.
        if (function.StandardActions != null)
        {
            function.StandardActions.StandardActionItemSetChanged += (_, _) => UpdateActions();
        }

        if (function.CustomActions != null)
        {
            function.CustomActions.ApplicationSpecificActionItemSetChanged += (_, _) => UpdateActions();
        }

        FillActions();
    }

    public override void ControlLoaded() => _GuiFunction.Value.ControlLoaded();

    void UpdateActions() => Start($"{nameof(GuiFunctionAdapterViewModel)}.{nameof(UpdateActions)}", ExG.Gui.Exec, _ => FillActions(),
        threadType: DtmOperationThreadType.DtmMainThread);

    void FillActions()
    {
        var function = _GuiFunction.Value;
        var actions = Actions;
        // Without an Actions collection nothing is filled, and each later set change checks again.
        if (actions == null)
        {
            return;
        }

        // Clearing first makes every fill a full replacement, so repeated set changes never
        // duplicate buttons.
        actions.Clear();
        foreach (var item in function.StandardActions?.StandardActionItems ?? Enumerable.Empty<StandardActionItem>())
        {
            // Standard buttons are labelled by localizing the action id's name, while custom
            // buttons take the item's own label.
            actions.Add(new StandardCommand(function.StandardActions, item, ILocalizerExtensions.Loc(item.ActionId.ToString(), Alize), Logger));
        }

        foreach (var item in function.CustomActions?.ApplicationSpecificActionItems ?? Enumerable.Empty<ApplicationSpecificActionItem>())
        {
            actions.Add(new CustomCommand(function.CustomActions, item, item.Label, Logger));
        }
    }
}
