/*
 * Checks ReplaceInvalidXmlCharsBy on a text it must leave unchanged and on one with a control
 * character and a lone high surrogate.
 */
using Xunit;
using ZenbeFen.FdiDtm.Common.Extensions;

namespace ZenbeFen.FdiDtm.Common.Tests
{
    /// <summary>The replacement of characters that XML does not allow.</summary>
    public class StringExtensionsTests
    {
        [Fact]
        public void ReplaceInvalidXmlCharsBy_KeepsSpacesAndSurrogatePairs_AndReplacesControlCharacters()
        {
            Assert.Equal("Pressure sensor \U0001F600", "Pressure sensor \U0001F600".ReplaceInvalidXmlCharsBy("?"));
            Assert.Equal("a?b?c", "a\u0001b\uD800c".ReplaceInvalidXmlCharsBy("?"));
        }
    }
}
