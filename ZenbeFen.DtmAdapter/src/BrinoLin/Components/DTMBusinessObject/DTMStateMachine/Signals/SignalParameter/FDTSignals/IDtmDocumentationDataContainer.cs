using System;
using System.Linq;
using System.Text;


namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals
{
    /// <summary>
    /// Class to hold signal parameters required for the operation GetDocumentation of the interface IDtmDocumentationData
    /// </summary>
    abstract class IDtmDocumentationDataContainer
    {
        /// <summary>
        /// Hide default constructor.
        /// </summary>
        protected IDtmDocumentationDataContainer()
        {
            // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
        }
        

        /// <summary>
        /// Abstract class that hold all parameter classes related to the signals IDtmDocumentationData.GetDocumentation
        /// </summary>
        internal abstract class GetDocumentation
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected GetDocumentation()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Class that hold all request parameter for asynchronous method GetDocumentation().
            /// </summary>
            public class Request : SignalParameterBase
            {
                // parameters as defined by the specification.
                

                private string _FunctionCall;

                //
                // Explicit constructor.

                public Request(String functionCall)
                {
                    _FunctionCall = functionCall;
                }

                public string FunctionCall
                {
                    get
                    {
                        return _FunctionCall;
                    }
                }

                /// <summary>
                /// Prints the function call text without a label, or "NULL".
                /// </summary>
                public override string ToString()
                {
                    StringBuilder b = new StringBuilder();
                    b.Append("GetDocumentation.Request(");
                    if (_FunctionCall != null)
                    {
                        b.Append(_FunctionCall);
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
            /// Class that hold all response parameter for asynchronous method GetDocumentation().
            /// </summary>
            public class Response : SignalParameterBase
            {
                // Explicit constructor
                private string _Documentation;

                public Response(String documentation)
                {
                    _Documentation = documentation;
                }

                public string Documentation
                {
                    get
                    {
                        return _Documentation;
                    }
                }

                /// <summary>
                /// The whole documentation text goes into the trace line, however long it is.
                /// </summary>
                public override string ToString()
                {
                    StringBuilder b = new StringBuilder();
                    b.Append("GetDocumentation.Response(");
                    if (_Documentation != null)
                    {
                        b.Append(_Documentation);
                    }
                    else
                    {
                        b.Append("NULL");
                    }
                    b.Append(")");
                    return b.ToString();
                }
            }

        }
        

    }
}
