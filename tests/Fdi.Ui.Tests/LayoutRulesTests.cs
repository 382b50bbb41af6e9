/*
 * Checks that ViewModelBase.GetContentType picks the kind of view for each layout item type, with
 * a plain string counting as static text.
 */
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel;
using Xunit;

namespace Fdi.Ui.Tests;

public class LayoutRulesTests
{
    [Fact]
    public void LayoutItemsAreRenderedByTheirKind()
    {
        Assert.Equal(ContentType.Variable, ViewModelBase.GetContentType(new ParameterT()));
        Assert.Equal(ContentType.Chart, ViewModelBase.GetContentType(new ChartT()));
        Assert.Equal(ContentType.Graph, ViewModelBase.GetContentType(new GraphT()));
        Assert.Equal(ContentType.Grid, ViewModelBase.GetContentType(new GridT()));
        Assert.Equal(ContentType.Image, ViewModelBase.GetContentType(new ImageT()));
        // An action item maps to the Method kind, the one content type whose name differs from its
        // item type.
        Assert.Equal(ContentType.Method, ViewModelBase.GetContentType(new ActionT()));
        Assert.Equal(ContentType.Plugin, ViewModelBase.GetContentType(new PluginT()));
        Assert.Equal(ContentType.StaticText, ViewModelBase.GetContentType("text"));
        Assert.Equal(ContentType.Rowbreak, ViewModelBase.GetContentType(new RowBreakT()));
        Assert.Equal(ContentType.Columnbreak, ViewModelBase.GetContentType(new ColumnBreakT()));
        // A menu reference gets no content type at all: the result is null, not a default kind.
        Assert.Null(ViewModelBase.GetContentType(new MenuReferenceT()));
    }
}
