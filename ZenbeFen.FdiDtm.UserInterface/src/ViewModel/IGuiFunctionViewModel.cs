using Fdt.Dtm.CommonComponent.Contract.UserInterface;

namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
    /// <summary>
    /// A GUI function that allows to mark itself as "closing", gets "closed" and communicates that to the caller.
    /// </summary>
    public interface IGuiFunctionViewModel
    {
        IUserInterfaceFunctionController Function { get; }
        /// <summary>
        /// Marks the function as closing and sends a close request; IsClosed reports the final
        /// state.
        /// </summary>
        void SetClosingAndSendCloseRequest();
        bool IsClosing { get; }
        bool IsClosed { get; }
    }
}
