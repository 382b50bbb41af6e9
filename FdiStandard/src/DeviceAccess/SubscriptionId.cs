using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// 03/24/15
    /// Not covered in STK.
    /// Serves as a subscription identifier that Frame hands out to each unique
    /// subscription client initiates.  Includes the durationg of how long it
    /// will remain valid
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class SubscriptionId : BaseId<SubscriptionId>
    {
        #region Properties

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public uint RevisedUpdateRate{ get; set; }

        #endregion

        /// <summary>
        /// The update rate is stored as given; equality ignores it, so ids compare only by Guid.
        /// </summary>
        public SubscriptionId(uint revisedUpdateRate)
        {
            this.RevisedUpdateRate = revisedUpdateRate;
        }
    }
}
