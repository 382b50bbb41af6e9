using Fdi.Ui.Web.Backend.Services;
using Microsoft.AspNetCore.Mvc;
using ProgressInfo = Fdi.ProgressInfo;

namespace Fdi.Ui.Web.Backend.Controllers
{
 /// <summary>
 /// The progress bar services controller.
 /// </summary>
 [Route("uip/hostingservices/[controller]")]
 public class ProgressBarServicesController : UipControllerBase
 {
  #region Fields
  private readonly JsonRpcService _jsonRpcService;
  /// <summary>
  /// This service draws the bar. The JSON RPC service is only used to tell the remote side that the
  /// user cancelled.
  /// </summary>
  private readonly IProgressBarService _progressBarService;
  #endregion Fields
  #region Constructor
  /// <summary>
  /// Initializes a new instance of the <see cref="ProgressBarServicesController"/> class.
  /// </summary>
  /// <param name="progressBarService">The progress bar service implementation.</param>
  /// <param name="jsonRpcService">The JSON RPC service.</param>
  /// <param name="uipHostTrace">The UIP trace service.</param>
  public ProgressBarServicesController(IProgressBarService progressBarService,
   JsonRpcService jsonRpcService,
   Frame.ITrace uipHostTrace):
   base(uipHostTrace)
  {
   _progressBarService = progressBarService;
   _jsonRpcService = jsonRpcService;
  }
  #endregion Constructor
  /// <summary>
  /// Shows the progress bar.
  /// </summary>
  /// <returns>
  /// The good result.
  /// </returns>
  [HttpPut("showprogressbar")]
  public IActionResult ShowProgressBar([FromBody] Models.ShowProgressBar showProgressBar)
  => HandleErrors(() => { _progressBarService.ShowProgress(showProgressBar.Message, NotifyProgressBarCanceled); return GoodResult; });
  /// <summary>
  /// Updates the progress bar.
  /// </summary>
  /// <returns>
  /// The good result.
  /// </returns>
  [HttpPut("updateshowprogressbar")]
  public IActionResult UpdateShowProgressBar([FromBody] ProgressInfo progressInfo)
  => HandleErrors(() => { _progressBarService.UpdateProgress(progressInfo); return GoodResult; });
  /// <summary>
  /// Ends the progress bar.
  /// </summary>
  /// <returns>
  /// The good result.
  /// </returns>
  [HttpPut("endshowprogressbar")]
  public IActionResult EndShowProgressBar([FromBody] ProgressInfo progressInfo)
    => HandleErrors(() => { _progressBarService.EndProgress(progressInfo); return GoodResult; });
  /// <summary>
  /// This is passed as the cancel callback when the bar is shown, so a user cancel reaches the
  /// remote client as a "ProgressBarCanceled" notification. The returned task is not awaited, so
  /// the callback returns at once.
  /// </summary>
  private void NotifyProgressBarCanceled() => _jsonRpcService.NotifyRemoteAsync("ProgressBarCanceled");
 }
}
