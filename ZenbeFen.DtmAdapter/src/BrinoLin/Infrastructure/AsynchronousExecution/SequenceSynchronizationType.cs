/*
 * Two values saying whether a sequence needs synchronization or not.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
    internal enum SequenceSynchronizationType
    {
        NotRequired,
        Required
    }
}
