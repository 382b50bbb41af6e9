using System.Linq;
using System.Xml;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Xunit;

namespace Fdi.Ui.Tests;

public class UidXmlTests
{
    private const string Ns = "http://fdi.org/2010/client";

    internal static string MenuDocument(string items, string style = "Window") =>
        $@"<UidLayoutInformation xmlns=""{Ns}"">
  <Menu NodePath=""/root"" Style=""{style}"">
    <Label>Root</Label>
    <Help>Root help</Help>
    <ItemList>{items}</ItemList>
  </Menu>
</UidLayoutInformation>";

    [Fact]
    public void MenuLayoutIsReadWithItsItemsInOrder()
    {
        var trace = new RecordingTrace();
        var xml = MenuDocument(@"
      <Parameter NodePath=""/root/p1"" Handling=""ro"" ScalingFactor=""2.5"" Class=""DIAGNOSTIC SPECIALIST"">
        <Label>Pressure</Label>
        <Unit>bar</Unit>
        <UITemplate UiTemplateSize=""4""><Numeric DataType=""FloatingPoint""/></UITemplate>
        <RangeList><Range><MinimumValue><Double>0</Double></MinimumValue><MaximumValue><Double>10</Double></MaximumValue></Range></RangeList>
      </Parameter>
      <Text>Some text</Text>
      <RowBreak/>
      <MenuReference NodePath=""/root/sub"" Style=""Dialog""><Label>Sub</Label></MenuReference>
      <Image NodePath=""/root/img"" Inline=""true""><Link><Action Name=""m1""><Label>Run</Label></Action></Link></Image>");

        var layout = UidXmlSerializer.Deserialize(xml, true, trace);

        Assert.Empty(trace.Errors);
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
                Assert.True(parameter.DisplayValue);
                Assert.Equal(ParameterClassT.DIAGNOSTIC | ParameterClassT.SPECIALIST, parameter.Class);
                Assert.Equal(4, parameter.UITemplate.UiTemplateSize);
                Assert.Equal(NumericDataT.FloatingPoint, Assert.IsType<NumericTemplateT>(parameter.UITemplate.Item).DataType);
                var range = parameter.RangeList.Range.Single();
                Assert.Equal(FdiVariantType.Double, range.MaximumValue.ItemElementName);
                Assert.Equal(10d, range.MaximumValue.Item);
            },
            item => Assert.Equal("Some text", item),
            item => Assert.IsType<RowBreakT>(item),
            item => Assert.Equal(MenuStyleT.Dialog, Assert.IsType<MenuReferenceT>(item).Style),
            item => Assert.Equal("m1", Assert.IsType<ActionT>(Assert.IsType<ImageT>(item).Link.Item).Name));
    }

    [Fact]
    public void DocumentOutsideTheSchemaIsTracedButStillRead()
    {
        var trace = new RecordingTrace();
        var xml = MenuDocument(@"<Parameter NodePath=""/p"" Handling=""readwrite""><Label>P</Label></Parameter>")
            .Replace("Handling=\"readwrite\"", "Unknown=\"1\"");

        var layout = UidXmlSerializer.Deserialize(xml, true, trace);

        Assert.NotNull(layout);
        Assert.Contains(trace.Errors, message => message.Contains("Error validating UID document"));
        Assert.IsType<ParameterT>(((MenuT)layout.Item).ItemList.Single());
    }

    [Fact]
    public void UnreadableDocumentGivesNullAndIsTraced()
    {
        var trace = new RecordingTrace();

        var layout = UidXmlSerializer.Deserialize("<UidLayoutInformation xmlns=\"" + Ns + "\"><Menu>", false, trace);

        Assert.Null(layout);
        Assert.Contains(trace.Errors, message => message.StartsWith("Invalid UID document received."));
    }

    [Fact]
    public void ActionResponseIsWrittenAsASchemaValidDocument()
    {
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

        Assert.Empty(trace.Errors);
        Assert.Contains("<InputResponse>", xml);
        var actionResponse = Assert.IsType<ActionResponseT>(readBack.Item);
        Assert.Equal(ActionResponseType.InputResponse, actionResponse.ItemElementName);
        var value = Assert.IsType<InputResponseT>(actionResponse.Item).InputValue;
        Assert.Equal(FdiVariantType.UnsignedInteger, value.ItemElementName);
        Assert.Equal("42", value.Item);
    }
}
