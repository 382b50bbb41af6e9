using System.Linq;
using System.Text;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;


namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals
{
    /// <summary>
    /// Class to hold signal parameters required for the operation OnPreparedToRelease of the interface IDtmEvents
    /// </summary>
    class IDtmEvents
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public IDtmEvents()
        {
        }

        /// <summary>
        /// Abstract class that hold all parameter classes related to the signals IDtmEvents.OnPreparedToRelease
        /// </summary>
        internal abstract class OnPreparedToRelease
        {
            /// <summary>
            /// Hide default constructor.
            /// </summary>
            protected OnPreparedToRelease()
            {
                // Can not create an instance of this type anywhere in the project as all constructors have been hidden.
            }

            /// <summary>
            /// Class that hold all request parameter for partner method OnPreparedToRelease().
            /// </summary>
            public class Request : SignalParameterBase
            {
                //
                // Parameters as defined by the specification.


                private DtmReference _DtmReference;
                /// <summary>
                /// The array is stored as passed, not copied. Changes the caller makes after
                /// construction show up here and in ToString.
                /// </summary>
                private byte[] _PersistenceData;
                private bool _IsErrorCase;

                //
                // Explicit constructor.

                public Request(DtmReference dtmReference,
                               byte[] persistentData,
                               bool isErrorCase)
                {
                    _DtmReference = dtmReference;
                    _PersistenceData = persistentData;
                    _IsErrorCase = isErrorCase;
                }

                public DtmReference DtmReference
                {
                    get
                    {
                        return _DtmReference;
                    }
                }

                public byte[] PersistenceData
                {
                    get
                    {
                        return _PersistenceData;
                    }
                }

                public bool IsErrorCase
                {
                    get
                    {
                        return _IsErrorCase;
                    }
                }

                /// <summary>
                /// Null fields print as "NULL", so tracing never fails on a missing reference or
                /// missing data.
                /// </summary>
                public override string ToString()
                {
                    StringBuilder b = new StringBuilder();
                    b.Append("OnPreparedToRelease.Request(");
                    if (_DtmReference != null)
                    {
                        b.Append("DtmReference: " + _DtmReference.ToString());
                    }
                    else
                    {
                        b.Append("DtmReference: NULL");
                    }

                    if (_PersistenceData != null)
                    {
                        // The whole persistence buffer is printed as hex, two characters per byte.
                        // A 1000-byte buffer adds 2000 characters to each trace line.
                        b.Append(", PersistenceData: " + Bytes2Hex(_PersistenceData));
                    }
                    else
                    {
                        b.Append(", PersistenceData: NULL");
                    }
                    b.Append(", IsErrorCase: " + _IsErrorCase.ToString());
                    b.Append(")");
                    return b.ToString();
                }

                /// <summary>
                /// Each byte becomes two uppercase hex digits. For example, bytes 0x0A,0xFF give
                /// "0AFF". The builder's initial capacity is the byte count, half the final length,
                /// so it grows once. An empty array gives an empty string, and a null array throws,
                /// which is why the caller checks for null first.
                /// </summary>
                private static string Bytes2Hex(byte[] bytes)
                {
                    StringBuilder sb = new StringBuilder(bytes.Length);
                    foreach (byte b in bytes)
                    {
                        sb.Append(b.ToString("X2"));
                    }
                    return sb.ToString();
                }
            }

            /// <summary>
            /// Class that hold all response parameter for partner method OnPreparedToRelease().
            /// </summary>
            public class Response : SignalParameterBase
            {
                // no out parameter

                // Default constructor
                public Response()
                {
                }

                public override string ToString()
                {
                    return "OnPreparedToRelease.Response()";
                }
            }

        }
    }
}
