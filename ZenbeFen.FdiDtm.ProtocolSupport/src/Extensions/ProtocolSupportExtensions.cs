/*
 * Translates FDT-side data into the FDI-side protocol and error types, and turns transaction
 * responses into the integer codes of ServiceError.Transfer. Protocol IDs are matched as exact
 * upper-case "D" strings, and the Guid overload formats and upper-cases its value so that both
 * overloads agree. Error conversion returns null for a missing error or a ReservedByDevice error.
 * The generic overload replaces that null with a Failed error that names the expected and received
 * types. ToHex renders bytes as text for display.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport.Extensions
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;
    using ZenbeFen.FdiDtm.Common;
    using Fdi.DeviceModelServices.Managed;
    using Fdi.DeviceModelServices.Managed.Communication;
    using Fdt.Communication;
    using CommunicationError = Fdi.DeviceModelServices.Managed.Communication.CommunicationError;
    using CommunicationProtocol = Fdi.DeviceModelServices.Managed.Communication.CommunicationProtocol;
    using CommunicationErrors = Fdi.DeviceModelServices.Managed.Communication.CommunicationErrors;
    using TransactionRequest = Fdt.Communication.TransactionRequest;
    using TransactionResponse = Fdt.Communication.TransactionResponse;

    public static class ProtocolSupportExtensions
    {
        /// <summary>
        /// This text is substituted when an FDT error has no descriptor, so every converted error
        /// carries a description.
        /// </summary>
        public static readonly string ErrorDescriptorMissingMessage = "No error description is available";

        /// <summary>
        /// These constants must stay in upper-case "D" form (hyphens, no braces), because the
        /// switch below compares strings exactly and case-sensitively.
        /// </summary>
        private const string HartBasicProtocolIdAsString = "036D1498-387B-11D4-86E1-00E0987270B9";
        private const string HartFskProtocolIdAsString = "98503B8F-0FFB-4EB7-BB67-F4D6BD16DB8D";
        private const string HartWirelessProtocolIdAsString = "74D29D22-F752-40EF-A747-ACA72C791155";
        private const string HartRs485ProtocolIdAsString = "58001A08-C178-4A59-A76B-9EF9111CB83D";
        private const string HartInfraredProtocolIdAsString = "EF708CB7-A2A1-42AF-890C-15CEB680CC12";
        private const string HartIpProtocolIdAsString = "D122D172-F0C7-4B03-965B-512CD4C0871E";
        private const string ProfinetProtocolIdAsString = "DFC98364-DAB8-493B-BB92-23B3F92FEBCD";
        private const string ProfibusDpv1ProtocolIdAsString = "036D1499-387B-11D4-86E1-00E0987270B9";

        /// <summary>
        /// A string that differs from a constant only in case or braces yields Unknown. A null
        /// string matches no case and also falls to default, so it yields Unknown.
        /// </summary>
        public static CommunicationProtocol ToCommunicationProtocol(this string protocolIdAsString)
        {
            switch (protocolIdAsString)
            {
                case HartBasicProtocolIdAsString:
                case HartFskProtocolIdAsString:
                case HartWirelessProtocolIdAsString:
                case HartRs485ProtocolIdAsString:
                case HartInfraredProtocolIdAsString:
                case HartIpProtocolIdAsString:
                    return CommunicationProtocol.Hart;
                case ProfibusDpv1ProtocolIdAsString:
                    return CommunicationProtocol.Profibus;
                case ProfinetProtocolIdAsString:
                    return CommunicationProtocol.Profinet;
                default:
                    return CommunicationProtocol.Unknown;
            }
        }

        public static CommunicationProtocol ToCommunicationProtocol(this Guid protocolId)
        {
            // Guid.ToString("D") emits lower-case hex. Upper-casing it lets a Guid equal to a
            // constant hit the same case as the constant's own string.
            return ToCommunicationProtocol(protocolId.ToString("D", CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture));
        }

        [ExcludeFromCodeCoverage]
        public static string ToHex(this byte[] bytes)
        {
            // A null array yields the literal "Empty". An empty array skips the loop and yields an
            // empty string.
            if (bytes == null)
            {
                return "Empty";
            }
            
            var builder = new StringBuilder();

            for (var i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("X2"));

                // The separator goes only between bytes, so { 0x0A, 0xFF } becomes "0A FF" with no
                // trailing space.
                if (i != bytes.Length - 1)
                {
                    builder.Append(' ');
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// A null result means there is no error to report. Callers that need a non-null error use
        /// the generic overload, which turns null into Failed.
        /// </summary>
        public static CommunicationError ToFdiCommunicationError(this Fdt.Communication.CommunicationError fdtCommunicationError)
        {
            if (fdtCommunicationError == null)
            {
                return null;
            }

            // ReservedByDevice errors are ignored.
            if (fdtCommunicationError.Error == Fdt.Communication.CommunicationErrors.ReservedByDevice)
            {
                return null;
            }

            CommunicationErrors communicationError;

            // Listed FDT values map one-to-one. Any other value, including Aborted and
            // InvalidCommunicationReference, becomes Failed.
            switch (fdtCommunicationError.Error)
            {
                case Fdt.Communication.CommunicationErrors.NoError:
                    communicationError = CommunicationErrors.NoError;
                    break;
                case Fdt.Communication.CommunicationErrors.NotSupported:
                    communicationError = CommunicationErrors.NotSupported;
                    break;
                case Fdt.Communication.CommunicationErrors.Rejected:
                    communicationError = CommunicationErrors.Rejected;
                    break;
                case Fdt.Communication.CommunicationErrors.Incomplete:
                    communicationError = CommunicationErrors.Incomplete;
                    break;
                case Fdt.Communication.CommunicationErrors.Canceled:
                    communicationError = CommunicationErrors.Canceled;
                    break;
                case Fdt.Communication.CommunicationErrors.Failed:
                    communicationError = CommunicationErrors.Failed;
                    break;
                case Fdt.Communication.CommunicationErrors.BadFrameFormat:
                    communicationError = CommunicationErrors.BadFrameFormat;
                    break;
                case Fdt.Communication.CommunicationErrors.NoDevice:
                    communicationError = CommunicationErrors.NoDevice;
                    break;
                case Fdt.Communication.CommunicationErrors.DeviceBusy:
                    communicationError = CommunicationErrors.DeviceBusy;
                    break;
                case Fdt.Communication.CommunicationErrors.AccessLocked:
                    communicationError = CommunicationErrors.AccessLocked;
                    break;
                default:
                    communicationError = CommunicationErrors.Failed;
                    break;
            }

            // The error code is passed through unchanged; only a null descriptor is replaced.
            return new CommunicationError(communicationError, fdtCommunicationError.ErrorCode, fdtCommunicationError.ErrorDescriptor ?? ErrorDescriptorMissingMessage);
        }

        /// <summary>
        /// A null response, a response without ErrorInformation, and a ReservedByDevice error all
        /// return null here.
        /// </summary>
        public static CommunicationError ToFdiCommunicationError(this TransactionResponse response)
        {
            if (response == null)
            {
                return null;
            }
            
            return ToFdiCommunicationError(response.ErrorInformation);
        }
        
        /// <summary>
        /// This overload always returns a non-null error. TResponseExpected is used only in the
        /// message text.
        /// </summary>
        public static CommunicationError ToFdiCommunicationError<TResponseExpected>(this TransactionResponse response)
        {
            var communicationError = response != null ? ToFdiCommunicationError(response.ErrorInformation) : null;

            // This path runs when the response is null, has no error information, or reports
            // ReservedByDevice, even if the response is of the expected type. For a null response
            // the message ends "but 'null' is received."
            if (communicationError == null)
            {
                communicationError = new CommunicationError(CommunicationErrors.Failed, "Bad", $"Expected '{typeof(TResponseExpected)}', but '{(response?.GetType().ToString() ?? "null")}' is received.");
            }

            return communicationError;
        }

        /// <summary>
        /// Without error information, the response type alone decides the result: a
        /// TExpectedResponse instance gives Success. A null response fails the 'is' test and gives
        /// InvalidResponse.
        /// </summary>
        public static int ToServiceError<TExpectedResponse>(this TransactionResponse response)
        {
            if (response?.ErrorInformation == null)
            {
                return response is TExpectedResponse ? ServiceError.Transfer.Success : ServiceError.Transfer.InvalidResponse;
            }

            // Aborted and Canceled both map to Canceled, and NoDevice maps to NoConnection.
            switch (response.ErrorInformation.Error)
            {
                case Fdt.Communication.CommunicationErrors.Aborted:
                case Fdt.Communication.CommunicationErrors.Canceled:
                    return ServiceError.Transfer.Canceled;
                case Fdt.Communication.CommunicationErrors.InvalidCommunicationReference:
                    return ServiceError.Transfer.InvalidCommunicationReference;
                case Fdt.Communication.CommunicationErrors.NoDevice:
                    return ServiceError.Transfer.NoConnection;
            }

            // Any other reported error ends here, including an explicit NoError. For example, a
            // response of the expected type whose ErrorInformation says NoError still returns -6.
            return ServiceError.Transfer.InvalidResponse;
        }

        /// <summary>
        /// The request type is checked first. A request of the wrong type returns InvalidResponse
        /// without looking at the response.
        /// </summary>
        public static int ToServiceError<TExpectedResponse, TExpectedRequest>(this TransactionResponse response, TransactionRequest request)
        {
            if (request is TExpectedRequest)
            {
                return response.ToServiceError<TExpectedResponse>();
            }

            return ServiceError.Transfer.InvalidResponse;
        }
    }
}
