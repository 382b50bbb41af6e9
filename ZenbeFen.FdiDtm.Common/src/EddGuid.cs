using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     Identifies a device type by an EDD GUID. The
    ///     class contains the composition of the guid with its properties.
    /// </summary>
    public struct EddGuid : IEquatable<EddGuid>
    {
        #region Fields

        /// <summary>
        /// The default struct has null bytes and reads as all zeros through IdentifierBytes.
        /// </summary>
        public static readonly EddGuid Empty = new EddGuid();

        private static readonly byte[] IdentifierBytesEmpty = new byte[16];

        private readonly byte[] _IdentifierBytes;

        #endregion Fields

        #region Factory methods

        /// <summary>
        /// Copies every part but the version; the fixed bytes 7 and 8 are rewritten as 0x50 and
        /// 0x80.
        /// </summary>
        public static EddGuid ModifiedFrom(EddGuid original, int newEddGuidVersion)
        {
            return new EddGuid(
                original.Manufacturer,
                original.DeviceType,
                newEddGuidVersion,
                original.EddGuidType,
                original.Protocol,
                original.MajorCoreVersion,
                original.MajorPackageVersion);
        }

        #endregion Factory methods

        #region Constructors

        /// <summary> Creates the EasyIdentifier from a guid</summary>
        /// <exception cref="ArgumentException">is thrown when identifier is <see cref="Guid.Empty"/>.</exception>
        public EddGuid(Guid identifier)
        {
            if (identifier == Guid.Empty)
            {
                throw new ArgumentException("An empty Guid is specified.", nameof(identifier));
            }

            // Guid.ToByteArray puts the first three fields in little-endian order, so the byte
            // offsets used by the properties follow that layout.
            _IdentifierBytes = identifier.ToByteArray();
        }


        /// <summary> Creates the EasyIdentifier from a string</summary>
        /// <exception cref="ArgumentException">is thrown when identifier is not a valid <see cref="Guid"/> string.</exception>
        public EddGuid(string identifier)
        {
            if (!Guid.TryParse(identifier, out Guid g))
            {
                throw new ArgumentException("An invalid Guid is specified.", nameof(identifier));
            }

            _IdentifierBytes = g.ToByteArray();
        }

        /// <summary> Creates an EasyIdentifier from its value parts</summary>
        public EddGuid(
            int manufacturer,
            int deviceType,
            int eddGuidVersion,
            EddGuidType eddGuidType,
            CommunicationProtocol protocol,
            int majorCoreVersion,
            int majorPackageVersion)
        {
            // Layout (16 bytes): 0-3 manufacturer LE, 4-5 device type LE, 6 version, 7-8 fixed
            // 0x50 0x80, 9 type, 10 protocol, 11 core version, 12-15 package version. Higher bits
            // of the device type, version, type and core version are dropped.
            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(manufacturer));
            bytes.AddRange(BitConverter.GetBytes(deviceType).Take(2));
            bytes.AddRange(new[] {BitConverter.GetBytes(eddGuidVersion)[0]});
            bytes.Add(0x50);
            bytes.Add(0x80);
            bytes.AddRange(new[] {BitConverter.GetBytes((int) eddGuidType)[0]});
            bytes.Add((byte) protocol);
            bytes.Add((byte) majorCoreVersion);
            // On a little-endian machine Reverse stores the value big-endian; package version 1
            // becomes 00 00 00 01.
            bytes.AddRange(BitConverter.GetBytes(majorPackageVersion).Reverse());

            _IdentifierBytes = bytes.ToArray();
        }

        /// <summary> Creates an EasyIdentifier without core and package version (used for licence checks)</summary>
        public EddGuid(int manufacturer, int deviceType, int eddGuidVersion, EddGuidType eddGuidType, CommunicationProtocol protocol)
            : this(manufacturer, deviceType, eddGuidVersion, eddGuidType, protocol, 0, 0)
        {
        }

        /// <summary>
        ///     Creates a device type EDD GUID for a given device type and EDD GUID type.
        /// </summary>
        /// <param name="deviceType">provides device type information</param>
        /// <param name="eddGuidType">device type</param>
        public EddGuid(EddGuid deviceType, EddGuidType eddGuidType)
            : this(
                deviceType.Manufacturer,
                deviceType.DeviceType,
                deviceType.EddGuidVersion,
                eddGuidType,
                deviceType.Protocol,
                deviceType.MajorCoreVersion,
                deviceType.MajorPackageVersion)
        {
        }

        #endregion Constructors

        #region Private properties

        /// <summary>
        /// Lets a default instance read as all zeros instead of throwing.
        /// </summary>
        private byte[] IdentifierBytes => _IdentifierBytes ?? IdentifierBytesEmpty;

        #endregion Private properties

        #region Public properties

        /// <summary>
        /// Vendor id - 32 bit integer.
        /// </summary>
        public int Manufacturer => BitConverter.ToInt32(IdentifierBytes, 0);

        /// <summary>
        /// User defined device type value - 16 bit integer.
        /// </summary>
        public int DeviceType => BitConverter.ToUInt16(IdentifierBytes, 4);

        /// <summary>
        /// Data value: device type version assigned by the manufacturer at the time the EDD was registered, for example, 0x17.
        /// </summary>
        public int EddGuidVersion => IdentifierBytes[6];

        /// <summary>
        /// Identifies this EDD GUID as describing a specific device type, sensor type, etc.
        /// </summary>
        public EddGuidType EddGuidType => (EddGuidType) IdentifierBytes[9];

        /// <summary>
        /// Protocol type used by the device, for example , asynchronous serial or field bus. Uuse DevProtocol, the HART 7 Universal Command Specification
        /// </summary>
        public CommunicationProtocol Protocol => (CommunicationProtocol) IdentifierBytes[10];

        /// <summary>
        /// The major core version annotates the device type to a specific major core version.
        /// </summary>
        public int MajorCoreVersion => IdentifierBytes[11];

        /// <summary>
        /// The major package version annotates the device type to a specific major package version - stored big-endian.
        /// </summary>
        public int MajorPackageVersion =>
            BitConverter.ToInt32(IdentifierBytes.Skip(12).Take(4).Reverse().ToArray(), 0);

        #endregion  Public properties

        #region  Public methods

        /// <summary>Converts an EasyIdentifier to the equivalent guid</summary>
        public Guid ToGuid()
        {
            // new Guid needs exactly 16 bytes; the part constructor always builds 16.
            return new Guid(IdentifierBytes);
        }

        public override string ToString()
        {
            return ToGuid().ToString();
        }

        #endregion Public methods

        #region Conversion operators

        public static implicit operator Guid(EddGuid value)
        {
            return value.ToGuid();
        }

        public static implicit operator EddGuid(Guid value)
        {
            // Guid.Empty throws here, so default(Guid) cannot be converted implicitly.
            return new EddGuid(value);
        }

        #endregion  Conversion operators

        #region IEquatable implementation

        public bool Equals(EddGuid other)
        {
            // Equality compares the bytes, so Empty equals any all-zero instance.
            return ToGuid().Equals(other.ToGuid());
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is EddGuid && Equals((EddGuid) obj);
        }

        public override int GetHashCode()
        {
            return ToGuid().GetHashCode();
        }

        public static bool operator ==(EddGuid left, EddGuid right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(EddGuid left, EddGuid right)
        {
            return !left.Equals(right);
        }

        #endregion IEquatable implementation
    }
}
