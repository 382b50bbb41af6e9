/*
 * Tests the UI layer's parameter helpers. ParameterTypeParser turns a parameter's UI template into
 * a presentation type and a data type. DataValidator checks values against range lists, packed
 * ASCII text and byte widths. Formatter turns octet strings and printf/scanf-style formats into
 * text and back. Each test builds its input through the small private factories Parameter, Double
 * and Duration and compares the helper's result with a fixed expected value, so no state passes
 * between tests.
 */
using Fdi.DataTypes;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel;
using Xunit;

namespace Fdi.Ui.Tests;

public class ParameterTests
{
    /// <summary>
    /// Builds a parameter at a fixed node path. A null template leaves UITemplate null.
    /// UiTemplateSizeSpecified is true only when a size is passed, so Parameter(t) gives size 0
    /// marked unspecified and Parameter(t, 4) gives size 4 marked specified.
    /// </summary>
    private static ParameterT Parameter(object template, int? size = null) => new ParameterT
    {
        NodePath = "/p",
        UITemplate = template == null ? null : new UiTemplateT { Item = template, UiTemplateSize = size ?? 0, UiTemplateSizeSpecified = size.HasValue },
    };

    /// <summary>
    /// The same numeric kind maps to different data types by size: a signed integer of 2 bytes is
    /// expected as Int and of 8 bytes as Long. GetFdiDataType must therefore read the template size
    /// and not only the numeric kind.
    /// </summary>
    [Theory]
    [InlineData(NumericDataT.SignedInteger, 2, UiTemplateType.SignedInteger, DataType.Int)]
    [InlineData(NumericDataT.SignedInteger, 8, UiTemplateType.SignedInteger, DataType.Long)]
    [InlineData(NumericDataT.UnsignedInteger, 8, UiTemplateType.UnSignedInteger, DataType.ULong)]
    [InlineData(NumericDataT.FloatingPoint, 4, UiTemplateType.FloatingPoint, DataType.Float)]
    [InlineData(NumericDataT.Boolean, 1, UiTemplateType.Boolean, DataType.Boolean)]
    public void NumericTemplatesGiveTheirPresentationAndDataType(NumericDataT numericType, int size, UiTemplateType expectedTemplate, DataType expectedType)
    {
        // Passing the size marks it as specified, which the size-dependent cases rely on.
        var parameter = Parameter(new NumericTemplateT { DataType = numericType }, size);

        // The presentation type depends only on the template, so UITemplate alone is passed; the
        // data type needs the whole parameter.
        Assert.Equal(expectedTemplate, ParameterTypeParser.GetUiTemplateType(parameter.UITemplate));
        Assert.Equal(expectedType, ParameterTypeParser.GetFdiDataType(parameter));
    }

    [Fact]
    public void OtherTemplatesGiveTheirPresentationAndDataType()
    {
        // An enumeration is expected as ULong even with an empty item list.
        Assert.Equal(DataType.ULong, ParameterTypeParser.GetFdiDataType(Parameter(new EnumerationItemListT())));
        Assert.Equal(UiTemplateType.BitEnumeration, ParameterTypeParser.GetUiTemplateType(Parameter(new BitEnumerationItemListT()).UITemplate));
        // String templates split on their string kind: OCTET gives Binary while PASSWORD stays
        // String.
        Assert.Equal(DataType.Binary, ParameterTypeParser.GetFdiDataType(Parameter(new StringTemplateT { DataType = StringDataT.OCTET })));
        Assert.Equal(DataType.String, ParameterTypeParser.GetFdiDataType(Parameter(new StringTemplateT { DataType = StringDataT.PASSWORD })));
        // A DateTimeDataT value is used directly as the template item. With 4 bytes it is expected
        // as TimeSpan and with 8 bytes as DateTime, so the size decides between the two.
        Assert.Equal(DataType.TimeSpan, ParameterTypeParser.GetFdiDataType(Parameter(DateTimeDataT.TimeValue, 4)));
        Assert.Equal(DataType.DateTime, ParameterTypeParser.GetFdiDataType(Parameter(DateTimeDataT.TimeValue, 8)));
        // A missing template is expected to fall back to SignedInteger rather than fail.
        Assert.Equal(UiTemplateType.SignedInteger, ParameterTypeParser.GetUiTemplateType(null));
    }

