/*
 * Joins two service environments and adds settable GUI state. This state covers the message
 * connector, the function call document, an invoke id and the active device type info.
 */
namespace ZenbeFen.DtmAdapter.UserInterface
{
    using ZenbeFen.DtmAdapter.Core;
    using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.InterpreterDtm.UserInterface.Interop;

    internal interface IGuiAdapterEnvironment :
         IDtmAdapterServiceEnvironment,
         IDtmServiceEnvironment
    {
        #region Public Properties

        /// <summary>
        /// Every property has a setter, so any holder of this interface can replace the value that
        /// other users read.
        /// </summary>
        IGuiMessageConnector GuiConnector { get; set; }

        DtmFunctionCallDocument FunctionCallDocument { get; set; }

        string InvokeId { get; set; }

        Fdt.Dtm.DeviceTypeInfo ActiveDeviceTypeInfo { get; set; }

        #endregion
    }
}
