using System;
using Xunit;
using ZenbeFen.FdiDtm.Common.Extensions;

namespace ZenbeFen.FdiDtm.Common.Tests
{
    /// <summary>
    /// The device-type licence rules: the DeviceTypeLicense text of the product settings, parsed by
    /// DeviceTypeLicenseParser, decides for each catalog device type (its EDD GUID) whether it is licensed.
    /// Protocol codes are the CommunicationProtocol values (1 HART, 2 Profibus, 3 Profinet).
    /// </summary>
    public class DeviceTypeLicenseTests
    {
        private static readonly EddGuid HartType = DeviceType(CommunicationProtocol.HART, 0x26, 0x1234);
        private static readonly EddGuid HartTypeSameManufacturer = DeviceType(CommunicationProtocol.HART, 0x26, 0x0099);
        private static readonly EddGuid HartTypeOtherManufacturer = DeviceType(CommunicationProtocol.HART, 0xE8, 0x1234);
        private static readonly EddGuid ProfibusType = DeviceType(CommunicationProtocol.Profibus, 0x26, 0x1234);

        /// <summary>A device type GUID as the catalog stores it (upper-case text) and the DTM reads it back.</summary>
        private static EddGuid DeviceType(CommunicationProtocol protocol, int manufacturer, int deviceType)
        {
            return new EddGuid(manufacturer, deviceType, 1, EddGuidType.TechnologySpecific, protocol, 1, 2).ToString().ToUpperInvariant().ToEddGuid();
        }

        private static bool[] Licensed(string deviceTypeLicense)
        {
            var license = DeviceTypeLicenseParser.Parse(deviceTypeLicense);
            return Array.ConvertAll(new[] { HartType, HartTypeSameManufacturer, HartTypeOtherManufacturer, ProfibusType }, license.IsLicensed);
        }

        [Fact]
        public void Any_LicensesEveryType_ExceptTheExcludedOnes()
        {
            Assert.Equal(new[] { true, true, true, true }, Licensed("any"));
            Assert.Equal(new[] { false, true, true, true }, Licensed("any, -1-26-1234"));
            Assert.Equal(new[] { false, false, true, false }, Licensed("any,-1-26,-2"));
        }

        [Fact]
        public void Entries_LicenseAProtocol_AManufacturer_OrOneDeviceType()
        {
            Assert.Equal(new[] { false, false, false, true }, Licensed("2"));
            Assert.Equal(new[] { true, true, false, false }, Licensed("1-26"));
            Assert.Equal(new[] { true, false, false, false }, Licensed("1-26-1234"));
            Assert.Equal(new[] { true, false, true, true }, Licensed("1-26-1234,1-E8,2"));
        }

        [Fact]
        public void AnExclusion_WinsOverAnInclusion()
        {
            Assert.Equal(new[] { false, false, true, false }, Licensed("1,-1-26"));
            Assert.Equal(new[] { false, false, false, false }, Licensed("1-26-1234,-1"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("9")]
        [InlineData("1-XY")]
        [InlineData("1-26-12-3")]
        public void AnInvalidLicenseText_IsRejected(string deviceTypeLicense)
        {
            Assert.Throws<ArgumentException>(() => DeviceTypeLicenseParser.Parse(deviceTypeLicense));
        }
    }
}
