/*
 * One sequence step, run with the SequenceContext passed in by the caller.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
    internal delegate void SequenceFunction(SequenceContext context);
    
}
