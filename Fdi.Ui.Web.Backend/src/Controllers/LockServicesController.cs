using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.Controllers
{
 /// <summary>
 /// The access control lock services controller.
 /// </summary>
 [Route("uip/accesscontrol/[controller]")]
 public class LockServicesController : UipControllerBase
 {
  #region Fields
  private readonly IUipTasks _coreServices;
  #endregion Fields
  #region Constructor
  /// <summary>
  /// Initializes a new instance of the <see cref="LockServicesController"/> class.
  /// </summary>
  /// <param name="coreServices">The UIP core tasks.</param>
  /// <param name="uipHostTrace">The UIP trace service.</param>
  public LockServicesController(IUipTasks coreServices, Frame.ITrace uipHostTrace):
   base(uipHostTrace)
  {
   _coreServices = coreServices;
  }
  #endregion Constructor
  #region Open/Close of lock
  /// <summary>
  /// Initializes the lock.
  /// </summary>
  /// <param name="lockInit">The lock initialization.</param>
  [HttpPut("init")]
  public Task<IActionResult> Init([FromBody] InitLock lockInit)
  => HandleErrors(async () =>
  {
   // The lock is requested for the node in the body together with the caller's context string. Any
   // exception from the host is turned into a status code by HandleErrors.
   await _coreServices.InitLockAsync(lockInit.NodeSpecifier, lockInit.Context);
   return GoodResult;
  });
  /// <summary>
  /// Exits the lock.
  /// </summary>
  /// <param name="node">The node.</param>
  [HttpPut("exit")]
  public Task<IActionResult> Exit([FromBody] DeviceAccess.NodeSpecifier node)
  => HandleErrors(async () =>
  {
   // Releases the lock on the given node. Success returns the shared good result rather than a new
   // response object.
   await _coreServices.ExitLockAsync(node);
   return GoodResult;
  });
  #endregion Open/Close of lock
 }
}
