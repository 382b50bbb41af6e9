using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Stk: Additional Requirements
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates an AccessRights value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class AccessRightsValue : DataValue<AccessRight>
    {
        /// <summary>Initializes a new instance of the <see cref="AccessRightsValue"/> class.</summary>
        public AccessRightsValue()
            : this(AccessRight.None)
        {
            // Redundant with the chained constructor, which already sets AccessRights; both must
            // stay in step if the discriminator changes.
            DataType = DataTypes.DataType.AccessRights;
        }

        /// <summary>Initializes a new instance of the <see cref="AccessRightsValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public AccessRightsValue(AccessRight value)
            : base(value, DataTypes.DataType.AccessRights)
        {
        }
    }
}
