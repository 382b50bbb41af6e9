/*
 * Exposes file export under uip/hostingservices in three PUT steps, each forwarded to IUipTasks
 * inside HandleErrors. Init asks the host for a target file and returns its full name, the chosen
 * filter index and a file handle. Write and finish then take that handle from the client. The
 * controller stores nothing, so the handle the client got from init is the only link between the
 * three calls.
 */
using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.Controllers
{
    using Fdi.Frame;

    /// <summary>
    /// access to the host implementation of IExportServices (uFDI.Infrastructure)
    /// </summary>
    [Route("uip/hostingservices/[controller]")]
    public class ExportServicesController : UipControllerBase
    {
        /// <summary>
        /// Host services that all export steps forward to.
        /// </summary>
        private readonly IUipTasks _coreServices;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="coreServices"></param>
        /// <param name="uipHostTrace"></param>
        public ExportServicesController(IUipTasks coreServices, ITrace uipHostTrace) : base(uipHostTrace)
        {
            _coreServices = coreServices;
        }

        /// <summary>
        /// see IExportServices.InitExport
        /// </summary>
        /// <param name="export"></param>
        /// <returns></returns>
        [HttpPut("init")]
        public Task<IActionResult> Init([FromBody] Export export)
        {
            return HandleErrors(async () =>
            {
                // The suggested name, filter and filter index are proposals; the response carries
                // what the host actually chose, and fileHandle is the key for the later write and
                // finish calls.
                var result = await _coreServices.InitExportAsync(export.SuggestedFileName, export.Filter, export.SuggestedFilterIndex);
                return Ok(new { fullyQualifiedFileName = result.FullyQualifiedFileName, selectedFilterIndex = result.SelectedFilterIndex, fileHandle = result.FileHandle, State = DeviceAccess.StatusCode.Good });
            });
        }

        /// <summary>
        /// see IExportServices.FinishExport
        /// </summary>
        /// <param name="finishExport"></param>
        /// <returns></returns>
        [HttpPut("finish")]
        public Task<IActionResult> Finish([FromBody] FinishExport finishExport)
        {
            return HandleErrors(async () =>
            {
                // DoSave is forwarded unchanged, so the core decides whether the written data is
                // kept or dropped when the handle is finished.
                await _coreServices.FinishExportAsync(finishExport.FileHandle, finishExport.DoSave);
                return GoodResult;
            });
        }

        /// <summary>
        /// see IExportServices.WriteExport
        /// </summary>
        /// <param name="writeExport"></param>
        /// <returns></returns>
        [HttpPut("write")]
        public Task<IActionResult> Write([FromBody] WriteExport writeExport)
        {
            return HandleErrors(async () =>
            {
                // Writes one block of data to the file behind the handle; a client can call this
                // several times between init and finish.
                await _coreServices.WriteExportAsync(writeExport.FileHandle, writeExport.Data);
                return GoodResult;
            });
        }
    }
}
