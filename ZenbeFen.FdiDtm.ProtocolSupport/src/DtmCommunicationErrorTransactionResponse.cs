namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System;
    using Fdt.Communication;

    /// <summary>
    /// TransactionResponse to indicate a communication error.
    /// </summary>
    public class DtmCommunicationErrorTransactionResponse
        : TransactionResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DtmCommunicationErrorTransactionResponse"/> class.
        /// </summary>
        /// <param name="communicationReference">
        /// The communication reference.
        /// </param>
        /// <param name="communicationError">
        /// The communication error.
        /// </param>
        public DtmCommunicationErrorTransactionResponse(Guid communicationReference, CommunicationError communicationError)
        {
            // Id is left unset by this overload; use the other one when the response must carry an
            // id.
            CommunicationReference = communicationReference;
            ErrorInformation = communicationError;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmCommunicationErrorTransactionResponse"/> class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="communicationReference">
        /// The communication reference.
        /// </param>
        /// <param name="communicationError">
        /// The communication error.
        /// </param>
        public DtmCommunicationErrorTransactionResponse(
            string id,
            Guid communicationReference,
            CommunicationError communicationError)
        {
            // The id, reference and error are stored as given, with no checks for null or an empty
            // Guid.
            Id = id;
            CommunicationReference = communicationReference;
            ErrorInformation = communicationError;
        }
    }
}
