using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Information about an engineering unit.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EUInfo : FdiDataType<EUInfo>
    {
        #region  Data Members

        /// <summary>
        /// Gets the unique identifier for the unit. This identifier shall be based on established standards such as the 
        /// UN/CEFACT common codes for units of measure.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int UnitId { get; private set; }

        /// <summary>
        /// Gets the localized human readable name of the unit.
        /// </summary>
        [DataMember(IsRequired = true)]
        public LocalizedText DisplayName { get; private set; }

        /// <summary>
        /// Gets the localized text which describes the unit, such as "SI Celsius". It may not be 
        /// sufficient to uniquely identify the symbol of the unit. When translated, <see cref="UnitId"/>
        /// can be displayed if needed.
        /// </summary>
        [DataMember(IsRequired = false)]
        public LocalizedText Description { get; private set; }
        #endregion

        #region ctor

        /// <summary>
        /// Constructs a <see cref="EUInfo"/> object.
        /// </summary>
        /// <param name="unitId">The unit identifier for engineering unit.</param>
        /// <param name="displayName">The display name for engineering unit.</param>
        public EUInfo(int unitId, LocalizedText displayName)
        {
            // The shorter constructor leaves Description null, so consumers have to treat a
            // missing description as normal.
            UnitId      = unitId;
            DisplayName = displayName;
            // Description is optional in the data contract, so null here matches IsRequired =
            // false, while UnitId and DisplayName are required.
            Description = null;
        }

        /// <summary>
        /// Constructs a <see cref="EUInfo"/> object.
        /// </summary>
        /// <param name="unitId">The unit identifier for engineering unit.</param>
        /// <param name="displayName">The display name for engineering unit.</param>
        /// <param name="description">The description label for engineering unit.</param>
        public EUInfo(int unitId, LocalizedText displayName, LocalizedText description)
        {
            // All three properties have private setters, so these constructors are the only place
            // outside deserialization where a unit is filled in.
            UnitId      = unitId;
            DisplayName = displayName;
            Description = description;
        }
        #endregion
    }
}
