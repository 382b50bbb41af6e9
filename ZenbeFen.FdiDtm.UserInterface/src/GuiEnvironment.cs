/*
 * Holds the per-function GUI context on top of the DTM service environment. NewInstance resolves
 * it from the function's test container if one exists, otherwise from a new GUI container.
 * Assigning GuiComponent fills the tag, paths, logger and async operation from that component.
 * Release clears the component and the tracker before releasing the base.
 */
#region Using

using ZenbeFen.FdiDtm.Common.HostFramework.Services;
using ZenbeFen.FdiDtm.Common.HostFramework;
using ZenbeFen.FdiDtm.Common.Services;
using ZenbeFen.FdiDtm.Core;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer;
using System.Collections.Generic;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.Infrastructure.LightInject;

#endregion

namespace ZenbeFen.FdiDtm.UserInterface
{
    internal sealed class GuiEnvironment : DtmServiceEnvironment, IGuiEnvironment
    {
        private IUserInterfaceFunctionComponent _GuiComponent = null;
        private UipWindowTracker _UipWindowTracker;

        public GuiEnvironment([Inject] IServiceContainer ioc) : base(ioc)
        {
            this._UipWindowTracker = new UipWindowTracker();
        }

        public override void Release()
        {
            this._GuiComponent = null;
            this._UipWindowTracker = null;

            base.Release();
        }

        public static IGuiEnvironment NewInstance(IUserInterfaceFunction function)
        {
            // The test hook is notified before the container lookup, so a test container for this
            // function can be in place before resolving.
            GuiTestEnvironment.FunctionCreated(function);
            return (GuiTestEnvironment.GetIoC(function) ?? GuiServiceContainer.CreateNew()).GetInstance<IGuiEnvironment>();
        }

        public IUserInterfaceFunctionComponent GuiComponent
        {
            get
            {
                return this._GuiComponent;
            }
            set
            {
                this._GuiComponent = value;

                // The value must be non-null, because it is dereferenced immediately.
                this.DtmSystemTag = value.Function.InvokeId;
                // A root path that is already set is kept; only a null one is taken from the
                // component.
                this.DtmRootPath = this.DtmRootPath ?? value.DtmRootPath;

                // A data path from the test environment takes precedence over the one derived from
                // the root path.
                this.DtmDataPath = GuiTestEnvironment.GetDtmDataPath(value) ?? this.DtmRootPath.ToDtmDataPath();

                this.Logger = value.Logger;

                this.AsyncOperation = value.DtmOperation;
            }
        }

        public string DtmSystemLabel { get; set; }

        public DtmFunctionInstanceInfo Instance { get; set; }

        public DeviceWindowManager DeviceWindowManager { get; set; }

        public Dictionary<string, string> DtmOptions { get; set; } = null;
         

        /// <summary>
        /// Created in the constructor, and null after Release.
        /// </summary>
        public UipWindowTracker UipWindowTracker
        {
            get { return this._UipWindowTracker; }
        }


    }
}
