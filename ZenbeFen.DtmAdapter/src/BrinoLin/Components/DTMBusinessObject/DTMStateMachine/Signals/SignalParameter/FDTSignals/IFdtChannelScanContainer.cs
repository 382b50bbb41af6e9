/*
 * Holds the parameter objects for starting a channel scan and for cancelling one. ScanRequest
 * takes a channel, an invoke id and an XML request text and returns a boolean result. CancelAction
 * takes a channel and an invoke id and returns a boolean. Values live in public readonly fields
 * set only by each constructor, and each type's ToString writes a one-line log form that shows
 * NULL for missing values.
 */
using System;
using System.Linq;
using System.Text;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals
{
    /// <summary>
    /// Class to hold signal parameters required for the operations ScanRequest and CancelAction of the interface IFdtChannelScan
    /// </summary>
    class IFdtChannelScanContainer
    {
        /// <summary>
        /// The public constructor only lets the outer type be created; it holds no state of its
        /// own.
        /// </summary>
        public IFdtChannelScanContainer()
        {
        }

        /// <summary>
        /// Groups the scan types; its protected constructor stops it from being created directly,
        /// so only Request and Response are instantiated.
        /// </summary>
        public abstract class ScanRequest
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected ScanRequest()
            {
            }

            /// <summary>
            /// Class that hold all request parameter for asynchronous method ScanRequest().
            /// </summary>
            public class Request : SignalParameterBase
            {
                // Explicit constructor
                public readonly DtmChannel DtmChannel;
                /// <summary>
                /// Readonly fields can be assigned only in the constructor, so these values stay as
                /// passed, nulls included.
                /// </summary>
                public readonly string InvokeId;
                public readonly string XmlRequest;

                /// <summary>
                /// The constructor parameter named request is stored in XmlRequest, which ToString
                /// labels "Request".
                /// </summary>
                public Request(DtmChannel dtmChannel, string invokeId, string request)
                {
                    DtmChannel = dtmChannel;
                    InvokeId = invokeId;
                    XmlRequest = request;
                }

                //
                // Overrides from Object.

                public override string ToString()
                {
                    // Prints channel, invoke id and request text in that order; for example, a
                    // null channel, id "7" and a null request give
                    // "ScanRequest.Request(DtmChannel: NULL, InvokeId: 7, Request: NULL)".
                    StringBuilder b = new StringBuilder();
                    b.Append("ScanRequest.Request(");
                    if (DtmChannel != null)
                    {
                        b.Append("DtmChannel: ").Append(DtmChannel.ToString());
                    }
                    else
                    {
                        b.Append("DtmChannel: NULL");
                    }
                    if (InvokeId != null)
                    {
                        b.Append(", InvokeId: ").Append(InvokeId);
                    }
                    else
                    {
                        b.Append(", InvokeId: NULL");
                    }

                    if (XmlRequest != null)
                    {
                        // The request text is written in full, so a long XML request makes a long
                        // log line.
                        b.Append(", Request: ").Append(XmlRequest);
                    }
                    else
                    {
                        b.Append(", Request: NULL");
                    }
                    b.Append(")");
                    return b.ToString();
                }
            }

            /// <summary>
            /// Class that hold all response parameter for asynchronous method ScanRequest().
            /// </summary>
            public class Response : SignalParameterBase
            {
                // Explicit constructor
                public readonly bool Ok;

                /// <summary>
                /// The constructor argument result becomes the Ok field.
                /// </summary>
                public Response(bool result)
                {
                    Ok = result;
                }

                //
                // Overrides from Object.

                public override string ToString()
                {
                    StringBuilder b = new StringBuilder();
                    b.Append("ScanRequest.Response(");
                    // StringBuilder.Append(bool) writes "True" or "False", so a failed scan prints
                    // "ScanRequest.Response(Result: False)".
                    b.Append("Result: ").Append(Ok);
                    b.Append(")");
                    return b.ToString();
                }
            }
        }

        /// <summary>
        /// Groups the cancel types in the same way as ScanRequest, with the same protected
        /// constructor.
        /// </summary>
        public abstract class CancelAction
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected CancelAction()
            {
            }

            /// <summary>
            /// Class that hold all request parameter for asynchronous method CancelAction().
            /// </summary>
            public class Request : SignalParameterBase
            {
                // Explicit constructor
                public readonly DtmChannel DtmChannel;
                public readonly string InvokeId;

                /// <summary>
                /// Unlike the scan request, the cancel request carries no request text, only the
                /// channel and invoke id.
                /// </summary>
                public Request(DtmChannel dtmChannel, string invokeId)
                {
                    DtmChannel = dtmChannel;
                    InvokeId = invokeId;
                }

                //
                // Overrides from Object.

                public override string ToString()
                {
                    // Uses the same format and NULL handling as the scan request, minus the
                    // request text; for example, "CancelAction.Request(DtmChannel: NULL, InvokeId:
                    // NULL)" when both values are null.
                    StringBuilder b = new StringBuilder();
                    b.Append("CancelAction.Request(");
                    if (DtmChannel != null)
                    {
                        b.Append("DtmChannel: ").Append(DtmChannel.ToString());
                    }
                    else
                    {
                        b.Append("DtmChannel: NULL");
                    }
                    if (InvokeId != null)
                    {
                        b.Append(", InvokeId: ").Append(InvokeId);
                    }
                    else
                    {
                        b.Append(", InvokeId: NULL");
                    }
                    b.Append(")");
                    return b.ToString();
                }
            }

            /// <summary>
            /// Class that hold all response parameter for asynchronous method CancelAction().
            /// </summary>
            public class Response : SignalParameterBase
            {
                // Explicit constructor
                public readonly bool Ok;

                public Response(bool ok)
                {
                    Ok = ok;
                }

                //
                // Overrides from Object.

                public override string ToString()
                {
                    // Unlike ScanRequest.Response, this form has no "Result:" label, so success
                    // prints "CancelAction.Response(True)".
                    return "CancelAction.Response(" + Ok.ToString() + ")";
                }
            }
        }
    }
}
