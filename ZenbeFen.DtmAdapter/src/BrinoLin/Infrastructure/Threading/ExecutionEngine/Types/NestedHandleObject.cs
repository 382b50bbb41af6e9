using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types
{
    /// <summary>
    /// Nested handle object holds incoming call identifier.
    /// </summary>
    /// <remarks>This class is used within the execution engine to support nested executions.</remarks>
    [Serializable()]
    internal sealed class NestedHandleObject
    {
        /// <summary>
        /// Identifier of the incoming call.
        /// </summary>
        public readonly int IncomingCallIdentifier;

        /// <summary>
        /// Constructor of the <see cref="NestedHandleObject"/> class.
        /// </summary>
        /// <param name="incomingCallIdentifier">Incoming call identifier to hold.</param>
        public NestedHandleObject(int incomingCallIdentifier)
        {
            // The value is stored as given, with no range check.
            IncomingCallIdentifier = incomingCallIdentifier;
        }

        /// <summary>
        /// Overrides Object.ToString method and returns string representation of the current class.
        /// </summary>
        /// <returns>The string representation of the current class.</returns>
        public override string ToString()
        {
            // For example, identifier 42 gives "NestedHandleObject( 42 )".
            return "NestedHandleObject( " + IncomingCallIdentifier.ToString() + " )";
        }
    }
}
