/*
 * Builds an axis view model from an AxisT layout and checks the label it shows, its bounds and its
 * scaling. It then checks that a later Update replaces all three and raises PropertyChanged for
 * what changed.
 */
using System.Collections.Generic;
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel.Chart;
using Xunit;

namespace Fdi.Ui.Tests;

public class AxisTests
{
    /// <summary>
    /// Wraps a number as a double-typed VariantT, the form the layout uses for axis bounds.
    /// </summary>
    private static VariantT Double(double value) => new VariantT { Item = value, ItemElementName = FdiVariantType.Double };

    [Fact]
    public void AxisTakesLabelUnitRangeAndScalingFromItsLayout()
    {
        var axis = new AxisViewModel(new RendererState(), null, new AxisT
        {
            Name = "y1", Label = "Pressure", Unit = "bar", Scaling = ScalingT.Logarithmic,
            MinimumValue = Double(1), MaximumValue = Double(100),
        });
        var changes = new List<string>();
        // The handler is attached after construction, so only the changes made by Update are
        // recorded.
        axis.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

        // When a unit is given, it is appended to the label in square brackets.
        Assert.Equal("Pressure [bar]", axis.AxisLabel);
        Assert.Equal(1, axis.Minimum);
        Assert.Equal(100, axis.Maximum);
        Assert.False(axis.Linear);

        // equal bounds give no range; scaling change is announced
        axis.Update(new AxisT { Name = "y1", Label = "Pressure", Scaling = ScalingT.Linear, MinimumValue = Double(5), MaximumValue = Double(5) });

        Assert.Equal("Pressure", axis.AxisLabel);
        Assert.Null(axis.Minimum);
        Assert.Null(axis.Maximum);
        Assert.True(axis.Linear);
        Assert.Contains("Linear", changes);
    }
}
