using System;

namespace Fdi.Frame
{
    /// <summary>
    /// Specifies the event category of the trace event generated.
    /// Describes which TraceEvent calls should result in traces.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [Flags]
    public enum TraceEventTypes
    {
        /// <summary>
        /// The value is 0.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        None = 0,

        /// <summary>
        /// Critical errors.
        /// The value is 1.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Critical = 1,

        /// <summary>
        /// Recoverable errors.
        /// The value is 2.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Error = 2,

        /// <summary>
        /// Warnings.
        /// The value is 4.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Warning = 4,

        /// <summary>
        /// Informational events.
        /// The value is 8.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Information = 8,

        /// <summary>
        /// Verbose events.
        /// The value is 16.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Verbose = 16
    }
}
