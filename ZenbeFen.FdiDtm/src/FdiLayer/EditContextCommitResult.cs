/*
 * Serializable result of an edit-context commit, made of a status code and the parameters that
 * failed.
 */
namespace ZenbeFen.FdiDtm.FdiLayer
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdi.DeviceAccess;

    [DataContract]
    public class EditContextCommitResult
    {
        [DataMember(IsRequired = true)]
        public StatusCode ResultCode { get; private set; }

        [DataMember(IsRequired = true)]
        public IEnumerable<FailedParameter> FailedParameters { get; private set; }

        public EditContextCommitResult(StatusCode resultCode, IEnumerable<FailedParameter> failedParameters)
        {
            this.ResultCode = resultCode;
            // The sequence is copied into a new list, so later changes to the caller's collection
            // do not show here; a null argument throws ArgumentNullException.
            this.FailedParameters = new List<FailedParameter>(failedParameters);
        }
    }
}
