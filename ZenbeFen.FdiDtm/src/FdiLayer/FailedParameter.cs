/*
 * Data-contract record that describes one parameter that failed: its name, label, status code and
 * error message, all set once in the constructor.
 */
namespace ZenbeFen.FdiDtm.FdiLayer
{
    using System.Runtime.Serialization;
    using Fdi.DeviceAccess;

    [DataContract]
    public class FailedParameter
    {
        public FailedParameter(string name, string label, StatusCode statusCode, string errorMessage)
        {
            this.Name = name;
            this.Label = label;
            this.StatusCode = statusCode;
            this.ErrorMessage = errorMessage;
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Label { get; private set; }

        [DataMember]
        public StatusCode StatusCode { get; private set; }

        [DataMember]
        public string ErrorMessage { get; private set; }

    }
}
