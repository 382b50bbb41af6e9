/*
 * Exposes two read-only GET endpoints that report, as anonymous JSON objects, the device access
 * interface version and whether online access is available, both read from the injected
 * IBasePropertyServices. Each body is built inside a lambda handed to the inherited HandleErrors,
 * and each carries a status field set to StatusCode.Ok.
 */
using System;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Microsoft.AspNetCore.Mvc;

namespace Fdi.Ui.Web.Backend.Controllers
{
    /// <summary>
    /// The [controller] token resolves to the class name without its Controller suffix, so the
    /// paths end in baseproperties/basepropertyservices/getdeviceaccessinterfaceversion and
    /// .../getonlineaccessavailability.
    /// </summary>
    [Route("uip/baseproperties/[controller]")]
    public class BasePropertyServicesController : UipControllerBase
    {
        private readonly IBasePropertyServices _basePropertyServices;

        public BasePropertyServicesController(IBasePropertyServices basePropertyServices, ITrace uipHostTrace) : base(uipHostTrace)
        {
            _basePropertyServices = basePropertyServices;
        }

        [HttpGet("getdeviceaccessinterfaceversion")]
        public IActionResult GetDeviceAccessInterfaceVersion()
        {
            return HandleErrors(() =>
            {
                // Version is read once per part and nested, so a version of 1.2.3 gives
                // version.major 1, version.minor 2 and version.build 3.
                return Ok(new
                {
                    version = new
                    {
                        major = _basePropertyServices.Version.Major,
                        minor = _basePropertyServices.Version.Minor,
                        build = _basePropertyServices.Version.Build
                    },
                    status = Fdi.DeviceAccess.StatusCode.Ok
                });
            });
        }

        [HttpGet("getonlineaccessavailability")]
        public IActionResult GetOnlineAccessAvailability()
        {
            return HandleErrors(() =>
            {
                return Ok(new
                {
                    available = _basePropertyServices.OnlineAccessAvailable,
                    status = Fdi.DeviceAccess.StatusCode.Ok
                });
            });
        }
    }
}
