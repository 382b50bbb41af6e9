/*
 * Holds one application-specific action entry (its id, label, descriptor and enabled flag) as a
 * data contract that FdiDataType can verify and deep-copy.
 */
using System;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Part of Req: 2.5     
    /// Part of Stk: CR0921
    /// </summary>    
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class ApplicationSpecificActionItem : FdiDataType<ApplicationSpecificActionItem>
    {
        #region Constructor

        /// <summary>
        /// Leaves Label and Descriptor null. Both are required members, so Verify throws
        /// VerifyException until they are set.
        /// </summary>
        public ApplicationSpecificActionItem()
        {
        }

        /// <summary>
        /// The argument order (enabled first) differs from the property order, so callers must pass
        /// the values positionally in this order.
        /// </summary>
        public ApplicationSpecificActionItem(bool enabled, int actionId, string label, string descriptor)
        {
            this.ActionId = actionId;
            this.Enabled = enabled;
            this.Label = label;
            this.Descriptor = descriptor;
        }
        #endregion

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public int ActionId { get; set; }
        
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public string Descriptor { get; set; }

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public bool Enabled { get; set; }

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public string Label { get; set; }
    }
}
