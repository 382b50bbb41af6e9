using Fdt.Communication;
using JetBrains.Annotations;
using System;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    internal abstract class CommunicationReferenceHelper
    {
        /// <summary>
        /// Gets the communication reference from a fieldbus frame.
        /// </summary>
        /// <param name="fieldbusFrame">The fieldbus frame.</param>
        /// <param name="response">The connect response.</param>
        /// <returns>The communication reference or an empty string.</returns>
        [NotNull]
        public static string FromConnectResponse([NotNull] string fieldbusFrame, [NotNull] ConnectResponse response)
        {
            string communicationReference = String.Empty;

            // Without a reference Guid, the method returns an empty string.
            if (response.CommunicationReference != Guid.Empty)
            {
                // Linear search instead of regex because regex performance is about 50 times worse (85 ms vs. 1.4 ms)
                var index = fieldbusFrame.IndexOf(response.CommunicationReference.ToString(), StringComparison.InvariantCultureIgnoreCase);

                // A match at index 0 is treated as not found. The 36 characters are the hyphenated
                // Guid length, which keeps the casing the frame used.
                if (index > 0)
                    communicationReference = fieldbusFrame.Substring(index, 36);
            }

            return communicationReference;
        }
         
        /// <summary>
        /// Replaces the communication reference in the fieldbus frame.
        /// </summary>
        /// <param name="fieldbusFrame">The fieldbus frame.</param>
        /// <param name="communicationReference">The communication reference.</param>
        /// <returns>The new fieldbus frame with the maintained communication reference.</returns>
        [NotNull]
        public static string Replace([NotNull] string fieldbusFrame, [NotNull] string communicationReference)
        {
            // Only the lower-case spelling is replaced, so the occurrences that Guid.ToString
            // produced get the given casing.
            return fieldbusFrame.Replace(
                communicationReference.ToLowerInvariant(),
                communicationReference);
        }
    }
}
