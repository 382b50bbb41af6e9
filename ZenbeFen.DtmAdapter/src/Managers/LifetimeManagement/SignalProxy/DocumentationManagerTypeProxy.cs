/*
 * Unwraps a documentation request signal, calls the DocumentationManager through its
 * IDtmDocumentation interface, and wraps the returned value in the matching Response signal
 * object.
 */
using Fdt100Data = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using Fdt100Interface = Jigfdt.Fdt100;

namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement.SignalProxy
{
    internal sealed class DocumentationManagerTypeProxy
    {
        #region Private data

        private readonly DocumentationManager _DocumentationManager;

        #endregion Private data

        #region Public properties

        /// <summary>
        /// Returns the manager itself typed as IDtmDocumentation, so the call below goes through
        /// that interface's GetDocumentation.
        /// </summary>
        public Fdt100Interface.IDtmDocumentation DtmDocumentation { get { return _DocumentationManager; } }

        #endregion Public properties

        #region Public methods

        public DocumentationManagerTypeProxy(DocumentationManager documentationManager)
        {
            _DocumentationManager = documentationManager;
        }

        public object GetDocumentation(object[] parameters)
        {
            // Only the FunctionCall field of the request in slot 0 is used; an element of another
            // type throws InvalidCastException before the manager is reached.
            var functionCall = ((Fdt100Data.SignalParameter.FDTSignals.IDtmDocumentationDataContainer.GetDocumentation.Request)parameters[0]).FunctionCall;

            var returnValue = DtmDocumentation.GetDocumentation(functionCall);
            return new Fdt100Data.SignalParameter.FDTSignals.IDtmDocumentationDataContainer.GetDocumentation.Response(returnValue);
        }
        #endregion Public methods
    }
}
