/*
 * Exposes direct access to the device under uip/directaccess through three PUT actions: init,
 * transfer and exit. Each forwards its request body to IUipTasks inside HandleErrors and answers
 * with a Good state. The names describe an init, transfer, exit sequence, but this controller
 * keeps no state between calls, so enforcing that order is up to the core services.
 */
using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.Controllers
{
    using Fdi.Frame;

    /// <summary>
    /// access to the host implementation of IDirectAccess (uFDI.Infrastructure)
    /// </summary>
    [Route("uip/directaccess/[controller]")]
    public class DirectAccessServicesController : UipControllerBase
    {
        /// <summary>
        /// Host services that all three actions forward to.
        /// </summary>
        private readonly IUipTasks _coreServices;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="coreServices"></param>
        /// <param name="uipHostTrace"></param>
        public DirectAccessServicesController(IUipTasks coreServices, ITrace uipHostTrace) : base(uipHostTrace)
        {
            _coreServices = coreServices;
        }

        /// <summary>
        /// see IDirectAccess.InitDirectAccess
        /// </summary>
        /// <param name="directAccess"></param>
        /// <returns></returns>
        [HttpPut("init")]
        public Task<IActionResult> Init([FromBody] DirectAccessInit directAccess)
        {
            return HandleErrors(async () =>
            {
                // The context from the request body is passed on unchanged; the core's response is
                // not returned, only the good result.
                await _coreServices.InitDirectAccessAsync(directAccess.Context);
                return GoodResult;
            });
        }

        /// <summary>
        /// see IDirectAccess.Transfer
        /// </summary>
        /// <param name="transfer"></param>
        /// <returns></returns>
        [HttpPut("transfer")]
        public Task<IActionResult> Transfer([FromBody] Transfer transfer)
        {
            return HandleErrors(async () =>
            {
                // The bytes from the device come back as the data property of an anonymous object,
                // next to State.
                var data = await _coreServices.TransferAsync(transfer.Data);
                return Ok(new { data = data, State = DeviceAccess.StatusCode.Good });
            });
        }

        /// <summary>
        /// see IDirectAccess.ExitDirectAccess
        /// </summary>
        /// <param name="directAccess"></param>
        /// <returns></returns>
        [HttpPut("exit")]
        public Task<IActionResult> Exit([FromBody] DirectAccessExit directAccess)
        {
            return HandleErrors(async () =>
            {
                // The client's InvalidateCache flag is forwarded as is, so the client decides what
                // happens to cached values on exit.
                await _coreServices.ExitDirectAccessAsync(directAccess.InvalidateCache);
                return GoodResult;
            });
        }
    }
}
