using System;
using System.Runtime.Serialization;
using Fdi.DataTypes;

namespace Fdi.DeviceAccess
{
	/// <summary>
	/// One result per read request. Value may be null when StatusCode is Bad; InnerErrorInfo may be
	/// null, for example when the read asked for no inner error info.
	/// </summary>
	[Serializable]
    [DataContract]
    public class ReadResult : FdiDataType<ReadResult>
	{
        #region  Data Members
        /// <summary>
        /// Gets or sets the latest calculated value that is returned by device. It may be null if the operation failed. 
        /// </summary>
        [DataMember(IsRequired = true)]
        public DataValue Value { get; set; }

        /// <summary>
        /// Gets or sets the quality and limit information. 
        /// </summary>
        [DataMember(IsRequired = true)]
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the timestamp when the value was written at the sensor 
        /// Not the time of the communication interface.
        /// </summary>
        [DataMember(IsRequired = true)]
        public DateTime SourceTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the timestamp when the value was written on the server or acquired by the server. 
        /// Not the time of the communication interface. 
        /// </summary>
        [DataMember(IsRequired = true)]
        public DateTime ServerTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the inner error. It may be null.
        /// </summary>
        [DataMember( IsRequired = true)]
        public InnerErrorInfo InnerErrorInfo { get; set; }

        #endregion

        /// <summary>
        /// Constructs a <see cref="ReadResult"/> object.
        /// </summary>
        /// <param name="value">The latest calculated value that is returned by device. </param>
        /// <param name="statusCode">The quality and limit information.</param>
        /// <param name="sourceTimestamp">The timestamp when the value was written at the sensor.</param>
        /// <param name="serverTimestamp">The timestamp when the value was written on the server or acquired by the server.</param>
        /// <param name="innerErrorInfo">The inner error information.</param>
        public ReadResult(DataValue value, StatusCode statusCode,
            DateTime sourceTimestamp, DateTime serverTimestamp, InnerErrorInfo innerErrorInfo)
        {
            // Fields are stored as given; no check ties Value being null to a Bad status.
            Value           = value;
            StatusCode      = statusCode;
            // SourceTimestamp is the time at the sensor and ServerTimestamp the time the server
            // received the value. Neither is the time of communication.
            SourceTimestamp = sourceTimestamp;
            ServerTimestamp = serverTimestamp;
            InnerErrorInfo  = innerErrorInfo;
        }
    }  
}
