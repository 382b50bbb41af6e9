using Xunit;
using ZenbeFen.FdiDtm.Data.Queries;
using ZenbeFen.FdiDtm.FunctionManagement;

namespace ZenbeFen.FdiDtm.Tests
{
    /// <summary>Which installed UIP serves the UIP version a device type names.</summary>
    public sealed class UipVersionMatcherTests
    {
        private static DbUipInformation Uip(string version) => new DbUipInformation { UipVersion = version };

        [Fact]
        public void Highest_installed_version_of_the_same_major_at_least_the_named_one_is_taken()
        {
            var installed = new[] { Uip("1.0.0"), Uip("1.2.0"), Uip("1.4.1"), Uip("2.0.0"), Uip("not a version") };

            Assert.Equal("1.4.1", UipVersionMatcher.MatchSupportedUipVersion(new DbSupportedUip { Version = "1.2" }, installed).UipVersion);
            Assert.Equal("2.0.0", UipVersionMatcher.MatchSupportedUipVersion(new DbSupportedUip { Version = null }, installed).UipVersion);
            Assert.Null(UipVersionMatcher.MatchSupportedUipVersion(new DbSupportedUip { Version = "1.5" }, installed));
            Assert.Null(UipVersionMatcher.MatchSupportedUipVersion(new DbSupportedUip { Version = "3" }, installed));
        }
    }
}
