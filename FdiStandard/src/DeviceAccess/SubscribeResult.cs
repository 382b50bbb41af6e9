/*
 * Carries the outcome of subscribing one monitored item: a status code, the id the item was given,
 * and the sampling interval actually granted. Verify and Clone come from FdiDataType.
 */
using System;

namespace Fdi.DeviceAccess
{
    /// <remarks>
    /// 
    /// 03/24/15
    /// Not covered in STK
    /// </remarks>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class SubscribeResult : FdiDataType<SubscribeResult>
    {
        #region Properties

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public StatusCode ResultCode { get; set; }

        /// <summary>
        /// Required and itself verifiable, so Verify recurses into it, and a null value makes
        /// Verify throw VerifyException. Clone keeps its Guid, so the copy still compares equal.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public MonitoredItemId MonitoredItemId { get; set; }

        [CLSCompliant(false)]
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public uint RevisedSamplingInterval { get; set; }

        #endregion

        #region Constructor

        [CLSCompliant(false)]
        public SubscribeResult(StatusCode resultCode
                                      , MonitoredItemId monitoredItemId
                                      , uint revisedSamplingInterval)
        {
            this.ResultCode = resultCode;
            this.MonitoredItemId = monitoredItemId;
            this.RevisedSamplingInterval = revisedSamplingInterval;
        }

        #endregion

    }
}
