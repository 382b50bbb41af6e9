/*
 * Exposes file import under uip/hostingservices in three PUT steps, each forwarded to IUipTasks
 * inside HandleErrors. Init asks the host for a source file and returns its full name, the chosen
 * filter index and a file handle. Read returns data from that handle, and finish releases it. The
 * controller stores no handle itself, so the client must carry the handle from init into every
 * read and the final finish.
 */
using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.Controllers
{
    using Fdi.Frame;

    /// <summary>
    /// access to the host implementation of IImportServices (uFDI.Infrastructure)
    /// </summary>
    [Route("uip/hostingservices/[controller]")]
    public class ImportServicesController : UipControllerBase
    {
        /// <summary>
        /// Host services that all import steps forward to.
        /// </summary>
        private readonly IUipTasks _coreServices;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="coreServices"></param>
        /// <param name="uipHostTrace"></param>
        public ImportServicesController(IUipTasks coreServices, ITrace uipHostTrace) : base(uipHostTrace)
        {
            _coreServices = coreServices;
        }

        /// <summary>
        /// see IImportServices.InitImport
        /// </summary>
        /// <param name="import"></param>
        /// <returns></returns>
        [HttpPut("init")]
        public Task<IActionResult> Init([FromBody] Import import)
        {
            return HandleErrors(async () =>
            {
                // The name, filter and index are suggestions; the response reports the file and
                // filter the host actually chose, plus the handle for read and finish.
                var result = await _coreServices.InitImportAsync(import.SuggestedFileName, import.Filter, import.SuggestedFilterIndex);
                return Ok(new { fullyQualifiedFileName = result.FullyQualifiedFileName, selectedFilterIndex = result.SelectedFilterIndex, fileHandle = result.FileHandle, State = DeviceAccess.StatusCode.Good });
            });
        }

        /// <summary>
        /// see IImportServices.FinishImport
        /// </summary>
        /// <param name="finishImport"></param>
        /// <returns></returns>
        [HttpPut("finish")]
        public Task<IActionResult> Finish([FromBody] FinishImport finishImport)
        {
            return HandleErrors(async () =>
            {
                // Only the handle is forwarded; no data or flag comes back, just the good result.
                await _coreServices.FinishImportAsync(finishImport.FileHandle);
                return GoodResult;
            });
        }

        /// <summary>
        /// see IImportServices.ReadImport
        /// </summary>
        /// <param name="readImport"></param>
        /// <returns></returns>
        [HttpPut("read")]
        public Task<IActionResult> Read([FromBody] ReadImport readImport)
        {
            return HandleErrors(async () =>
            {
                // MaxLength is passed to the core as the limit for one read, so a larger file
                // takes several read calls on the same handle.
                var data = await _coreServices.ReadImportAsync(readImport.FileHandle, readImport.MaxLength);
                // Unlike init, the data is returned in the typed ReadImportResult model rather
                // than an anonymous object.
                var result = new ReadImportResult()
                {
                    Data = data,
                    State = DeviceAccess.StatusCode.Good
                };
                return Ok(result);
            });
        }
    }
}
