using System;
using System.Runtime.Serialization;
using Fdi.DeviceAccess;

namespace Fdi
{
    /// <summary>
    /// Stk: New requirement
    /// represents a269q/ fault message. Sent internal to C# fdi implementation,
    /// to the device. This type of exception can contain additional contextual
    /// information to aide diagnostics of both the fdi container and the actual device.
    /// </summary>
    [Serializable]
    public class FdiServiceResultException : FdiException
    {
        /// <summary>
        /// These keys name the extra fields in serialized data; renaming them breaks round-trips
        /// with data written under the old keys.
        /// </summary>
        private const string StatusCodeSerializationID = "STATUS_CODE";
        private const string ErrorInfoSerializationID = "ERROR_INFO";

        public StatusCode StatusCode { get; private set; }

        public InnerErrorInfo ErrorInfo { get; private set; }

        public FdiServiceResultException()
            : base()
        {
            // Without an explicit code the status defaults to Bad.
            this.StatusCode = StatusCode.Bad;
            this.ErrorInfo = null;
        }

        public FdiServiceResultException(string message)
            : base(message)
        {
            this.StatusCode = StatusCode.Bad;
            this.ErrorInfo = null;
        }

        public FdiServiceResultException(string message, Exception innerException)
            : base(message, innerException)
        {
            this.StatusCode = StatusCode.Bad;
            this.ErrorInfo = null;
        }

        /// <summary>
        /// Serialized data missing these fields still loads, falling back to null error info and a
        /// Bad status instead of failing.
        /// </summary>
        protected FdiServiceResultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (null == info)
            {
                throw new ArgumentNullException("info");
            }

            try
            {
                this.ErrorInfo = (Fdi.DeviceAccess.InnerErrorInfo)info.GetValue(ErrorInfoSerializationID, typeof(Fdi.DeviceAccess.InnerErrorInfo));
            }
            catch (SerializationException)
            {
                this.ErrorInfo = null;
            }

            try
            {
                this.StatusCode = (StatusCode)info.GetValue(StatusCodeSerializationID, typeof(StatusCode));
            }
            catch (SerializationException)
            {
                this.StatusCode = StatusCode.Bad;
            }
        }

        /// <summary>
        /// used to initialize instance that includes a specafic status code.
        /// Commnonly used in a callback to push a "Bad" error up through the object
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        /// <param name="statusCode"></param>
        public FdiServiceResultException(
            string message
            , Exception innerException
            , StatusCode statusCode)
            : base(message, innerException)
        {
            // This overload carries a specific status but no inner error detail.
            this.ErrorInfo = null;
            this.StatusCode = statusCode;
        }

        public FdiServiceResultException(
            string message
            , Exception innerException
            , StatusCode statusCode
            , InnerErrorInfo errorInfo)
            : base(message, innerException)
        {
            this.ErrorInfo = errorInfo;
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// serialize class state to info
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (null == info)
            {
                throw new ArgumentNullException("info");
            }

            // The extra fields are added before calling the base method so the full state is
            // written; they must match the keys read in the serialization constructor.
            info.AddValue(StatusCodeSerializationID, this.StatusCode);
            info.AddValue(ErrorInfoSerializationID, this.ErrorInfo);

            base.GetObjectData(info, context);
        }
    }
}
