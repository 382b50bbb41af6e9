/*
 * Serves host-level requests of a web UIP under uip/hostingservices. These cover the technology
 * version, hosting properties, audit trail logging, opening and closing further UIPs, and loading
 * and saving user settings, mostly by forwarding to IUipTasks inside HandleErrors. Open and close
 * share IOpenedUipMappings. A non-modal open registers the FDI InvokeId and returns a uint
 * webUipHandle; close looks that handle up, closes the UI, and removes the mapping only after the
 * close succeeds. Saving names each setting by its array index, and loading sorts by those names
 * to return the values in their saved order.
 */
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.Controllers
{
    /// <summary>
    /// access to the host implementation of IHostingServices (uFDI.Infrastructure)
    /// </summary>
    [Route("uip/hostingservices/[controller]")]
    public class HostingServicesController : UipControllerBase
    {
        private readonly IUipTasks _coreServices;
        /// <summary>
        /// Maps the uint handles given to web clients to FDI InvokeIds of non-modal UIPs opened
        /// through this controller.
        /// </summary>
        private readonly IOpenedUipMappings _opendUipMappings;
        /// <summary>
        /// Kept in its own field so the actions can write their own warnings and errors.
        /// </summary>
        private readonly ITrace _uipHostTrace;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HostingServicesController(IUipTasks coreServices, IOpenedUipMappings openedUipMappings, ITrace uipHostTrace) : base(uipHostTrace)
        {
            _coreServices = coreServices;
            _opendUipMappings = openedUipMappings;
            _uipHostTrace = uipHostTrace;
        }

        /// <summary>
        /// see IHostingServices.GetTechnologyVersion
        /// </summary>
        /// <returns></returns>
        [HttpGet("getclienttechnologyversion")]
        public IActionResult GetClientTechnologyVersion()
        {
            return HandleErrors(() =>
            {
                var version = typeof(IDeviceAccess).Assembly.GetName().Version;
                return Ok(new { version = new { major = version.Major, minor = version.Minor, build = version.Build }, state = DeviceAccess.StatusCode.Good });
            });
        }

        /// <summary>
        /// see IHostingServices.GetHostingProperties
        /// </summary>
        /// <returns></returns>
        [HttpGet("gethostingproperties")]
        public Task<IActionResult> GetHostingProperties()
        {
            return HandleErrors(async () =>
            {
                var result = await _coreServices.GetHostingPropertiesAsync();
                // Each property becomes a key/value pair; a null result from the core gives items
                // null.
                return Ok(new { items = result?.Select(property => new { key = property.Key, value = property.Value }), state = DeviceAccess.StatusCode.Good });
            });
        }

        /// <summary>
        /// see IHostingServices.LogAuditTrailMessage
        /// </summary>
        /// <returns></returns>
        [HttpPut("logaudittrailmessage")]
        public IActionResult LogAuditTrailMessage([FromBody] AuditTrail auditTrail)
        {
            return HandleErrors(() =>
            {
                // Synchronous call; the three audit fields from the body are passed on unchanged.
                _coreServices.LogAuditTrailMessage(auditTrail.AuditTrailNotifications, auditTrail.Description, auditTrail.IsOnlineNotification);
                return GoodResult;
            });
        }

        /// <summary>
        /// see IHostingServices.OpenUserInterface
        /// </summary>
        /// <returns></returns>
        [HttpPut("openuserinterface")]
        public Task<IActionResult> OpenUserInterface([FromBody] OpenUserInterface openUserInterface)
        {
            return HandleErrors(async () =>
            {
                InvokeId fdiInvokeId = await _coreServices.OpenUserInterface(openUserInterface.UipId, openUserInterface.OpenModal);
                // A non-modal UIP needs an InvokeId because it is the key of the handle mapping,
                // so a null id ends with status 500 and BadUnexpectedError. For a modal UIP a null
                // id is accepted.
                if (fdiInvokeId == null && !openUserInterface.OpenModal)
                {
                    _uipHostTrace.TraceEvent(TraceEventTypes.Error, "HostingServicesController.OpenUserInterface", "The InvokeId returned by FDI client for opening a non modal UIP was null. So no webUipHandle could be created and thus could not be returned to web client UIP.");
                    return new ObjectResult(new FailureResponse { State = DeviceAccess.StatusCode.BadUnexpectedError }) { StatusCode = StatusCodes.Status500InternalServerError };
                }

                // Stays null for modal UIPs, which are not tracked, so the client gets
                // webUipHandle null.
                uint? webUipHandle = null;
                if (!openUserInterface.OpenModal)
                {
                    webUipHandle = _opendUipMappings.AddOpendUip(fdiInvokeId);
                }

                return Ok(new { webUipHandle = webUipHandle, state = DeviceAccess.StatusCode.Good });
            });
        }

        /// <summary>
        /// see IHostingServices.CloseUserInterface
        /// </summary>
        /// <returns></returns>
        [HttpPut("closeuserinterface")]
        public Task<IActionResult> CloseUserInterface([FromBody] CloseUserInterface closeUserInterface)
        {
            return HandleErrors(async () =>
            {
                InvokeId fdiInvokeId = null;
                // Without a UipHandle, fdiInvokeId stays null and the core is asked to close with
                // a null id.
                if (closeUserInterface.UipHandle.HasValue)
                {
                    fdiInvokeId = _opendUipMappings.GetFdiInvokeId(closeUserInterface.UipHandle.Value);
                    // An unknown handle answers 400 with BadInvalidArgument, and the core is not
                    // called.
                    if (fdiInvokeId == null)
                    {
                        _uipHostTrace.TraceEvent(TraceEventTypes.Warning, "HostingServicesController.CloseUserInterface", string.Format("No UIP with UipHandle='{0}' found.", closeUserInterface.UipHandle));
                        return new ObjectResult(new FailureResponse { State = DeviceAccess.StatusCode.BadInvalidArgument }) { StatusCode = StatusCodes.Status400BadRequest };
                    }
                }

                try
                {
                    // The mapping is removed only after the core close returns. If the UI refuses,
                    // the catch below leaves the handle registered, so the client can try the same
                    // handle again.
                    await _coreServices.CloseUserInterface(fdiInvokeId);
                    if (closeUserInterface.UipHandle.HasValue)
                    {
                        _opendUipMappings.RemoveOpenedUip(closeUserInterface.UipHandle.Value);
                    }

                    return GoodResult;
                }
                catch (FdiCannotCloseUiException ex)
                {
                    _uipHostTrace.TraceEvent(TraceEventTypes.Warning, "HostingServicesController.CloseUserInterface", string.Format("FdiCannotCloseUiException occurred. The UIP with web UipHandle='{0}' / FdiInvokeId='{1}' refused the close request. {2}", closeUserInterface.UipHandle, fdiInvokeId, ex.Message));
                    // Only FdiCannotCloseUiException is handled here; any other exception leaves
                    // this block and reaches HandleErrors.
                    return new ObjectResult(new FailureResponse { State = DeviceAccess.StatusCode.BadFailure }) { StatusCode = StatusCodes.Status400BadRequest };
                }
            });
        }

        /// <summary>
        /// see IHostingServices.LoadUserSettings
        /// </summary>
        /// <returns></returns>
        [HttpGet("loadusersettings")]
        public Task<IActionResult> LoadUserSettings()
        {
            return HandleErrors(async () =>
            {
                var result = await _coreServices.LoadUserSettingsAsync();
                // Settings are ordered by name and only their values are sent, so each array
                // position matches the index name SaveUserSettings gave it; shorter names come
                // first, so "2" sorts before "10".
                return Ok(new { items = result.OrderBy(setting => setting.Name?.Length ?? 0).ThenBy(setting => setting.Name)?.Select(setting => setting.Value)?.ToArray(), state = DeviceAccess.StatusCode.Good });
            });
        }

        /// <summary>
        /// see IHostingServices.SaveUserSettings
        /// </summary>
        /// <returns></returns>
        [HttpPut("saveusersettings")]
        public IActionResult SaveUserSettings([FromBody] string[] settings)
        {
            return HandleErrors(() =>
            {
                FdiList<UserSetting> saveSettings = new FdiList<UserSetting>();
                // Each value is named by its index as text: ["a","b"] is saved as ("0","a") and
                // ("1","b"), and these are the names LoadUserSettings sorts on.
                for (int i = 0; i < settings.Count(); i++)
                {
                    saveSettings.Add(new UserSetting(i.ToString(), settings[i]));
                }

                // Synchronous call; the saved list replaces nothing here, and its handling is up
                // to the core.
                _coreServices.SaveUserSettings(saveSettings);
                return GoodResult;
            });
        }
    }
}
