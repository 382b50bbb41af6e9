using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.Controllers
{
 /// <summary>
 /// The open default application services controller.
 /// </summary>
 [Route("uip/hostingservices/[controller]")]
 public class OpenDefaultApplicationServicesController : UipControllerBase
 {
  #region Fields
  private readonly IUipTasks _coreServices;
  #endregion Fields
  #region Constructor
  /// <summary>
  /// Initializes a new instance of the <see cref="OpenDefaultApplicationServicesController"/> class.
  /// </summary>
  /// <param name="coreServices">The UIP core tasks.</param>
  /// <param name="uipHostTrace">The UIP trace service.</param>
  public OpenDefaultApplicationServicesController(IUipTasks coreServices, Frame.ITrace uipHostTrace) :
   base(uipHostTrace)
  { _coreServices = coreServices; }
  #endregion Constructor
  #region Open/write/finish deault application
  /// <summary>
  /// Initializes the open application file.
  /// </summary>
  /// <param name="initOpenDefaultApplication">The initialize open application.</param>
  [HttpPut("init")]
  public Task<IActionResult> Init([FromBody] InitOpenDefaultApplication initOpenDefaultApplication)
  => HandleErrors(async () =>
  {
   // Starts the init, write, finish sequence. The returned handle goes back to the client and must
   // be passed to every later write and finish call.
   var opnFileHandle = await _coreServices.InitOpenDefaultApplicationAsync(initOpenDefaultApplication.SuggestedFileName);
   var result = new DataWithErrorInfo<uint>(opnFileHandle);
   return new OkObjectResult(result);
  });
  /// <summary>
  /// Finishes the open application file.
  /// </summary>
  /// <param name="finishOpenDefaultApplication">The finish open application.</param>
  [HttpPut("finish")]
  public Task<IActionResult> Finish([FromBody] FinishOpenDefaultApplication finishOpenDefaultApplication)
  => HandleErrors(async () =>
  {
   // Ends the sequence for this handle. DoOpen tells the host whether to open the written file in
   // its default application.
   await _coreServices.FinishOpenDefaultApplicationAsync(finishOpenDefaultApplication.FileHandle, finishOpenDefaultApplication.DoOpen);
   return GoodResult;
  });
  /// <summary>
  /// Writes the open application file.
  /// </summary>
  /// <param name="writeOpenDefaultApplication">The write open application.</param>
  [HttpPut("write")]
  public Task<IActionResult> Write([FromBody] WriteOpenDefaultApplication writeOpenDefaultApplication)
    => HandleErrors(async () =>
  {
   // Writes the request bytes to the file behind the handle that init returned.
   await _coreServices.WriteOpenDefaultApplicationAsync(writeOpenDefaultApplication.FileHandle, writeOpenDefaultApplication.Data);
   return GoodResult;
  });
  #endregion Open/write/finish deault application
 }
}
