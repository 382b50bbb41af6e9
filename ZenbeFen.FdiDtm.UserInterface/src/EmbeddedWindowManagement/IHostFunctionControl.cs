/*
 * A GUI function view model that hosts embedded functions: it adds and removes them and activates
 * one by instance id, optionally with force.
 */
using System;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    internal interface IHostFunctionControl : IGuiFunctionViewModel
    {
        void AddEmbeddedControl(EmbeddedFunctionViewModel embeddedFunction);

        void RemoveEmbeddedControl(EmbeddedFunctionViewModel embeddedFunction);

        void ActivateFunction(Guid instanceId, bool force = false);
    }
}
