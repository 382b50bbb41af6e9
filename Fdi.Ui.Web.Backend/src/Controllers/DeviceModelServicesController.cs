/*
 * Exposes the device-model operations of the host over HTTP under uip/devicemodel, passing each
 * request body to IUipTasks and wrapping the answer in a response object whose State is Good, all
 * inside HandleErrors. Browse, read and write are single pass-through calls. The subscription
 * endpoints share one IFdiSubscriptionManagerService, which maps the FDI subscription and
 * monitored item ids to uint numbers that the web client holds. Create registers a subscription
 * and returns its number as a string. Subscribe and unsubscribe parse that string back and resolve
 * it through the manager. Delete drops the mapping and then deletes the subscription in the core.
 */
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui.Web.Backend.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.Controllers
{
    /// <summary>
    /// access to the host implementation of IDeviceAccess (uFDI.Infrastructure)
    /// </summary>
    [Route("uip/devicemodel/[controller]")]
    public class DeviceModelServicesController : UipControllerBase
    {
        /// <summary>
        /// Host services that every action delegates to; this controller adds only id mapping and
        /// response shaping on top.
        /// </summary>
        private readonly IUipTasks _coreServices;
        /// <summary>
        /// Shared id table for all subscription actions: a number handed out by one action is
        /// resolved by another, so create, subscribe, unsubscribe and delete must all use this same
        /// service.
        /// </summary>
        private readonly IFdiSubscriptionManagerService _fdiSubscriptionManagerService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="coreServices"></param>
        /// <param name="fdiSubscriptionManagerService"></param>
        /// <param name="uipHostTrace"></param>
        public DeviceModelServicesController(IUipTasks coreServices, IFdiSubscriptionManagerService fdiSubscriptionManagerService, ITrace uipHostTrace)
            : base(uipHostTrace)
        {
            _coreServices = coreServices;
            _fdiSubscriptionManagerService = fdiSubscriptionManagerService;
        }

        /// <summary>
        /// see IDeviceAccess.Browse
        /// </summary>
        /// <param name="nodeToBrowse"></param>
        /// <returns></returns>
        [HttpPost("browse")]
        public Task<IActionResult> Browse([FromBody] NodeSpecifier nodeToBrowse)
        {
            return HandleErrors(async () =>
            {
                // RequestAborted is the ASP.NET Core token that fires when the client disconnects;
                // it is passed so the core call can observe that.
                var coreServicesResult = await _coreServices.BrowseAsync(nodeToBrowse, HttpContext.RequestAborted);
                var result = new BrowseResultResponse()
                {
                    BrowseResults = coreServicesResult,
                    State = DeviceAccess.StatusCode.Good
                };
                return Ok(result);
            });
        }

        /// <summary>
        /// see IDeviceAccess.Read
        /// </summary>
        /// <param name="read"></param>
        /// <returns></returns>
        [HttpPost("read")]
        public Task<IActionResult> Read([FromBody] Read read)
        {
            return HandleErrors(async () =>
            {
                // InnerErrorInfos is projected from ReadResults in the same order, so entry i of
                // one belongs to entry i of the other; a null core result leaves both lists null.
                FdiList<ReadResult> coreServicesResult = await _coreServices.ReadAsync(read.AttributesToRead,
                    read.ReturnInnerErrorInfo, read.MaxAge, HttpContext.RequestAborted);
                var result = new ReadResultResponse()
                {
                    ReadResults = coreServicesResult,
                    InnerErrorInfos = coreServicesResult?.Select(info => info.InnerErrorInfo).ToList(),
                    State = DeviceAccess.StatusCode.Good
                };
                return Ok(result);
            });
        }

        /// <summary>
        /// see IDeviceAccess.Write
        /// </summary>
        /// <param name="write"></param>
        /// <returns></returns>
        [HttpPost("write")]
        public Task<IActionResult> Write([FromBody] Write write)
        {
            return HandleErrors(async () =>
            {
                // As in Read, InnerErrorInfos follows the order of WriteResults, and a null result
                // leaves both lists null.
                FdiList<WriteResult> coreServicesResult =
                    await _coreServices.WriteAsync(write.AttributesToWrite, write.ReturnInnerErrorInfo, HttpContext.RequestAborted);
                var result = new WriteResultResponse()
                {
                    WriteResults = coreServicesResult,
                    InnerErrorInfos = coreServicesResult?.Select(info => info.InnerErrorInfo).ToList(),
                    State = DeviceAccess.StatusCode.Good
                };
                return Ok(result);
            });
        }

        /// <summary>
        /// see IDeviceAccess.CreateSubscription
        /// </summary>
        /// <param name="createSubscription"></param>
        /// <returns></returns>
        [HttpPut("createsubscription")]
        public Task<IActionResult> CreateSubscription([FromBody] CreateSubscription createSubscription)
        {
            return HandleErrors(async () =>
            {
                // Unlike browse, read and write, no cancellation token is passed here.
                var createSubscriptionResult = await _coreServices.CreateSubscriptionAsync(createSubscription.RequestedUpdateRate);
                // The client never sees the FDI subscription object, only this uint key, sent as
                // decimal text; key 7 goes out as "7".
                uint subscriptionId = _fdiSubscriptionManagerService.AddSubscription(createSubscriptionResult);
                var result = new CreateSubscriptionResultResponse()
                {
                    SubscriptionId = Convert.ToString(subscriptionId),
                    RevisedUpdateRate = createSubscriptionResult.RevisedUpdateRate,
                    State = DeviceAccess.StatusCode.Good
                };
                return Ok(result);
            });
        }

        /// <summary>
        /// see IDeviceAccess.DeleteSubscription
        /// </summary>
        /// <param name="deleteSubscription"></param>
        /// <returns></returns>
        [HttpPut("deletesubscription")]
        public Task<IActionResult> DeleteSubscription([FromBody] DeleteSubscription deleteSubscription)
        {
            return HandleErrors(async () =>
            {
                // The string id from the client goes straight to the manager, and the value it
                // returns is what the core deletes. The mapping is removed before the core call,
                // so if the delete throws, the mapping is already gone.
                var subscriptionId = _fdiSubscriptionManagerService.RemoveSubscription(deleteSubscription.SubscriptionId);
                await _coreServices.DeleteSubscriptionAsync(subscriptionId);
                return GoodResult;
            });
        }

        /// <summary>
        /// see IDeviceAccess.Subscribe
        /// </summary>
        /// <param name="subscribe"></param>
        /// <returns></returns>
        [HttpPut("subscribe")]
        public Task<IActionResult> Subscribe([FromBody] Subscribe subscribe)
        {
            return HandleErrors(async () =>
            {
                // Client ids are decimal strings; anything uint.TryParse rejects ends the request
                // with FdiInvalidSubscriptionIdException before the manager or the core is
                // touched.
                uint uintSubscriptionId = ConvertSubscriptionIdToUint(subscribe.SubscriptionId);
                var subscriptionId = _fdiSubscriptionManagerService.GetFdiSubscriptionId(uintSubscriptionId);

                FdiList<SubscribeResult> result =
                    await _coreServices.SubscribeAsync(subscriptionId, subscribe.MonitoredItemsToAdd, subscribe.ReturnInnerErrorInfo);

                var subscribeResultResponse = new SubscribeResultResponse();
                // Each core result gets a fresh uint handle from the manager, and the client
                // passes these handles back to unsubscribe. Item order matches the core result
                // order.
                foreach (var subscribeResult in result)
                {
                    uint monitoredItemId = _fdiSubscriptionManagerService.AddFdiMonitoredItemId(subscribeResult.MonitoredItemId);
                    var subscribedItem = new SubscribedItem()
                    {
                        MonitoredItemId = monitoredItemId,
                        StatusCode = subscribeResult.ResultCode
                    };
                    subscribeResultResponse.SubscribeResults.Add(subscribedItem);
                }

                // One interval stands for all items, the largest of them: revised intervals of 100
                // and 250 report 250, and an empty result reports 0.
                subscribeResultResponse.RevisedSamplingInterval =
                    result.Count() > 0 ? Convert.ToUInt32(result.Max(e => e.RevisedSamplingInterval)) : Convert.ToUInt32(0);
                subscribeResultResponse.State = DeviceAccess.StatusCode.Good;
                return Ok(subscribeResultResponse);
            });
        }

        /// <summary>
        /// see IDeviceAccess.Unubscribe
        /// </summary>
        /// <param name="unsubscribe"></param>
        /// <returns></returns>
        [HttpPut("unsubscribe")]
        public Task<IActionResult> Unsubscribe([FromBody] Unsubscribe unsubscribe)
        {
            return HandleErrors(async () =>
            {
                uint uintSubscriptionId = ConvertSubscriptionIdToUint(unsubscribe.SubscriptionId);
                var subscriptionId = _fdiSubscriptionManagerService.GetFdiSubscriptionId(uintSubscriptionId);
                // The client's uint item handles are translated back to the FDI monitored item ids
                // the core expects.
                var monitoredItemIds = _fdiSubscriptionManagerService.GetFdiMonitoredItemIds(unsubscribe.MonitoredItemIds);

                FdiList<UnsubscribeResult> result = await _coreServices.UnsubscribeAsync(subscriptionId, monitoredItemIds);
                // The mapping is updated only after the core answers and is given the core results
                // alongside the client handles, so it can act on each item's outcome.
                _fdiSubscriptionManagerService.RemoveMonitoredItemIds(unsubscribe.MonitoredItemIds, result);

                var unsubscribeResult = new UnsubscribeResultResponse()
                {
                    UnsubscribeResults = result?.Select(e => e.ResultCode).ToList(),
                    State = DeviceAccess.StatusCode.Good
                };
                return new OkObjectResult(unsubscribeResult);
            });
        }

        /// <summary>
        /// Parses the client's subscription id as a decimal uint: "42" gives 42, while "-1",
        /// "4294967296", "" and null all fail and throw FdiInvalidSubscriptionIdException.
        /// </summary>
        private static uint ConvertSubscriptionIdToUint(string subscriptionId)
        {
            if (!uint.TryParse(subscriptionId, out uint uintSubscriptionId))
            {
                throw new FdiInvalidSubscriptionIdException();
            }

            return uintSubscriptionId;
        }
    }
}
