/*
 * Adapts FDT progress callbacks to IProgressConnector. Update forwards the percentage and message
 * together with the async state captured at construction. The generic subclass passes a null
 * callback to the base and overrides the protected Update, so only its typed callback is invoked.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using Fdt;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
  public class ProgressConnector : IProgressConnector
  {
    private readonly ProgressCallback _ProgressCallback;

    private readonly object _AsyncState;

    public ProgressConnector(ProgressCallback progressCallback, object asyncState)
    {
      _ProgressCallback = progressCallback;
      _AsyncState = asyncState;
    }

    public void Update(int progressInPercent, string message)
    {
      Update(progressInPercent, message, _AsyncState);
    }

    protected virtual void Update(int progressInPercent, string message, object asyncState)
    {
      // The callback is invoked synchronously, on the caller's thread, each time Update is called.
      _ProgressCallback(new ProgressInfo(progressInPercent) { Message = message }, asyncState);
    }
  }

  public sealed class ProgressConnector<T> : ProgressConnector
  {
    private readonly ProgressCallback<T> _ProgressCallback;

    public ProgressConnector(ProgressCallback<T> progressCallback, object asyncState)
      : base(null, asyncState)
    {
      _ProgressCallback = progressCallback;
    }

    protected override void Update(int progressInPercent, string message, object asyncState)
    {
      // Sends a typed ProgressInfo<T> instead; the base callback, which is null here, is never
      // reached.
      _ProgressCallback(new ProgressInfo<T>(progressInPercent) { Message = message }, asyncState);
    }
  }
}
