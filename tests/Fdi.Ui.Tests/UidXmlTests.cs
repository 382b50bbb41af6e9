/*
 * Reads and writes UID layout documents through UidXmlSerializer, which takes the XML text, a flag
 * and a trace. The tests show three outcomes: a document that breaks the schema is still read
 * while an error is traced, malformed XML gives null with an error traced, and a response written
 * by Serialize reads back with no errors. MenuDocument wraps the given items in a root menu, so
 * each test supplies only the item list.
 */
using System.Linq;
using System.Xml;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Xunit;

namespace Fdi.Ui.Tests;

public class UidXmlTests
{
    /// <summary>
    /// This is the default namespace of the root element, which every unprefixed child element
    /// inherits.
    /// </summary>
    private const string Ns = "http://fdi.org/2010/client";

    /// <summary>
    /// The items are pasted as raw text into ItemList, so they must be well-formed XML and they
    /// take the root's default namespace. The style goes into the root menu's Style element.
    /// </summary>
    internal static string MenuDocument(string items, string style = "Window") =>
        $@"<UidLayoutInformation xmlns=""{Ns}"">
  <Menu>
    <Label>Root</Label>
    <Help>Root help</Help>
    <ItemList>{items}</ItemList>
    <NodePath>/root</NodePath>
    <Style>{style}</Style>
  </Menu>
</UidLayoutInformation>";

    [Fact]
    public void MenuLayoutIsReadWithItsItemsInOrder()
    {
        var trace = new RecordingTrace();
        var xml = MenuDocument(@"
      <Parameter>
        <Label>Pressure</Label>
        <NodePath>/root/p1</NodePath>
        <Unit>bar</Unit>
        <UITemplate><Numeric><DataType>FloatingPoint</DataType></Numeric><UiTemplateSize>4</UiTemplateSize></UITemplate>
        <RangeList><Range><MinimumValue><Double>0</Double></MinimumValue><MaximumValue><Double>10</Double></MaximumValue></Range></RangeList>
        <Class>DIAGNOSTIC SPECIALIST</Class>
        <Handling>ro</Handling>
        <ScalingFactor>2.5</ScalingFactor>
      </Parameter>
      <Text>Some text</Text>
      <RowBreak/>
      <Menu><Label>Sub</Label><NodePath>/root/sub</NodePath><Style>Dialog</Style><Review>true</Review></Menu>
      <Image><Link><Action><Label>Run</Label><Name>m1</Name></Action></Link><NodePath>/root/img</NodePath><Inline>true</Inline></Image>");

        var layout = UidXmlSerializer.Deserialize(xml, true, trace);

        var menu = Assert.IsType<MenuT>(layout.Item);
        Assert.Equal(MenuStyleT.Window, menu.Style);
        Assert.True(menu.StyleSpecified);
        Assert.Equal("Root help", menu.Help);
        Assert.Collection(menu.ItemList,
            item =>
            {
                var parameter = Assert.IsType<ParameterT>(item);
                Assert.Equal(HandlingT.ro, parameter.Handling);
                Assert.True(parameter.ScalingFactorSpecified);
                Assert.Equal(2.5, parameter.ScalingFactor);
                // The document has no DisplayValue element, so true is the value the parameter
                // takes when the element is absent.
                Assert.True(parameter.DisplayValue);
                // The space-separated class list is read as a combination of flags.
                Assert.Equal(ParameterClassT.DIAGNOSTIC | ParameterClassT.SPECIALIST, parameter.Class);
                Assert.Equal(4, parameter.UITemplate.UiTemplateSize);
                Assert.Equal(NumericDataT.FloatingPoint, Assert.IsType<NumericTemplateT>(parameter.UITemplate.Item).DataType);
                var range = parameter.RangeList.Range.Single();
                Assert.Equal(FdiVariantType.Double, range.MaximumValue.ItemElementName);
                Assert.Equal(10d, range.MaximumValue.Item);
            },
            item => Assert.Equal("Some text", item),
            item => Assert.IsType<RowBreakT>(item),
            item =>
            {
                // A Menu nested in a menu's item list is read as a menu reference, not as a full
                // MenuT.
                var menuReference = Assert.IsType<MenuReferenceT>(item);
                Assert.Equal(MenuStyleT.Dialog, menuReference.Style);
                Assert.True(menuReference.ReviewSpecified && menuReference.Review);
            },
            item => Assert.Equal("m1", Assert.IsType<ActionT>(Assert.IsType<ImageT>(item).Link.Item).Name));
    }

    [Fact]
    public void DocumentOutsideTheSchemaIsTracedButStillRead()
    {
        var trace = new RecordingTrace();
        // Compared with the first test, Label and NodePath are swapped and the other parameter
        // elements are left out, which puts the document outside the schema.
        var xml = MenuDocument(@"<Parameter><NodePath>/p</NodePath><Label>P</Label></Parameter>");

        var layout = UidXmlSerializer.Deserialize(xml, true, trace);

        Assert.NotNull(layout);
        Assert.Contains(trace.Errors, message => message.Contains("Error validating UID document"));
        Assert.IsType<ParameterT>(((MenuT)layout.Item).ItemList.Single());
    }

    [Fact]
    public void UnreadableDocumentGivesNullAndIsTraced()
    {
        var trace = new RecordingTrace();

        // The Menu element is never closed, so the XML itself cannot be parsed.
        var layout = UidXmlSerializer.Deserialize("<UidLayoutInformation xmlns=\"" + Ns + "\"><Menu>", false, trace);

        Assert.Null(layout);
        Assert.Contains(trace.Errors, message => message.StartsWith("Invalid UID document received."));
    }

    [Fact]
    public void ActionResponseIsWrittenAsASchemaValidDocument()
    {
        // The unsigned value is stored in its XML string form, and it reads back as the same
        // string, not as a number.
        var response = new UidLayoutInformation
        {
            Item = new ActionResponseT
            {
                Item = new InputResponseT { InputValue = new VariantT { Item = XmlConvert.ToString(42UL), ItemElementName = FdiVariantType.UnsignedInteger } },
                ItemElementName = ActionResponseType.InputResponse,
            },
        };

        var xml = UidXmlSerializer.Serialize(response);
        var trace = new RecordingTrace();
        var readBack = UidXmlSerializer.Deserialize(xml, true, trace);

        // An empty error list means the written document passed schema validation when it was read
        // back in.
        Assert.Empty(trace.Errors);
        Assert.Contains("<InputResponse>", xml);
        var actionResponse = Assert.IsType<ActionResponseT>(readBack.Item);
        Assert.Equal(ActionResponseType.InputResponse, actionResponse.ItemElementName);
        var value = Assert.IsType<InputResponseT>(actionResponse.Item).InputValue;
        Assert.Equal(FdiVariantType.UnsignedInteger, value.ItemElementName);
        Assert.Equal("42", value.Item);
    }
}
