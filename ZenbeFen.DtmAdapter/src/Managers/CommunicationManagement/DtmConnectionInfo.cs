/*
 * Pairs a communication reference string with an AbortCallback, both freely settable and
 * unchecked.
 */
using Fdt.Communication;

namespace ZenbeFen.DtmAdapter.Managers.CommunicationManagement
{
    internal class DtmConnectionInfo
    {
        public string CommunicationReference { get; set; }

        public AbortCallback AbortCallback { get; set; }
    }
}
