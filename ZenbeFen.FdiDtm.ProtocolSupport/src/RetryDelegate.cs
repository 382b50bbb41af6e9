/*
 * Callback that repeats a request, optionally after the given delay.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    public delegate void RetryDelegate(uint? retryDelay = null);
}
