using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Stk: Action Point
    /// 
    /// 
    /// result of an unsubscribe operation from DeviceAccess
    /// </summary>
    [Serializable, System.Runtime.Serialization.DataContract]
    public class UnsubscribeResult : FdiDataType<UnsubscribeResult>
    {
        /// <summary>
        /// gets or sets the result of the operation
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public StatusCode ResultCode { get; set; }

        /// <summary>
        /// initializes instance of the class
        /// </summary>
        /// <param name="resultCode">status of the operation</param>
        public UnsubscribeResult(StatusCode resultCode)
        {
            // Holds only the status code, which Verify never treats as missing because it is not a
            // reference type.
            this.ResultCode = resultCode;
        }
    }
}
