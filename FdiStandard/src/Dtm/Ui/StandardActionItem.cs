using System;
using System.Runtime.Serialization;
using Fdi.DataTypes;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// <p>
    /// Holds information about a standard action realized by a DTM.
    /// </p>
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class StandardActionItem : FdiDataType<StandardActionItem>
    {
        #region ctor/dtor

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardActionItem"/> class.
        /// </summary>
        public StandardActionItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardActionItem"/> class.
        /// </summary>
        /// <param name="enabled">
        /// Indicates whether the standard action is enabled (true) or disabled (false).
        ///</param>
        /// <param name="actionId">
        /// The <see cref="StandardActionId"/> of the standard action.
        /// </param>
        public StandardActionItem(bool enabled, StandardActionId actionId)
        {
            // The parameterless constructor leaves Enabled false and ActionId at Apply, the zero
            // value.
            Enabled = enabled;
            // The setters are public, so a handler can change Enabled after construction;
            // StandardActionsChangedHandler delivers a whole new set instead.
            ActionId = actionId;
        }
        #endregion

        #region  Data Members
        /// <summary>
        /// Gets the <see cref="Fdi.Dtm.Ui.StandardActionId"/> of the standard action.
        /// </summary>
        [DataMember(IsRequired = true)]
        public StandardActionId ActionId { get; set; }

        /// <summary>
        /// Gets the "enabled" state of the standard action.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool Enabled { get; set; }
        #endregion
    }    
}