    /// <summary>
    /// The range list is [0, 10] and [20, 30]. A value counts as valid when it lies in any one
    /// range with both bounds inclusive: 10.0 and 20.0 pass, 10.5 in the gap fails, and −1.0 below
    /// both ranges fails.
    /// </summary>
    [Theory]
    [InlineData(5.0, true)]
    [InlineData(10.0, true)]
    [InlineData(10.5, false)]
    [InlineData(-1.0, false)]
    [InlineData(20.0, true)]
    public void ValuesAreCheckedAgainstTheRangeList(double value, bool valid)
    {
        var ranges = new RangeListT
        {
            Range = new[]
            {
                new RangeT { MinimumValue = Double(0), MaximumValue = Double(10) },
                new RangeT { MinimumValue = Double(20), MaximumValue = Double(30) },
            },
        };

        Assert.Equal(valid, DataValidator.CheckRanges(value, ranges));
    }

    /// <summary>
    /// Wraps a double in a variant tagged Double, the form the range bounds take.
    /// </summary>
    private static VariantT Double(double value) => new VariantT { Item = value, ItemElementName = FdiVariantType.Double };

    [Fact]
    public void DurationsAreCheckedAgainstDurationBounds()
    {
        // The bounds are ISO 8601 duration text, so CheckRanges must read them as durations and
        // compare a TimeSpan. 5 s lies within 1 s to 10 s; 11 s does not.
        var ranges = new RangeListT { Range = new[] { new RangeT { MinimumValue = Duration("PT1S"), MaximumValue = Duration("PT10S") } } };

        Assert.True(DataValidator.CheckRanges(System.TimeSpan.FromSeconds(5), ranges));
        Assert.False(DataValidator.CheckRanges(System.TimeSpan.FromSeconds(11), ranges));
    }

    private static VariantT Duration(string value) => new VariantT { Item = value, ItemElementName = FdiVariantType.Duration };

    /// <summary>
    /// Each format must round-trip the bytes 10, 255, 16 with single spaces between them. X gives
    /// upper-case two-digit hex, #x gives lower-case hex with a 0x prefix, and u gives unsigned
    /// decimal.
    /// </summary>
    [Theory]
    [InlineData("X", "0A FF 10")]
    [InlineData("#x", "0x0a 0xff 0x10")]
    [InlineData("u", "10 255 16")]
    public void OctetsAreFormattedAndParsedBackWithTheirFormat(string format, string text)
    {
        var octets = new byte[] { 10, 255, 16 };

        Assert.Equal(text, Formatter.FormatOctet(octets, format, "X"));
        // Parsing the formatted text must give back the original bytes, so formatting and parsing
        // have to stay each other's inverse for every format listed.
        Assert.Equal(octets, Formatter.ParseOctetString(text, format, "X"));
    }
}

public class FormatTests
{
    /// <summary>
    /// Formats are C printf-style. InvariantCulture fixes the decimal point, so 3.14159 with %.2f
    /// gives 3.14. %#x adds the 0x prefix that %x leaves out.
    /// </summary>
    [Theory]
    [InlineData("%.2f", 3.14159, "3.14")]
    [InlineData("%x", 255u, "ff")]
    [InlineData("%d", -12, "-12")]
    [InlineData("%#x", 255, "0xff")]
    public void ValuesAreShownWithTheirEddDisplayFormat(string format, object value, string text)
    {
        Assert.Equal(text, Formatter.Printf(format, value, System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Scanf converts text to the given TypeCode. The result must equal a boxed value of exactly
    /// that type, for example 255u as UInt32. In the %d case the spaces around -12 are expected to
    /// be ignored.
    /// </summary>
    [Theory]
    [InlineData("%x", System.TypeCode.UInt32, "ff", 255u)]
    [InlineData("%d", System.TypeCode.Int32, " -12 ", -12)]
    [InlineData("%.2f", System.TypeCode.Double, "1.5", 1.5)]
    public void EnteredTextIsParsedWithTheEddEditFormat(string format, System.TypeCode type, string text, object value)
    {
        Assert.Equal(value, Formatter.Scanf(format, type, text, System.Globalization.CultureInfo.InvariantCulture));
    }

    [Fact]
    public void StringsAndSizesAreValidatedForTheirEncodingAndWidth()
    {
        // ValidatePackedAsciiString returns null when every character is allowed, and otherwise
        // the offending character. Upper-case letters, digits and space pass, while lower-case 'a'
        // is returned.
        Assert.Null(DataValidator.ValidatePackedAsciiString("ABC 123"));
        Assert.Equal('a', DataValidator.ValidatePackedAsciiString("ABa"));
        // IsValidEddValue checks that a value fits a byte width. With 3 bytes, 8388607 (2^23 − 1)
        // passes, 8388608 (2^23) fails, and the unsigned 16777216 (2^24) fails as well.
        Assert.True(DataValidator.IsValidEddValue(8388607, 3));
        Assert.False(DataValidator.IsValidEddValue(8388608, 3));
        Assert.False(DataValidator.IsValidEddValue(16777216u, 3));
    }
}
