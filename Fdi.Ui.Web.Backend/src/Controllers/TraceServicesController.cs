using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Mvc;

namespace Fdi.Ui.Web.Backend.Controllers
{
 /// <summary>
 /// The trace services controller.
 /// </summary>
 [Route("uip/hostingservices/[controller]")]
 public class TraceServicesController : UipControllerBase
 {
  #region Fields
  private readonly IUipTasks _coreServices;
  #endregion Fields
  #region Constructor
  /// <summary>
  /// Initializes a new instance of the <see cref="TraceServicesController"/> class.
  /// </summary>
  /// <param name="coreServices">The UIP core tasks.</param>
  /// <param name="uipHostTrace">The UIP trace service.</param>
  public TraceServicesController(IUipTasks coreServices, Fdi.Frame.ITrace uipHostTrace) : base(uipHostTrace) => _coreServices = coreServices;
  #endregion Constructor
  /// <summary>
  /// Events the specified trace.
  /// </summary>
  /// <param name="trace">The trace.</param>
  /// <returns>The good result.</returns>
  [HttpPut("event")]
  public IActionResult Event([FromBody] Trace trace) => HandleErrors(() =>
    {
     // Forwards the plug-in's trace event unchanged to the host trace. The call is synchronous, so
     // the good result is only returned after the host has taken the event.
     _coreServices.TraceEvent(trace.EventType, trace.Classification, trace.Message);
     return GoodResult;
    });
 }
}
