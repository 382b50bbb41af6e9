using System.Collections.Generic;
using System.ComponentModel;
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel;
using Xunit;

namespace Fdi.Ui.Tests;

public class LayoutRulesTests
{
    [Theory]
    [InlineData(MenuStyleT.Menu, true, MenuStyleT.Dialog)]
    [InlineData(MenuStyleT.Menu, false, MenuStyleT.Menu)]
    [InlineData(MenuStyleT.Window, true, MenuStyleT.Page)]
    [InlineData(MenuStyleT.Page, true, MenuStyleT.Group)]
    public void ChildMenusTakeTheStyleTheirParentGivesThem(MenuStyleT parent, bool childHasDataItems, MenuStyleT expected)
    {
        var settings = LayoutRenderingSettings.ProfibusLayoutRenderingSettings.MenusRenderingSettings[parent];

        Assert.Equal(expected, childHasDataItems ? settings.DefaultStyleOfChildMenu : settings.DefaultStyleOfEmptyChildMenu);
    }

    [Fact]
    public void LayoutItemsAreRenderedByTheirKind()
    {
        Assert.Equal(ContentType.Variable, ViewModelBase.GetContentType(new ParameterT()));
        Assert.Equal(ContentType.Chart, ViewModelBase.GetContentType(new ChartT()));
        Assert.Equal(ContentType.Graph, ViewModelBase.GetContentType(new GraphT()));
        Assert.Equal(ContentType.Grid, ViewModelBase.GetContentType(new GridT()));
        Assert.Equal(ContentType.Image, ViewModelBase.GetContentType(new ImageT()));
        Assert.Equal(ContentType.Method, ViewModelBase.GetContentType(new ActionT()));
        Assert.Equal(ContentType.Plugin, ViewModelBase.GetContentType(new PluginT()));
        Assert.Equal(ContentType.StaticText, ViewModelBase.GetContentType("text"));
        Assert.Equal(ContentType.Rowbreak, ViewModelBase.GetContentType(new RowBreakT()));
        Assert.Equal(ContentType.Columnbreak, ViewModelBase.GetContentType(new ColumnBreakT()));
        Assert.Null(ViewModelBase.GetContentType(new MenuReferenceT()));
    }

    private sealed class Item : IItemWithChangeState
    {
        private ChangeState _changeState;

        public event PropertyChangedEventHandler PropertyChanged;

        public ChangeState ChangeState
        {
            get => _changeState;
            set
            {
                _changeState = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ChangeState)));
            }
        }
    }

    [Fact]
    public void TheMostSevereChangeStateReachesEveryAncestor()
    {
        var root = new ChangeStateAggregator(null);
        var group = new ChangeStateAggregator(root);
        var first = new Item();
        var second = new Item();
        group.RegisterChild(first);
        group.RegisterChild(second);
        var rootChanges = new List<string>();
        root.PropertyChanged += (s, e) => rootChanges.Add(e.PropertyName);

        first.ChangeState = ChangeState.Modified;
        second.ChangeState = ChangeState.Error;
        first.ChangeState = ChangeState.Warning;

        Assert.Equal(ChangeState.Error, group.AggregatedChangeState);
        Assert.Equal(ChangeState.Error, root.AggregatedChangeState);
        Assert.Contains("ChangeState", rootChanges);

        group.UnregisterChild(second);
        Assert.Equal(ChangeState.Warning, root.AggregatedChangeState);

        group.Dispose();
        Assert.Equal(ChangeState.NotModified, root.AggregatedChangeState);
    }
}
