using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;


namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals
{
    /// <summary>
    /// Class to hold signal parameters required for the operation PrepareToRelease of the interface IDtmActiveXControlData
    /// </summary>
    abstract class IDtmActiveXControlDataContainer
    {
        /// <summary>
        /// Hide default constructor.
        /// </summary>
        protected IDtmActiveXControlDataContainer()
        {
            // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
        }

        /// <summary>
        /// Abstract class that hold all parameter classes related to the signals IDtmActiveXControlData.PrepareToRelease
        /// </summary>
        public abstract class PrepareToRelease
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected PrepareToRelease()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Class that hold all request parameter for asynchronous method PrepareToRelease().
            /// </summary>
            public class Request : SignalParameterBase
            {
                // parameters as defined by the specification.
                

                private string _InvokeId;
                /// <summary>
                /// The control is stored but left out of ToString, so traces show only the
                /// InvokeId.
                /// </summary>
                private Control _UserControl;

                //
                // Explicit constructor.

                public Request(String invokeId, Control userControl)
                {
                    _InvokeId = invokeId;
                    _UserControl = userControl;
                }

                public string InvokeId
                {
                    get
                    {
                        return _InvokeId;
                    }
                }

                public Control UserControl
                {
                    get
                    {
                        return _UserControl;
                    }
                }

                /// <summary>
                /// Prints the InvokeId alone with no label, or "NULL".
                /// </summary>
                public override string ToString()
                {
                    StringBuilder b = new StringBuilder();
                    b.Append("PrepareToRelease.Request(");
                    if (_InvokeId != null)
                    {
                        b.Append(_InvokeId);
                    }
                    else
                    {
                        b.Append("NULL");
                    }
                    b.Append(")");
                    return b.ToString();
                }
            }

            /// <summary>
            /// Class that hold all response parameter for asynchronous method PrepareToRelease().
            /// </summary>
            public class Response : SignalParameterBase
            {
                // Explicit constructor
                private bool _AcceptedRequest;

                public Response(Boolean acceptRequest)
                {
                    _AcceptedRequest = acceptRequest;
                }

                /// <summary>
                /// True when the release request was accepted.
                /// </summary>
                public Boolean AcceptedRequest
                {
                    get
                    {
                        return _AcceptedRequest;
                    }
                }

                public override string ToString()
                {
                    return "PrepareToRelease.Response(" + _AcceptedRequest.ToString() + ")";
                }
            }
        }

    }
}
