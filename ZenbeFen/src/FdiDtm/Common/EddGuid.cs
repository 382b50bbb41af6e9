using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// Represents the current EDD GUID
    /// 
    /// See http://www.fdi-cooperation.com/images/stories/Conventions.pdf
    /// </summary>
    public struct EddGuid : IEquatable<EddGuid>
    {
        /// <summary>
        /// A default struct has a null array, so all-zero bytes are used in its place and Empty
        /// equals a Guid of zeros.
        /// </summary>
        static readonly byte[] IdentifierBytesEmpty = new byte[16];

        readonly byte[] _IdentifierBytes;

        /// <summary>
        /// Specifies an empty EDD guid.
        /// </summary>
        public static readonly EddGuid Empty;

        /// <summary>
        /// Creates a new EDD guid based on an existing one with different version
        /// </summary>
        /// <param name="original"></param>
        /// <param name="newEddGuidVersion"></param>
        /// <returns></returns>
        public static EddGuid ModifiedFrom(EddGuid original, int newEddGuidVersion)
        {
	        // Only the version byte changes; every other field is copied.
	        var result = new EddGuid(original.Manufacturer, original.DeviceType, newEddGuidVersion,
	                                 original.EddGuidType, original.Protocol, 
	                                 original.MajorCoreVersion, original.MajorPackageVersion);
	        return result;
        }



        /// <summary>
        /// Creates a new EDD guid from a <see cref="Guid"/> object.
        /// </summary>
        /// <param name="identifier">The device identifier.</param>
        /// <exception cref="ArgumentException">Thrown when <paramref name="identifier"/> is <see cref="Guid.Empty"/>.</exception>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="identifier"/> is null.</exception>
        public EddGuid(Guid identifier)
        {
            // Guid.Empty is rejected, so the implicit conversion from Guid throws for an empty
            // value.
            if (identifier == Guid.Empty)
            {
                throw new ArgumentException("An empty Guid is specified.", "identifier");
            }

            _IdentifierBytes = identifier.ToByteArray();
        }

        /// <summary>
        /// Creates a new EDD guid from a string representation of a <see cref="Guid"/> object.
        /// </summary>
        /// <param name="identifier">The device identifier.</param>
        /// <exception cref="ArgumentException">Thrown when <paramref name="identifier"/> is invalid.</exception>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="identifier"/> is null.</exception>
        public EddGuid(string identifier)
        {
            Guid guidFromString;
            if (!Guid.TryParse(identifier, out guidFromString))
            {
                throw new ArgumentException("An invalid Guid is specified.", "identifier");
            }

            _IdentifierBytes = guidFromString.ToByteArray();
        }

        /// <summary>
        /// Creates a new EDD guid.
        /// </summary>
        /// <param name="manufacturer">The manufacturer id.</param>
        /// <param name="deviceType">The device type id.</param>
        /// <param name="eddGuidVersion">The EDD guid version.</param>
        /// <param name="eddGuidType">Defines the content of the EDD.</param>
        /// <param name="protocol">Defines the communication protocol.</param>
        /// <param name="majorCoreVersion">Defines the minimal core version required to run the EDD.</param>
        /// <param name="majorPackageVersion">Defines the version of the EDD</param>
        public EddGuid(int manufacturer, int deviceType, int eddGuidVersion, EddGuidType eddGuidType, CommunicationProtocol protocol, int majorCoreVersion, int majorPackageVersion)
        {
            // Layout: bytes 0-3 manufacturer little-endian, 4-5 device type, 6 version, 7-8 fixed
            // 0x50 0x80, 9 type, 10 protocol, 11 core version, 12-15 package version big-endian.
            var identifierBytes = new List<byte>();
            identifierBytes.AddRange(BitConverter.GetBytes(manufacturer));
            // Only the low 16 bits of the device type are kept; higher bits are dropped.
            identifierBytes.AddRange(BitConverter.GetBytes(deviceType).Take(2));
            // Only the low byte of the version is stored, so values above 255 wrap: 257 becomes 1.
            identifierBytes.AddRange(new[] { (BitConverter.GetBytes(eddGuidVersion)[0]) });
            identifierBytes.Add(0x50);
            identifierBytes.Add(0x80);
            identifierBytes.AddRange(new[] { (BitConverter.GetBytes((int)eddGuidType)[0]) });
            identifierBytes.Add((byte)protocol);
            // Core version and protocol are truncated to one byte by the cast.
            identifierBytes.Add((byte)majorCoreVersion);
            // Guid formats its last eight bytes in order, so reversing makes package version 2
            // print as "...00000002".
            identifierBytes.AddRange(BitConverter.GetBytes(majorPackageVersion).Reverse()); // need to reverse it for correct formatting of .NET Guid type
            this._IdentifierBytes = identifierBytes.ToArray();
        }

        /// <summary>
        /// Creates a new EDD guid.
        /// </summary>
        /// <param name="deviceType">A EDD guid to get the device type specific information.</param>
        /// <param name="eddGuidType">Defines the content of the EDD.</param>
        public EddGuid(EddGuid deviceType, EddGuidType eddGuidType)
            : this(deviceType.Manufacturer, deviceType.DeviceType, deviceType.EddGuidVersion, eddGuidType, deviceType.Protocol, deviceType.MajorCoreVersion, deviceType.MajorPackageVersion)
        {
        }

        byte[] IdentifierBytes
        {
            get { return this._IdentifierBytes ?? IdentifierBytesEmpty; }
        }

        /// <summary>
        /// Returns the Manufacturer.
        /// </summary>
        public int Manufacturer
        {
            get
            {
                return BitConverter.ToInt32(this.IdentifierBytes, 0);
            }
        }

        /// <summary>
        /// Returns the Device Type.
        /// </summary>
        public int DeviceType
        {
            get
            {
                // Read as unsigned, so the range is 0 to 65535.
                return BitConverter.ToUInt16(this.IdentifierBytes, 4);
            }
        }

        /// <summary>
        /// Returns the EDD guid version.
        /// </summary>
        public int EddGuidVersion
        {
            get
            {
                return this.IdentifierBytes[6];
            }
        }

        /// <summary>
        /// Returns the EDD guid type.
        /// </summary>
        public EddGuidType EddGuidType
        {
            get
            {
                return (EddGuidType)this.IdentifierBytes[9];
            }
        }

        /// <summary>
        /// Returns the communication protocol.
        /// </summary>
        public CommunicationProtocol Protocol
        {
            get
            {
                return (CommunicationProtocol)this.IdentifierBytes[10];
            }
        }

        /// <summary>
        /// Returns the major core version.
        /// </summary>
        public int MajorCoreVersion
        {
            get
            {
                return this.IdentifierBytes[11];
            }
        }

        /// <summary>
        /// Returns the major package version.
        /// </summary>
        public int MajorPackageVersion
        {
            get
            {
                // Reverses the bytes written by the constructor to recover the original integer.
                return BitConverter.ToInt32(this.IdentifierBytes.Skip(12).Take(4).Reverse().ToArray(), 0);
            }
        }

        /// <summary>
        /// Returns the EDD Guid as a .NET guid.
        /// </summary>
        /// <returns>The EDD Guid as .NET guid</returns>
        public Guid ToGuid()
        {
            return new Guid(this.IdentifierBytes);
        }

        /// <summary>
        /// Returns the EDD Guid as a .NET guid in text format.
        /// </summary>
        /// <returns>The EDD Guid as .NET guid in text format.</returns>
        public override string ToString()
        {
            return ToGuid().ToString();
        }

        /// <summary>
        /// Implicit cast to a .NET guid.
        /// </summary>
        /// <param name="value">The value to cast.</param>
        public static implicit operator Guid(EddGuid value)
        {
            return value.ToGuid();
        }

        /// <summary>
        /// Implicit cast from a .NET guid.
        /// </summary>
        /// <param name="value">The value to cast.</param>
        public static implicit operator EddGuid(Guid value)
        {
            return new EddGuid(value);
        }

        #region custom equals

        /// <summary>
        /// Determines if the 2 object instances are equal.
        /// </summary>
        /// <param name="other">The other instance to compare.</param>
        /// <returns>True means the 2 instances are equal.</returns>
        public bool Equals(EddGuid other)
        {
            // Compares the GUIDs, so a default value equals one built from all-zero bytes.
            return ToGuid().Equals(other.ToGuid());
        }

        /// <summary>
        /// Determines if the 2 object instances are equal.
        /// </summary>
        /// <param name="obj">The other instance to compare.</param>
        /// <returns>True means the 2 instances are equal.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is EddGuid && Equals((EddGuid)obj);
        }

        /// <summary>
        /// Gets the hash code of the instance.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            return ToGuid().GetHashCode();
        }

        /// <summary>
        /// Determines if the 2 object instances are equal.
        /// </summary>
        /// <param name="left">The left object to compare.</param>
        /// <param name="right">The right object to compare.</param>
        /// <returns>True means the 2 instances are equal.</returns>
        public static bool operator ==(EddGuid left, EddGuid right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Determines if the 2 object instances are not equal.
        /// </summary>
        /// <param name="left">The left object to compare.</param>
        /// <param name="right">The right object to compare.</param>
        /// <returns>True means the 2 instances are not equal.</returns>
        public static bool operator !=(EddGuid left, EddGuid right)
        {
            return !left.Equals(right);
        }
        #endregion
    }
}
