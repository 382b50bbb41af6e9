/*
 * Holds one registered device type as a data contract whose identity is the manufacturer, device
 * type and protocol triple; equality, hashing and both operators compare only those three values
 * and ignore name, classification, dates and signature.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System;
using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;

namespace ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer
{
    [DataContract]
    public class RegisteredDeviceType : IEquatable<RegisteredDeviceType>, IQueryResult
    {
        /// <summary>
        /// Every member is required, so serialized data lacking any of them fails to deserialize.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int ManufacturerId { get; set; }

        [DataMember(IsRequired = true)]
        public int DeviceTypeId { get; set; }

        [DataMember(IsRequired = true)]
        public string DeviceTypeName { get; set; }

        [DataMember(IsRequired = true)]
        public int Protocol { get; set; }

        [DataMember(IsRequired = true)]
        public string Classification { get; set; }

        [DataMember(IsRequired = true)]
        public DateTime Published { get; set; }

        [DataMember(IsRequired = true)]
        public string Signature { get; set; }

        [DataMember(IsRequired = true)]
        public DateTime NotMaintained { get; set; }

        public bool Equals(RegisteredDeviceType other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return ManufacturerId == other.ManufacturerId && DeviceTypeId == other.DeviceTypeId && Protocol == other.Protocol;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so a derived-type instance never equals a base
            // instance even with the same three keys.
            if (obj.GetType() != GetType()) return false;

            return Equals((RegisteredDeviceType) obj);
        }

        public override int GetHashCode()
        {
            // Mixes the same keys Equals compares; for example 1, 2, 3 gives (1*397)^2 = 399, then
            // (399*397)^3 = 158400.
            var hashCode = ManufacturerId;

            hashCode = (hashCode*397) ^ DeviceTypeId;
            hashCode = (hashCode*397) ^ Protocol;

            return hashCode;
        }

        public static bool operator ==(RegisteredDeviceType left, RegisteredDeviceType right)
        {
            // The static object.Equals returns true for two nulls and false for one null;
            // otherwise it calls Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(RegisteredDeviceType left, RegisteredDeviceType right)
        {
            return !Equals(left, right);
        }
    }
}
