using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Text;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
    /// <summary>
    /// Simple class derived from LazyString to mark lazy strings.
    /// </summary>
    internal class ExtendedLazyString : LazyString
    {
        /// <summary>
        /// Feedback if string is trace.
        /// </summary>
        public readonly bool IsTrace = false;

        /// <summary>
        /// Constructs the object.
        /// </summary>
        /// <param name="isTrace">True if the message is trace string.</param>
        public ExtendedLazyString(bool isTrace, params object[] parts)
            : base(parts)
        {
            // Marks the string as trace output; the caller decides what to do with it.
            IsTrace = isTrace;
        }

        /// <summary>
        /// Constructs the object.
        /// </summary>
        /// <param name="isTrace">True if the message is trace string.</param>
        public ExtendedLazyString(bool isTrace, string[] parts)
            : base(parts)
        {
            // Same as the params overload, for a string array of parts.
            IsTrace = isTrace;
        }
    }
}
