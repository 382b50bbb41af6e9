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
            item =>
            {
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

public class ActionRequestXmlTests
{
    private const string Ns = "http://fdi.org/2010/client";

    [Fact]
    public void RequestsOfARunningActionAreRead()
    {
        var trace = new RecordingTrace();
        string Request(string body) => $@"<UidLayoutInformation xmlns=""{Ns}""><ActionRequest>{body}</ActionRequest></UidLayoutInformation>";

        var menu = UidXmlSerializer.Deserialize(Request("<UidRequest><UidRef>/m</UidRef><ButtonList><Button><Label>Yes</Label></Button><Button><Label>No</Label></Button></ButtonList></UidRequest>"), true, trace);
        var selection = UidXmlSerializer.Deserialize(Request("<SelectionRequest><Prompt>Pick</Prompt><OptionList><Option><Label>A</Label></Option><Option><Label>B</Label></Option></OptionList></SelectionRequest>"), true, trace);
        var input = UidXmlSerializer.Deserialize(Request("<InputRequest><Prompt>Value?</Prompt><InputValue><Label>V</Label><InitialValue><Float>1.5</Float></InitialValue><Type><NumericType>FloatingPoint</NumericType></Type></InputValue></InputRequest>"), true, trace);

        Assert.Empty(trace.Errors);
        var uidRequest = Assert.IsType<UidRequestT>(Assert.IsType<ActionRequestT>(menu.Item).Item);
        Assert.Equal("/m", uidRequest.UidRef);
        Assert.Equal(new[] { "Yes", "No" }, uidRequest.ButtonList.Button.Select(b => b.Label));
        Assert.Equal(new[] { "A", "B" }, Assert.IsType<SelectionRequestT>(((ActionRequestT)selection.Item).Item).OptionList.Option.Select(o => o.Label));
        var inputValue = Assert.IsType<InputRequestT>(((ActionRequestT)input.Item).Item).InputValue;
        Assert.Equal(NumericDataT.FloatingPoint, inputValue.Type.Item);
        Assert.Equal(FdiVariantType.Float, inputValue.InitialValue.ItemElementName);
        Assert.Equal(1.5f, inputValue.InitialValue.Item);
    }
}

public class LayoutRoundTripTests
{
    private static VariantT Variant(object item, FdiVariantType type) => new VariantT { Item = item, ItemElementName = type };

    [Fact]
    public void ChartsGraphsGridsAndPluginsAreWrittenAsTheSchemaDescribesThemAndReadBack()
    {
        var values = new WaveformValuesT { DataArrayNodePath = "/g/y", WaveformVectorElementList = new[] { new WaveformVectorElementT { ScalingFactor = 2, ScalingFactorSpecified = true }, new WaveformVectorElementT { Handling = HandlingT.ro } } };
        var layout = new UidLayoutInformation
        {
            Item = new MenuT
            {
                Label = "Root", NodePath = "/root", Style = MenuStyleT.Page, StyleSpecified = true, Access = AccessT.OFFLINE, AccessSpecified = true,
                InitActionList = new ActionListT { Action = new[] { new ActionT { Name = "init", Class = ActionClassT.DIAGNOSTIC | ActionClassT.SERVICE, ClassSpecified = true } } },
                ItemList = new object[]
                {
                    new ChartT
                    {
                        NodePath = "/c", Type = ChartTypeT.Strip, CycleTime = 500, CycleTimeSpecified = true, Width = SizeT.LARGE, WidthSpecified = true,
                        AxisList = new AxisListT { Axis = new[] { new AxisT { Name = "a", Unit = "bar", Scaling = ScalingT.Logarithmic, MinimumValue = Variant(1.0, FdiVariantType.Double), DisplayedRange = new DisplayedRangeT { NodePathViewMinimum = "/min" } } } },
                        SourceList = new ChartSourceListT { Source = new[] { new ChartSourceT { Name = "s", LineType = LineTypeT.HighLimit, LineTypeSpecified = true, VerticalAxis = new AxisReferenceT { AxisRef = "a" }, Parameter = new[] { new ParameterT { NodePath = "/p" } } } } },
                    },
                    new SeparatorT(),
                    new GraphT
                    {
                        NodePath = "/g",
                        WaveformList = new WaveformListT { Waveform = new[]
                        {
                            new WaveformT { Name = "xy", WaveformType = new WaveformTypeXYT { Xvalues = values, Yvalues = values, NumberOfPoints = "2" }, KeyPointList = new KeyPointListT { Xvalues = values, Yvalues = values } },
                            new WaveformT { Name = "yt", WaveformType = new WaveformTypeYTT { Xinitial = Variant("0", FdiVariantType.Integer), Xincrement = Variant(0.5f, FdiVariantType.Float), Yvalues = values } },
                        } },
                    },
                    new GridT { NodePath = "/grid", Orientation = OrientationT.Vertical, VectorList = new VectorListT { Vector = new[] { new VectorT { Heading = "h", Items = new VectorItemsT { Items = new object[] { new ParameterT { NodePath = "/v" }, Variant(new System.DateTime(2020, 1, 2), FdiVariantType.Date) } } } } } },
                    new PluginT { Identifier = "6d4f1a3c-0000-4000-8000-000000000001", Label = "UIP" },
                    new ColumnBreakT(),
                },
            },
        };

        var xml = UidXmlSerializer.Serialize(layout);
        var trace = new RecordingTrace();
        var readBack = UidXmlSerializer.Deserialize(xml, true, trace);

        Assert.Empty(trace.Errors);
        var menu = (MenuT)readBack.Item;
        Assert.Equal(ActionClassT.DIAGNOSTIC | ActionClassT.SERVICE, menu.InitActionList.Action.Single().Class);
        Assert.Equal(new[] { typeof(ChartT), typeof(SeparatorT), typeof(GraphT), typeof(GridT), typeof(PluginT), typeof(ColumnBreakT) }, menu.ItemList.Select(i => i.GetType()));
        var chart = (ChartT)menu.ItemList[0];
        Assert.Equal(500u, chart.CycleTime);
        Assert.Equal("a", chart.SourceList.Source.Single().VerticalAxis.AxisRef);
        var graph = (GraphT)menu.ItemList[2];
        var xy = Assert.IsType<WaveformTypeXYT>(graph.WaveformList.Waveform[0].WaveformType);
        Assert.Equal(2, xy.Yvalues.WaveformVectorElementList.Length);
        Assert.Equal(HandlingT.ro, xy.Yvalues.WaveformVectorElementList[1].Handling);
        Assert.Equal(0.5f, Assert.IsType<WaveformTypeYTT>(graph.WaveformList.Waveform[1].WaveformType).Xincrement.Item);
        var gridItems = ((GridT)menu.ItemList[3]).VectorList.Vector.Single().Items.Items;
        Assert.IsType<ParameterT>(gridItems[0]);
        Assert.Equal(FdiVariantType.Date, Assert.IsType<VariantT>(gridItems[1]).ItemElementName);
    }
}
