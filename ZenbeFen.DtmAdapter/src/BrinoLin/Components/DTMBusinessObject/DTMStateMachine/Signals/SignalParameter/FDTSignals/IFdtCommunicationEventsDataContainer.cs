/*
 * Defines the parameter objects for FDT communication events, grouped first by direction into
 * Incoming and Outgoing, then by event (connect response, disconnect response, abort, transaction
 * response), each event having a Request and a Response class derived from SignalParameterBase.
 * Every value is passed to a constructor and exposed only through a getter, and no member other
 * than the constructor assigns the backing fields. Outgoing requests also carry a DtmChannel
 * through a shared abstract base. The outgoing connect and disconnect requests combine the result
 * values of the matching incoming response with the invoke id and fieldbus frame of the incoming
 * request. Each concrete class overrides ToString to give a readable line, most of them printing
 * NULL for null strings.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals
{
    using System;
    using System.Text;

    using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;

    /// <summary>
    /// Holds no members of its own; it and its nested abstract classes only group the concrete
    /// parameter types, so callers name them by full path such as
    /// IFdtCommunicationEventsDataContainer.Incoming.OnAbort.Request.
    /// </summary>
    abstract class IFdtCommunicationEventsDataContainer
    {
        /// <summary>
        /// Incoming parameter types hold plain strings and booleans and derive straight from
        /// SignalParameterBase; unlike the outgoing requests, none of them carries a DtmChannel.
        /// </summary>
        abstract public class Incoming
        {
            /// <summary>
            /// Pairs the request side of a connect-response event, an invoke id and a fieldbus
            /// frame, with the response side, a created flag and a communication reference.
            /// </summary>
            abstract public class OnConnectResponse
            {
                /// <summary>
                /// Both values are stored exactly as given; null is allowed and shows up as NULL in
                /// ToString.
                /// </summary>
                public class Request : SignalParameterBase
                {
                    /// <summary>
                    /// Set only by the constructor, like every backing field in these classes, so
                    /// the getter always returns the value the object was built with.
                    /// </summary>
                    private String _InvokeId;
                    public String InvokeId
                    {
                        get
                        {
                            return _InvokeId;
                        }
                    }
                    private String _FieldbusFrame;
                    public String FieldbusFrame
                    {
                        get
                        {
                            return _FieldbusFrame;
                        }
                    }

                    /// <summary>
                    /// No checks are made, so empty strings and null are accepted unchanged.
                    /// </summary>
                    public Request(String invokeId, String fieldbusFrame)
                    {
                        _InvokeId = invokeId;
                        _FieldbusFrame = fieldbusFrame;
                    }

                    /// <summary>
                    /// Builds the text in one StringBuilder: the type name and an opening bracket,
                    /// then one labelled segment per field, then the closing bracket.
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append("Incoming.OnConnectResponse.Request(");

                        // A null field is written as the word NULL rather than left blank, so a
                        // null invoke id can be told apart from an empty one, which prints the
                        // label with nothing after it.
                        if (_InvokeId != null)
                            strbStringBuilder.Append(", InvokeId: ").Append(_InvokeId);
                        else
                            strbStringBuilder.Append(", InvokeId: NULL");

                        if (_FieldbusFrame != null)
                            strbStringBuilder.Append(", FieldbusFrame: ").Append(_FieldbusFrame);
                        else
                            strbStringBuilder.Append(", FieldbusFrame: NULL");

                        strbStringBuilder.Append(")");
                        return strbStringBuilder.ToString();
                    }
                }

                /// <summary>
                /// Carries the outcome side of the connect response: whether a connection was
                /// created and the communication reference string.
                /// </summary>
                public class Response : SignalParameterBase
                {
                    private Boolean _ConnectionCreated;
                    public Boolean ConnectionCreated
                    {
                        get
                        {
                            return _ConnectionCreated;
                        }
                    }
                    private String _CommunicationReference;
                    public String CommunicationReference
                    {
                        get
                        {
                            return _CommunicationReference;
                        }
                    }

                    /// <summary>
                    /// The Boolean is a value type and always has a value; only the reference may
                    /// be null.
                    /// </summary>
                    public Response(Boolean connectionCreated, String communicationReference)
                    {
                        _ConnectionCreated = connectionCreated;
                        _CommunicationReference = communicationReference;
                    }

                    /// <summary>
                    /// With false and a null reference the result is
                    /// Incoming.OnConnectResponse.Response(ConnectionCreated: False,
                    /// CommunicationReference: NULL).
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append("Incoming.OnConnectResponse.Response(");
                        // Boolean.ToString yields True or False with a capital letter, not the
                        // lowercase C# literals.
                        strbStringBuilder.Append("ConnectionCreated: ").Append(_ConnectionCreated.ToString());

                        if (_CommunicationReference != null)
                            strbStringBuilder.Append(", CommunicationReference: ").Append(_CommunicationReference);
                        else
                            strbStringBuilder.Append(", CommunicationReference: NULL");

                        strbStringBuilder.Append(")");
                        return strbStringBuilder.ToString();
                    }
                }
            }

            /// <summary>
            /// Same request shape as the connect case, but the response reports whether the
            /// connection was released instead of created.
            /// </summary>
            abstract public class OnDisconnectResponse
            {
                /// <summary>
                /// Field for field the same as Incoming.OnConnectResponse.Request; only the type
                /// and the name printed by ToString differ, so the two stay distinguishable in a
                /// trace line.
                /// </summary>
                public class Request : SignalParameterBase
                {
                    private String _InvokeId;
                    public String InvokeId
                    {
                        get
                        {
                            return _InvokeId;
                        }
                    }
                    private String _FieldbusFrame;
                    public String FieldbusFrame
                    {
                        get
                        {
                            return _FieldbusFrame;
                        }
                    }

                    public Request(String invokeId, String fieldbusFrame)
                    {
                        _InvokeId = invokeId;
                        _FieldbusFrame = fieldbusFrame;
                    }

                    /// <summary>
                    /// Appends the labelled InvokeId and FieldbusFrame segments, with NULL for
                    /// missing values, under the OnDisconnectResponse name.
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append("Incoming.OnDisconnectResponse.Request(");

                        if (_InvokeId != null)
                            strbStringBuilder.Append(", InvokeId: ").Append(_InvokeId);
                        else
                            strbStringBuilder.Append(", InvokeId: NULL");

                        if (_FieldbusFrame != null)
                            strbStringBuilder.Append(", FieldbusFrame: ").Append(_FieldbusFrame);
                        else
                            strbStringBuilder.Append(", FieldbusFrame: NULL");

                        strbStringBuilder.Append(")");
                        return strbStringBuilder.ToString();
                    }
                }

                /// <summary>
                /// ConnectionReleased is the only field that differs from the connect response.
                /// </summary>
                public class Response : SignalParameterBase
                {
                    private Boolean _ConnectionReleased;
                    public Boolean ConnectionReleased
                    {
                        get
                        {
                            return _ConnectionReleased;
                        }
                    }
                    private String _CommunicationReference;
                    public String CommunicationReference
                    {
                        get
                        {
                            return _CommunicationReference;
                        }
                    }

                    public Response(Boolean connectionReleased, String communicationReference)
                    {
                        _ConnectionReleased = connectionReleased;
                        _CommunicationReference = communicationReference;
                    }

                    /// <summary>
                    /// Example: true and "ref1" give
                    /// Incoming.OnDisconnectResponse.Response(ConnectionReleased: True,
                    /// CommunicationReference: ref1).
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append("Incoming.OnDisconnectResponse.Response(");
                        strbStringBuilder.Append("ConnectionReleased: ").Append(_ConnectionReleased.ToString());

                        if (_CommunicationReference != null)
                            strbStringBuilder.Append(", CommunicationReference: ").Append(_CommunicationReference);
                        else
                            strbStringBuilder.Append(", CommunicationReference: NULL");

                        strbStringBuilder.Append(")");
                        return strbStringBuilder.ToString();
                    }
                }
            }

            /// <summary>
            /// Abort differs from the other events: the request holds just a communication
            /// reference and the response holds just a Boolean.
            /// </summary>
            abstract public class OnAbort
            {
                /// <summary>
                /// Carries no invoke id or fieldbus frame, only the reference string.
                /// </summary>
                public class Request : SignalParameterBase
                {
                    private String _CommunicationReference;
                    public String CommunicationReference
                    {
                        get
                        {
                            return _CommunicationReference;
                        }
                    }

                    /// <summary>
                    /// Stores the reference as given; null is accepted.
                    /// </summary>
                    public Request(String communicationReference)
                    {
                        _CommunicationReference = communicationReference;
                    }

                    /// <summary>
                    /// The verbatim literals contain no backslashes or quotes and print exactly as
                    /// written; a null reference gives
                    /// Incoming.OnAbort.Request(CommunicationReference: NULL).
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append(@"Incoming.OnAbort.Request(");

                        if (_CommunicationReference != null)
                            strbStringBuilder.Append(@"CommunicationReference: ").Append(_CommunicationReference);
                        else
                            strbStringBuilder.Append(@"CommunicationReference: NULL");
                        
                        strbStringBuilder.Append(@")");
                        return strbStringBuilder.ToString();
                    }
                }

                /// <summary>
                /// Holds a single flag, AbortPrimaryConnection, and no reference.
                /// </summary>
                public class Response : SignalParameterBase
                {
                    private Boolean _AbortPrimaryConnection;
                    public Boolean AbortPrimaryConnection
                    {
                        get
                        {
                            return _AbortPrimaryConnection;
                        }
                    }

                    public Response(Boolean abortPrimaryConnection)
                    {
                        _AbortPrimaryConnection = abortPrimaryConnection;
                    }

                    /// <summary>
                    /// Prints the flag without a label, for example Incoming.OnAbort.Response(True)
                    /// when built with true.
                    /// </summary>
                    public override string ToString()
                    {
                        return "Incoming.OnAbort.Response(" + _AbortPrimaryConnection.ToString() + ")";
                    }
                }
            }

            /// <summary>
            /// The transaction request carries an invoke id and a fieldbus frame; the response
            /// holds only an invoke id.
            /// </summary>
            abstract public class OnTransactionResponse
            {
                /// <summary>
                /// Same two string fields as the connect and disconnect requests.
                /// </summary>
                public class Request : SignalParameterBase
                {
                    private String _InvokeId;
                    public String InvokeId
                    {
                        get
                        {
                            return _InvokeId;
                        }
                    }
                    private String _FieldbusFrame;
                    public String FieldbusFrame
                    {
                        get
                        {
                            return _FieldbusFrame;
                        }
                    }

                    public Request(String invokeId, String fieldbusFrame)
                    {
                        _InvokeId = invokeId;
                        _FieldbusFrame = fieldbusFrame;
                    }

                    /// <summary>
                    /// Example: invoke id "5" and a null frame give
                    /// Incoming.OnTransactionResponse.Request(InvokeId: 5, FieldbusFrame: NULL);
                    /// the first segment has no leading comma.
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append(@"Incoming.OnTransactionResponse.Request(");

                        if (_InvokeId != null)
                            strbStringBuilder.Append(@"InvokeId: ").Append(_InvokeId);
                        else
                            strbStringBuilder.Append(@"InvokeId: NULL");

                        if (_FieldbusFrame != null)
                            strbStringBuilder.Append(@", FieldbusFrame: ").Append(_FieldbusFrame);
                        else
                            strbStringBuilder.Append(@", FieldbusFrame: NULL");

                        strbStringBuilder.Append(@")");
                        return strbStringBuilder.ToString();
                    }
                }

                /// <summary>
                /// Keeps only the invoke id, with no result flag or reference.
                /// </summary>
                public class Response : SignalParameterBase
                {
                    private String _InvokeId;
                    public String InvokeId
                    {
                        get
                        {
                            return _InvokeId;
                        }
                    }

                    public Response(String invokeId)
                    {
                        _InvokeId = invokeId;
                    }

                    /// <summary>
                    /// Uses string concatenation instead of a null check, and C# concatenation
                    /// treats null as empty, so a null id prints
                    /// Incoming.OnTransactionResponse.Response() while "42" prints
                    /// Incoming.OnTransactionResponse.Response(42).
                    /// </summary>
                    public override string ToString()
                    {
                        return "Incoming.OnTransactionResponse.Response(" + _InvokeId + ")";
                    }
                }
            }
        }

        /// <summary>
        /// Outgoing request types all derive from IFdtCommunicationEventsBaseRequest and so carry a
        /// DtmChannel; the outgoing response types hold no data.
        /// </summary>
        abstract public class Outgoing
        {
            /// <summary>
            /// Shared base for the four outgoing requests; it adds only the channel on top of
            /// SignalParameterBase and leaves ToString to the subclasses, none of which prints the
            /// channel.
            /// </summary>
            abstract public class IFdtCommunicationEventsBaseRequest : SignalParameterBase
            {
                /// <summary>
                /// Set once in the constructor and exposed read-only through Channel.
                /// </summary>
                private DtmChannel _Channel;
                public DtmChannel Channel
                {
                    get
                    {
                        return _Channel;
                    }
                }

                /// <summary>
                /// Protected, so only derived request types supply the channel; a null channel is
                /// stored without complaint.
                /// </summary>
                protected IFdtCommunicationEventsBaseRequest(DtmChannel channel)
                {
                    _Channel = channel;
                }
            }

            /// <summary>
            /// Outgoing connect response: the request bundles the channel, the result values and
            /// the nested request values, while the response is empty.
            /// </summary>
            abstract public class OnConnectResponse
            {
                /// <summary>
                /// Holds all the fields of the incoming connect-response request and response
                /// together, plus the inherited channel.
                /// </summary>
                public class Request : IFdtCommunicationEventsBaseRequest
                {
                    /// <summary>
                    /// The first pair holds the result values and the second pair the nested
                    /// request values.
                    /// </summary>
                    private String _CommunicationReference;
                    private Boolean _ConnectionCreated;

                    private String _InvokeId;
                    private String _FieldbusFrame;

                    // Getter

                    public String InvokeId
                    {
                        get
                        {
                            return _InvokeId;
                        }
                    }

                    public String FieldbusFrame
                    {
                        get
                        {
                            return _FieldbusFrame;
                        }
                    }

                    public String CommunicationReference
                    {
                        get
                        {
                            return _CommunicationReference;
                        }
                    }

                    public Boolean ConnectionCreated
                    {
                        get
                        {
                            return _ConnectionCreated;
                        }
                    }

                    // with nested parameters
                    public Request(DtmChannel channel, String communicationReference, Boolean connectionCreated, String invokeId, String fieldbusFrame)
                        : base(channel)
                    {
                        // The channel is already stored when these assignments run, because C#
                        // executes base(channel) before the constructor body.
                        _CommunicationReference = communicationReference;
                        _ConnectionCreated = connectionCreated;

                        _InvokeId = invokeId;
                        _FieldbusFrame = fieldbusFrame;
                    }

                    /// <summary>
                    /// Writes ConnectionCreated first, then CommunicationReference, InvokeId and
                    /// FieldbusFrame, each string as its value or NULL.
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append("Outgoing.OnConnectResponse.Request(");

                        strbStringBuilder.Append(_ConnectionCreated.ToString());

                        if (_CommunicationReference != null)
                            strbStringBuilder.Append(", CommunicationReference: ").Append(_CommunicationReference);
                        else
                            strbStringBuilder.Append(", CommunicationReference: NULL");

                        // nested parameter:
                        if (_InvokeId != null)
                            strbStringBuilder.Append(", InvokeId: ").Append(_InvokeId);
                        else
                            strbStringBuilder.Append(", InvokeId: NULL");

                        if (_FieldbusFrame != null)
                            strbStringBuilder.Append(", FieldbusFrame: ").Append(_FieldbusFrame);
                        else
                            strbStringBuilder.Append(", FieldbusFrame: NULL");

                        strbStringBuilder.Append(")");
                        return strbStringBuilder.ToString();
                    }
                }

                /// <summary>
                /// Has no fields; only its type and its fixed ToString text identify it.
                /// </summary>
                public class Response : SignalParameterBase
                {
                    public override string ToString()
                    {
                        return "Outgoing.OnConnectRequest.Response()";
                    }
                }
            }

            /// <summary>
            /// Mirrors the outgoing connect case, with a released flag in place of the created
            /// flag.
            /// </summary>
            abstract public class OnDisconnectResponse
            {
                /// <summary>
                /// Constructor arguments run channel, reference, released flag, invoke id, frame,
                /// matching the connect request except for the flag.
                /// </summary>
                public class Request : IFdtCommunicationEventsBaseRequest
                {
                    private String _CommunicationReference;
                    private Boolean _ConnectionReleased;

                    private String _InvokeId;
                    private String _FieldbusFrame;

                    // Getter

                    public String InvokeId
                    {
                        get
                        {
                            return _InvokeId;
                        }
                    }

                    public String FieldbusFrame
                    {
                        get
                        {
                            return _FieldbusFrame;
                        }
                    }

                    public String CommunicationReference
                    {
                        get
                        {
                            return _CommunicationReference;
                        }
                    }

                    public Boolean ConnectionReleased
                    {
                        get
                        {
                            return _ConnectionReleased;
                        }
                    }

                    // with nested parameters
                    public Request(DtmChannel channel, String communicationReference, Boolean connectionReleased, String invokeId, String fieldbusFrame)
                        : base(channel)
                    {
                        _CommunicationReference = communicationReference;
                        _ConnectionReleased = connectionReleased;

                        _InvokeId = invokeId;
                        _FieldbusFrame = fieldbusFrame;
                    }

                    /// <summary>
                    /// Example: released true, reference "r", invoke id "7" and a null frame give
                    /// Outgoing.OnDisconnectResponse.Request(ConnectionReleased: True,
                    /// CommunicationReference: r, InvokeId: 7, FieldbusFrame: NULL).
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append("Outgoing.OnDisconnectResponse.Request(");

                        strbStringBuilder.Append("ConnectionReleased: ").Append(_ConnectionReleased.ToString());

                        if (_CommunicationReference != null)
                            strbStringBuilder.Append(", CommunicationReference: ").Append(_CommunicationReference);
                        else
                            strbStringBuilder.Append(", CommunicationReference: NULL");

                        // nested parameter
                        if (_InvokeId != null)
                            strbStringBuilder.Append(", InvokeId: ").Append(_InvokeId);
                        else
                            strbStringBuilder.Append(", InvokeId: NULL");

                        if (_FieldbusFrame != null)
                            strbStringBuilder.Append(", FieldbusFrame: ").Append(_FieldbusFrame);
                        else
                            strbStringBuilder.Append(", FieldbusFrame: NULL");

                        strbStringBuilder.Append(")");

                        return strbStringBuilder.ToString();
                    }
                }

                /// <summary>
                /// Empty response type; ToString returns a fixed text.
                /// </summary>
                public class Response : SignalParameterBase
                {
                    public override string ToString()
                    {
                        return "Outgoing.OnDisconnectResponse.Response";
                    }
                }
            }

            /// <summary>
            /// The outgoing abort request carries two references, where the incoming abort request
            /// has one.
            /// </summary>
            abstract public class OnAbort
            {
                /// <summary>
                /// Holds no invoke id, frame or flag, only the channel and two reference strings.
                /// </summary>
                public class Request : IFdtCommunicationEventsBaseRequest
                {
                    /// <summary>
                    /// Either reference may be null independently of the other, and ToString prints
                    /// each one separately.
                    /// </summary>
                    private String _BaseCommunicationReference;
                    private String _CommunicationReference;
                    
                    // Getter

                    public String BaseCommunicationReference
                    {
                        get
                        {
                            return _BaseCommunicationReference;
                        }
                    }

                    public String CommunicationReference
                    {
                        get
                        {
                            return _CommunicationReference;
                        }
                    }

                    /// <summary>
                    /// Both reference parameters are strings, so swapping the two arguments still
                    /// compiles but stores each value in the other field.
                    /// </summary>
                    public Request(DtmChannel channel, String baseCommunicationReference, String communicationReference)
                        : base(channel)
                    {
                        _BaseCommunicationReference = baseCommunicationReference;
                        _CommunicationReference = communicationReference;
                    }

                    /// <summary>
                    /// Applies the same null-to-NULL rule to each of the two references before
                    /// closing the bracket.
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append(@"Outgoing.OnAbort.Request(");

                        if (_BaseCommunicationReference != null)
                            strbStringBuilder.Append(@", BaseCommunicationReference: ").Append(_BaseCommunicationReference);
                        else
                            strbStringBuilder.Append(@", BaseCommunicationReference: NULL");
                        
                        if(_CommunicationReference != null)
                            strbStringBuilder.Append(@", CommunicationReference: ").Append(_CommunicationReference);
                        else
                            strbStringBuilder.Append(@", CommunicationReference: NULL");

                        strbStringBuilder.Append(@")");
                        return strbStringBuilder.ToString();
                    }
                }

                /// <summary>
                /// Holds nothing; only the type and its fixed ToString text distinguish it.
                /// </summary>
                public class Response : SignalParameterBase
                {
                    public override string ToString()
                    {
                        return "Outgoing.OnAbort.Response()";
                    }
                }
            }

            /// <summary>
            /// Keeps the base reference and the nested invoke id and frame, but no result flag.
            /// </summary>
            abstract public class OnTransactionResponse
            {
                /// <summary>
                /// Unlike the outgoing connect and disconnect requests, it stores a base
                /// communication reference rather than a plain one.
                /// </summary>
                public class Request : IFdtCommunicationEventsBaseRequest
                {
                    /// <summary>
                    /// The only reference this request holds; there is no CommunicationReference
                    /// property here.
                    /// </summary>
                    private String _BaseCommunicationReference;

                    private String _InvokeId;
                    private String _FieldbusFrame;

                    // Getter

                    public String InvokeId
                    {
                        get
                        {
                            return _InvokeId;
                        }
                    }

                    public String FieldbusFrame
                    {
                        get
                        {
                            return _FieldbusFrame;
                        }
                    }

                    public String BaseCommunicationReference
                    {
                        get
                        {
                            return _BaseCommunicationReference;
                        }
                    }

                    // with nested parameters
                    public Request(DtmChannel channel, String baseCommunicationReference, String invokeId, String fieldbusFrame)
                        : base(channel)
                    {
                        // The channel is already set by the base constructor; these three strings
                        // are stored without checks.
                        _BaseCommunicationReference = baseCommunicationReference;

                        _InvokeId = invokeId;
                        _FieldbusFrame = fieldbusFrame;
                    }

                    /// <summary>
                    /// Example: base "b1", invoke id "9" and frame "AA" give
                    /// Outgoing.OnTransactionResponse.Request(BaseCommunicationReference: b1,
                    /// InvokeId: 9, FieldbusFrame: AA).
                    /// </summary>
                    public override string ToString()
                    {
                        StringBuilder strbStringBuilder = new StringBuilder();
                        strbStringBuilder.Append("Outgoing.OnTransactionResponse.Request(");

                        if (_BaseCommunicationReference != null)
                            strbStringBuilder.Append("BaseCommunicationReference: ").Append(_BaseCommunicationReference);
                        else
                            strbStringBuilder.Append("BaseCommunicationReference: NULL");

                        // nested parameter

                        if (_InvokeId != null)
                            strbStringBuilder.Append(", InvokeId: ").Append(_InvokeId);
                        else
                            strbStringBuilder.Append(", InvokeId: NULL");

                        if (_FieldbusFrame != null)
                            strbStringBuilder.Append(", FieldbusFrame: ").Append(_FieldbusFrame);
                        else
                            strbStringBuilder.Append(", FieldbusFrame: NULL");

                        strbStringBuilder.Append(")");
                        return strbStringBuilder.ToString();
                    }
                }

                /// <summary>
                /// Data-free response, distinguished only by its type and its constant text.
                /// </summary>
                public class Response : SignalParameterBase
                {
                    public override string ToString()
                    {
                        return "Outgoing.OnTransactionResponse.Response()";
                    }
                }
            }
        }
    }
}
