using System;
using System.Runtime.Serialization;
using System.Threading;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>
    /// <para>Identifier for an individual instance of the DTM.</para>
    /// <para>
    /// Instance of this DTM is distinguished from other instances of this DTM running in the same process as well as other instances of this DTM running in the different process.
    /// </para>
    /// </summary>
    [DataContract]
    public sealed class DtmInstanceId : IEquatable<DtmInstanceId>
    {
        /// <summary>
        /// Counter value within this process; with the GUID it separates instances both inside the
        /// process and across processes.
        /// </summary>
        [DataMember] private readonly int _ProcessId;
        [DataMember] private readonly Guid _GlobalId;
        /// <summary>
        /// Static and shared by every instance in the process; the first id is 1.
        /// </summary>
        private static int _InstanceCounter;
        ///<summary>
        /// Create a new <see cref="DtmInstanceId"/> uniquely distinguishing this instance of the DTM.
        ///</summary>
        public DtmInstanceId()
        {
            // Atomic, so instances created on different threads get different ids.
            _ProcessId = Interlocked.Increment(ref _InstanceCounter);
            _GlobalId = Guid.NewGuid();
        }
        /// <summary>Numeric identifier for this DTM as recorded in the current process.</summary>
        public int ProcessId => _ProcessId;
        /// <summary>Globally unique string identifier (GUID) for this DTM.</summary>
        public Guid GlobalId => _GlobalId;
        public override string ToString()
        {
            // For example, counter 3 gives "3--" followed by the GUID.
            return $"{_ProcessId}--{_GlobalId}";
        }
        /// <summary>
        /// Predicate equivalent to <see cref="Equals(object)"/>. This comparison checks the values of <see cref="DtmInstanceId.ProcessId"/> and <see cref="DtmInstanceId.GlobalId"/>.
        /// </summary>
        public bool Equals(DtmInstanceId other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Both parts must match; the GUID alone already separates instances across processes.
            return _ProcessId == other._ProcessId && _GlobalId.Equals(other._GlobalId);
        }
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj)) return true;
            return obj is DtmInstanceId id && Equals(id);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 spreads the counter before it is XORed with the GUID hash;
                // unchecked lets the product overflow without throwing.
                return (_ProcessId*397) ^ _GlobalId.GetHashCode();
            }
        }
        public static bool operator ==(DtmInstanceId left, DtmInstanceId right)
        {
            // Calls the static object.Equals, which handles nulls on either side and then the
            // overridden Equals.
            return Equals(left, right);
        }
        public static bool operator !=(DtmInstanceId left, DtmInstanceId right)
        {
            return !Equals(left, right);
        }
    }
}
