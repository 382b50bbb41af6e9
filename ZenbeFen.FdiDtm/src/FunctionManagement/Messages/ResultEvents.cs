/*
 * Declares three public result contracts, for transfer, init and exit, each with an exception flag
 * and an FdiException. Only the transfer result also carries a result string. The flag and the
 * exception are set independently.
 */
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
using System.Runtime.Serialization;

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
    /// <summary>
    /// A TransferResult Result
    /// </summary>
    [DataContract]
    public class TransferResult
    {
        [DataMember]
        public bool ExceptionOccured { get; set; }

        /// <summary>
        /// DataMember gives no Name, so the serialized names follow the property names, and
        /// changing result or exception to another casing changes the contract.
        /// </summary>
        [DataMember]
        public string result { get; set; }

        [DataMember]
        public Fdi.FdiException exception { get; set; }

    }

    /// <summary>
    /// A InitResult Result
    /// </summary>
    [DataContract]
    public class InitResult
    {
        [DataMember]
        public bool ExceptionOccured { get; set; }

        [DataMember]
        public Fdi.FdiException exception { get; set; }
    }

    /// <summary>
    /// A ExitResult Result
    /// </summary>
    [DataContract]
    public class ExitResult
    {
        [DataMember]
        public bool ExceptionOccured { get; set; }

        [DataMember]
        public Fdi.FdiException exception { get; set; }
    }
}
