/*
 * Marks manual DTM operations by putting a fixed prefix in front of their names. It also lets
 * callers check whether a set of parallel and sequential operation names holds anything else. Both
 * the plain and the generic variant pass Prefix plus the given name to the base constructor, and
 * they put the prefix in front of the base ToString result. IsNoneOrAnyOtherPresent returns true
 * when both name lists are empty or when any name lacks the prefix.
 */
namespace ZenbeFen.FdiDtm.Core
{
    using System;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    internal sealed class DeadlocklessManualDtmOperation : ManualDtmOperation
    {
        /// <summary>
        /// The generic class below reads this same field, so both variants share one prefix.
        /// </summary>
        internal static readonly string Prefix = "DisableDeadlockDetection_";

        /// <summary>
        /// Scans the parallel names first and reads the sequential names only if no unprefixed name
        /// was found, stopping at the first one. For example, an empty parallel list and a
        /// sequential list of one prefixed name give none false and others false, so the result is
        /// false, while two empty lists return true.
        /// </summary>
        public static bool IsNoneOrAnyOtherPresent(DtmOperationInformation dtmOperations)
        {
            bool none = true;
            bool others = false;

            foreach (var dtm in dtmOperations.ParallelDtmOperations)
            {
                none = false;
                // This is overwritten on each pass, but the loop breaks as soon as it turns true,
                // so false means every name seen so far is prefixed.
                others = !dtm.StartsWith(Prefix);
                if (others)
                {
                    break;
                }
            }

            if (!others)
            {
                foreach (var dtm in dtmOperations.SequentialDtmOperations)
                {
                    none = false;
                    others = !dtm.StartsWith(Prefix);
                    if (others)
                    {
                        break;
                    }
                }
            }

            return none || others;
        }

        public DeadlocklessManualDtmOperation(string name, Action<ManualDtmOperation, DtmOperationCancellationToken> beginAction, AsyncCallback callback, object asyncState)
            : base(Prefix + name, beginAction, callback, asyncState)
        { }

        public DeadlocklessManualDtmOperation(string name, Action<ManualDtmOperation> beginAction, AsyncCallback callback, object asyncState)
            : base(Prefix + name, beginAction, callback, asyncState)
        { }

        public override string ToString()
        {
            return Prefix + base.ToString();
        }
    }

    internal sealed class DeadlocklessManualDtmOperation<T> : ManualDtmOperation<T>
    {
        public DeadlocklessManualDtmOperation(string name, Action<ManualDtmOperation<T>, DtmOperationCancellationToken> beginAction, AsyncCallback callback, object asyncState)
            : base(DeadlocklessManualDtmOperation.Prefix + name, beginAction, callback, asyncState)
        { }

        public DeadlocklessManualDtmOperation(string name, Action<ManualDtmOperation<T>> beginAction, AsyncCallback callback, object asyncState)
            : base(DeadlocklessManualDtmOperation.Prefix + name, beginAction, callback, asyncState)
        { }

        public override string ToString()
        {
            return DeadlocklessManualDtmOperation.Prefix + base.ToString();
        }
    }
}
