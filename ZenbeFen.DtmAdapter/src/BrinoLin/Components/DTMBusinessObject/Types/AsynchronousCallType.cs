/*
 * Distinguishes three asynchronous call kinds: request, callback and notification, numbered zero
 * to two.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types
{
    enum AsynchronousCallType : int
    {
        AsynchronousRequest = 0,
        AsynchronousCallback = 1,
        AsynchronousNotification = 2
    }
}
