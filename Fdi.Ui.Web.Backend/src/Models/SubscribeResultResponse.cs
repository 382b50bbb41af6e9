/*
 * Subscription reply whose constructor starts SubscribeResults as an empty list, so results can be
 * added without a null check; it also carries the revised sampling interval.
 */
using System.Collections.Generic;

namespace Fdi.Ui.Web.Backend.Models
{
    public class SubscribeResultResponse : BaseResponse
    {
        public SubscribeResultResponse()
        {
            SubscribeResults = new List<SubscribedItem>();
        }

        public List<SubscribedItem> SubscribeResults { get; set; }

        public uint RevisedSamplingInterval { get; set; }
    }
}
