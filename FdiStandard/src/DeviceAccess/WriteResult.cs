using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Result of a write operation in DeviceAccess
    /// </summary>
    [Serializable, System.Runtime.Serialization.DataContract]
    public sealed class WriteResult : FdiDataType<WriteResult>
    {
        #region Properties

        /// <summary>
        /// gets or sets the status code of the write operation.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public StatusCode ResultCode { get; set; }

        /// <summary>
        /// Stk: Action Point
        /// supports returning error values from the DTM 
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public InnerErrorInfo InnerErrorInfo { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// InnerErrorInfo is required, so a successful write must still supply a non-null instance
        /// to pass Verify.
        /// </summary>
        public WriteResult(StatusCode resultCode, InnerErrorInfo innerErrorInfo)
        {
            this.ResultCode = resultCode;
            this.InnerErrorInfo = innerErrorInfo;
        }

        #endregion
    }
}
