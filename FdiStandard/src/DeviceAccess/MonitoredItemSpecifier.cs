using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// 03/24/15
    /// Not covered by STK
    /// Represents an item that can be "subscribed" to.
    /// Describes the path of a node in the tree, plus the name of the attribute
    /// to subscribe to and the rate to do so at
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class MonitoredItemSpecifier : FdiDataType<MonitoredItemSpecifier>
    {
        #region Properties


        /// <summary>
        /// Node and Range are required, so Verify throws when either is null.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public NodeSpecifier Node { get; private set; }

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public AttributeType Attribute { get; private set; }

        /// <summary>
        /// Gets or sets the index of the array element in
        /// multidimentional arrays
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        [CLSCompliant(false)]
        public ArrayIndexRange Range { get; private set; }

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        [CLSCompliant(false)]
        public uint ClientHandle { get; private set; }

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        [CLSCompliant(false)]
        public uint SamplingInterval { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// This overload passes a null Range, so the resulting object fails Verify.
        /// </summary>
        [CLSCompliant(false)]
        public MonitoredItemSpecifier(NodeSpecifier node
                                      , AttributeType attribute
                                      , uint clientHandle
                                      , uint samplingInterval
                                      ) :this(  node
                                              , attribute
                                              , null
                                              , clientHandle
                                              , samplingInterval
                                              )
        {}
        /// <summary>
        /// initializes instance of the class
        /// </summary>
        /// <param name="node">the address of the node</param>
        /// <param name="attribute">attribute to return</param>
        /// <param name="range">index of element of attribute to return</param>
        /// <param name="clientHandle">used to correlate items between client and server</param>
        /// <param name="samplingInterval">
        /// how often the item should be sampled for changes.
        /// (if the DataAccess tries to sample faster than the device allows, the
        /// rate is controlled by what the device is willing to return)
        /// </param>
        [CLSCompliant(false)]
        public MonitoredItemSpecifier(NodeSpecifier node
                                      , AttributeType attribute
                                      , ArrayIndexRange range
                                      , uint clientHandle
                                      , uint samplingInterval
                                      )
        {
            Node = node;
            Attribute = attribute;
            Range = range;
            // The client handle is stored as given; matching it against the handle in change
            // notifications is left to the caller.
            ClientHandle = clientHandle;
            // No lower bound is checked; an interval of 0 is stored unchanged.
            SamplingInterval = samplingInterval;
        }

        #endregion
    }

    /// <summary>
    /// Not in STK.  Represents a range of array indexes for use in the
    /// devicemodel's arrayIndexRange.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [System.Runtime.Serialization.DataContract]
    public sealed class ArrayIndexRange : FdiDataType<ArrayIndexRange>
    {
        /// <summary>
        /// EndIndex is optional but is a uint, so it is always serialized and defaults to 0; the
        /// order of start and end is not checked.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public uint StartIndex { get; set; }

        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public uint EndIndex { get; set; }

        public ArrayIndexRange(uint startIndex, uint endIndex)
        {
            this.StartIndex = startIndex;
            this.EndIndex = endIndex;
        }
    }
}
