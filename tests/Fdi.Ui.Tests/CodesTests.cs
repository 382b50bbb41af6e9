/*
 * Checks the UI engine's error codes: the text of each code, the exception that carries a code,
 * and that exception's serialization. It also checks the mapping of codes to and from the UIP
 * service's codes, and how device status codes are classed by their severity bits.
 */
using System;
using System.Linq;
using Fdi.DeviceAccess;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DefaultUipManager;
using Xunit;

namespace Fdi.Ui.Tests;

using StatusCode = Fdi.DeviceAccess.StatusCode;

public class CodesTests
{
    [Fact]
    public void ErrorCodesGiveTheirTextAndTheExceptionCarriesIt()
    {
        var exception = new UiEngineException(UiEngineErrorCode.UidInitializationPartiallyFailed);

        Assert.Equal(new UiEngineErrorCode(UiEngineErrorCode.UidInitializationPartiallyFailed).ToString(), exception.Message);
        // Zero is no named code, so its text falls back to the unknown-code form.
        Assert.Equal("Unknown error code 0", default(UiEngineErrorCode).ToString());
        // every named code has a text of its own
        var codes = typeof(UiEngineErrorCode).GetFields().Where(f => f.IsLiteral).Select(f => (int)f.GetValue(null)).Distinct();
        Assert.All(codes, code => Assert.DoesNotContain("Unknown error code", new UiEngineErrorCode(code).ToString()));
        // A number that is not a named code, such as 76, is refused at construction instead of
        // getting the fallback text.
        Assert.Throws<ArgumentException>(() => new UiEngineErrorCode(76));
    }

    [Fact]
    public void TheErrorCodeSurvivesSerialization()
    {
        // The exception goes through a binary formatter round trip, and the restored copy must
        // carry the same error code.
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        using var stream = new System.IO.MemoryStream();
        formatter.Serialize(stream, new UiEngineException(UiEngineErrorCode.UipHostingError));
        stream.Position = 0;

        var copy = (UiEngineException)formatter.Deserialize(stream);

        Assert.True(copy.ErrorCode == UiEngineErrorCode.UipHostingError);
    }

    [Theory]
    [InlineData(UiEngineErrorCode.UipInUnexpectedState, UipServiceErrorCode.UipInUnexpectedStateException)]
    [InlineData(UiEngineErrorCode.UipClosingError, UipServiceErrorCode.UipDoomed)]
    public void ErrorCodesCrossTheUipServiceBoundary(int engineCode, UipServiceErrorCode serviceCode)
    {
        Assert.Equal(serviceCode, new UiEngineException(engineCode).ToUipServiceErrorCode());
        // Only the other pair is checked on the way back; the mapping back from UipDoomed is left
        // unchecked.
        if (serviceCode != UipServiceErrorCode.UipDoomed)
        {
            Assert.True(serviceCode.ToUiEngineException().ErrorCode == engineCode);
        }
    }

    [Fact]
    public void EveryDeviceStatusCodeFallsIntoTheClassOfItsSeverityBits()
    {
        foreach (StatusCode code in Enum.GetValues(typeof(StatusCode)))
        {
            // The top two bits hold the severity: 00 is good, 01 uncertain and 10 bad. For
            // example, 0x80000000 & 0xC0000000 gives 0x80000000, which is bad. The value 11
            // matches none of the three checks.
            uint severity = (uint)code & 0xC0000000;
            Assert.Equal(severity == 0, code.IsGood());
            Assert.Equal(severity == 0x40000000, code.IsUncertain());
            Assert.Equal(severity == 0x80000000, code.IsBad());
        }
    }
}
