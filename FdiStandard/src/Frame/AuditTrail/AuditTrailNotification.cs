using System;

namespace Fdi.Frame.AuditTrail
{
    /// <summary>
    /// Part of Req: 2.5
    /// Part of Stk: CR0922, CR0923, CR0924
    /// Event that will rise from Frame container when As-found and As-left 
    /// should be captured.    
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class AuditTrailNotification: FdiDataType<AuditTrailNotification>
    {
        #region Constructor

        /// <summary>
        /// A null descriptor is accepted here but fails Verify, because Descriptor is a required
        /// member.
        /// </summary>
        public AuditTrailNotification(String descriptor)
        {
            this.Descriptor = descriptor;
        }

        #endregion

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public string Descriptor { get; set; }
    }
}
