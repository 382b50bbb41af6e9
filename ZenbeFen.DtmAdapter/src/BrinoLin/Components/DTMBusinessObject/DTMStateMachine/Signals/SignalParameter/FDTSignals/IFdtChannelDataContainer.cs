/*
 * Holds the request and response parameter objects for reading and writing channel parameters.
 * GetChannelParameters takes a channel, a parameter path and a protocol id and returns a
 * parameters string. SetChannelParameters takes the same three values plus the parameters string
 * to write and returns a boolean. Each value is set only in its constructor and read through
 * getter-only properties, and each type's ToString builds a one-line log form. The group classes
 * have protected constructors, so only the nested Request and Response types are instantiated.
 */
using System.Linq;
using System.Text;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;


namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals
{
    /// <summary>
    /// Class to hold signal parameters required for the operation GetChannelParameters of the interface IFdtChannelData
    /// </summary>
    class IFdtChannelDataContainer
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public IFdtChannelDataContainer()
        {
        }

        /// <summary>
        /// Abstract class that hold all parameter classes related to the signals IFdtChannelData.GetChannelParameters
        /// </summary>
        public abstract class GetChannelParameters
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected GetChannelParameters()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Class that hold all request parameter for partner method GetChannelParameters().
            /// </summary>
            public class Request : SignalParameterBase
            {
                //
                // Parameters as defined by the specification.
                

                private DtmChannel _DtmChannel;
                /// <summary>
                /// Path and protocol id are held as given, with no check for null or empty here;
                /// ToString prints NULL for a null value.
                /// </summary>
                private string _ParameterPath;
                private string _ProtocolId;

                //
                // Explicit constructor.

                public Request(DtmChannel dtmChannel,
                               string parameterPath,
                               string protocolId)
                {
                    // The constructor is the only place these fields are set, so a Request keeps
                    // the values it was built with.
                    _DtmChannel = dtmChannel;
                    _ParameterPath = parameterPath;
                    _ProtocolId = protocolId;
                }

                /// <summary>
                /// The getter returns the stored reference itself, so callers get the same channel
                /// object that was passed to the constructor.
                /// </summary>
                public DtmChannel DtmChannel
                {
                    get
                    {
                        return _DtmChannel;
                    }
                }

                public string ParameterPath
                {
                    get
                    {
                        return _ParameterPath;
                    }
                }

                public string ProtocolId
                {
                    get
                    {
                        return _ProtocolId;
                    }
                }

                /// <summary>
                /// Builds one log line in a fixed order (channel, path, protocol), writing NULL for
                /// any missing value; for example, a null channel, path "a/b" and null protocol
                /// give "GetChannelParameters.Request(DtmChannel: NULL, ParameterPath: a/b,
                /// ProtocolId: NULL)".
                /// </summary>
                public override string ToString()
                {
                    StringBuilder b = new StringBuilder();
                    b.Append("GetChannelParameters.Request(");
                    if (_DtmChannel != null)
                    {
                        // The channel is formatted through its own ToString, so this part of the
                        // text depends on that type.
                        b.Append("DtmChannel: ").Append(_DtmChannel.ToString());
                    }
                    else
                    {
                        b.Append("DtmChannel: NULL");
                    }
                    // An empty path is not null, so it prints as "ParameterPath: " with nothing
                    // after it.
                    if (_ParameterPath != null)
                    {
                        b.Append(", ParameterPath: ").Append(_ParameterPath);
                    }
                    else
                    {
                        b.Append(", ParameterPath: NULL");
                    }
                    // Each field gets its own null check, so one missing value does not hide the
                    // others in the output.
                    if (_ProtocolId != null)
                    {
                        b.Append(", ProtocolId: ").Append(_ProtocolId);
                    }
                    else
                    {
                        b.Append(", ProtocolId: NULL");
                    }
                    // The closing parenthesis is added last whatever the field values, so every
                    // output is bracketed.
                    b.Append(")");
                    return b.ToString();
                }
            }

            /// <summary>
            /// Class that hold all response parameter for partner method GetChannelParameters().
            /// </summary>
            public class Response : SignalParameterBase
            {
                /// <summary>
                /// The parameters come back as a single string; this class does not parse or check
                /// its content.
                /// </summary>
                private string _Parameters;

                // Explicit constructor
                public Response(string parameters)
                {
                    // A null value is kept as is and later printed as NULL by ToString.
                    _Parameters = parameters;
                }

                public string Parameters
                {
                    get
                    {
                        return _Parameters;
                    }
                }

                /// <summary>
                /// For example, a response built with null prints
                /// "GetChannelParameters.Response(Parameters: NULL)".
                /// </summary>
                public override string ToString()
                {
                    StringBuilder b = new StringBuilder();
                    b.Append("GetChannelParameters.Response(");
                    if (_Parameters != null)
                    {
                        b.Append("Parameters: ").Append(_Parameters);
                    }
                    else
                    {
                        b.Append("Parameters: NULL");
                    }
                    b.Append(")");
                    return b.ToString();
                }
            }
        }

        /// <summary>
        /// Abstract class that hold all parameter classes related to the signals IFdtChannelData.SetChannelParameters
        /// </summary>
        public abstract class SetChannelParameters
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected SetChannelParameters()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Class that hold all request parameter for partner method SetChannelParameters().
            /// </summary>
            public class Request : SignalParameterBase
            {
                //
                // Parameters as defined by the specification.
                

                private DtmChannel _DtmChannel;
                private string _ParameterPath;
                private string _ProtocolId;
                /// <summary>
                /// The parameters string to write travels alongside the same channel, path and
                /// protocol fields that the get request uses.
                /// </summary>
                private string _Parameters;

                //
                // Explicit constructor.

                public Request(DtmChannel dtmChannel,
                               string parameterPath,
                               string protocolId,
                               string parameters)
                {
                    // All four values are stored as passed, nulls included.
                    _DtmChannel = dtmChannel;
                    _ParameterPath = parameterPath;
                    _ProtocolId = protocolId;
                    _Parameters = parameters;
                }

                /// <summary>
                /// These getter-only properties mirror the constructor arguments; nothing in this
                /// class changes them after construction.
                /// </summary>
                public DtmChannel DtmChannel
                {
                    get
                    {
                        return _DtmChannel;
                    }
                }

                public string ParameterPath
                {
                    get
                    {
                        return _ParameterPath;
                    }
                }

                public string ProtocolId
                {
                    get
                    {
                        return _ProtocolId;
                    }
                }
                public string Parameters
                {
                    get
                    {
                        return _Parameters;
                    }
                }

                /// <summary>
                /// Same layout as the get request, with Parameters appended last; a request whose
                /// four values are all null prints "SetChannelParameters.Request(DtmChannel: NULL,
                /// ParameterPath: NULL, ProtocolId: NULL, Parameters: NULL)".
                /// </summary>
                public override string ToString()
                {
                    StringBuilder b = new StringBuilder();
                    b.Append("SetChannelParameters.Request(");
                    if (_DtmChannel != null)
                    {
                        b.Append("DtmChannel: ").Append(_DtmChannel.ToString());
                    }
                    else
                    {
                        b.Append("DtmChannel: NULL");
                    }
                    if (_ParameterPath != null)
                    {
                        b.Append(", ParameterPath: ").Append(_ParameterPath);
                    }
                    else
                    {
                        b.Append(", ParameterPath: NULL");
                    }
                    if (_ProtocolId != null)
                    {
                        b.Append(", ProtocolId: ").Append(_ProtocolId);
                    }
                    else
                    {
                        b.Append(", ProtocolId: NULL");
                    }
                    // Parameters is checked on its own, so a request with a channel but no
                    // parameters still prints the channel before "Parameters: NULL".
                    if (_Parameters != null)
                    {
                        b.Append(", Parameters: ").Append(_Parameters);
                    }
                    else
                    {
                        b.Append(", Parameters: NULL");
                    }
                    b.Append(")");
                    return b.ToString();
                }
            }

            /// <summary>
            /// Class that hold all response parameter for partner method SetChannelParameters().
            /// </summary>
            public class Response : SignalParameterBase
            {
                /// <summary>
                /// Holds only whether the set call reported success; no parameters string is
                /// returned on this path.
                /// </summary>
                private bool _Ok;

                // Explicit constructor
                public Response(bool ok)
                {
                    _Ok = ok;
                }

                public bool Ok
                {
                    get
                    {
                        return _Ok;
                    }
                }

                /// <summary>
                /// Boolean.ToString gives "True" or "False", so a successful response prints
                /// "SetChannelParameters.Response(True)".
                /// </summary>
                public override string ToString()
                {
                    return "SetChannelParameters.Response(" + _Ok.ToString() + ")";
                }
            }
        }
    }
}
