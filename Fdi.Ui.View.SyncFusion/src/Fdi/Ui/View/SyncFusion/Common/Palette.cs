using System.Windows.Media;
using Fdi.Ui.DataModel;

namespace Fdi.Ui.View.SyncFusion.Common;

/// <summary>
/// Colours and dash patterns of the chart and graph lines. A line with its own colour keeps it;
/// lines without one take the palette's colours in turn (the caller's index moves on by one for
/// each). Data lines of a numbered kind (DATA1..DATA9) have their own dash pattern, plain data
/// lines take the patterns in turn, and limit lines are dashed (dotted for the outer limits).
/// </summary>
internal static class Palette
{
    private static readonly Color[] LineColors =
    {
        Colors.Blue, Colors.Red, Colors.Green, Colors.DarkOrange, Colors.Purple,
        Colors.Brown, Colors.Magenta, Colors.Teal, Colors.Olive, Colors.Navy
    };

    private static readonly double[][] DashArrays =
    {
        new double[0],
        new double[] { 4, 2 },
        new double[] { 1, 2 },
        new double[] { 6, 2, 1, 2 },
        new double[] { 8, 4 },
        new double[] { 6, 2, 1, 2, 1, 2 }
    };

    public static SolidColorBrush GetLineColor(Color? lineColor, ref int defaultLineColorIndex)
    {
        if (lineColor.HasValue)
        {
            return new SolidColorBrush(lineColor.Value);
        }

        var color = LineColors[defaultLineColorIndex % LineColors.Length];
        defaultLineColorIndex++;
        return new SolidColorBrush(color);
    }

    public static DoubleCollection GetStrokeArrayForLineType(LineTypeT? lineType, ref int defaultLineTypeIndex)
    {
        switch (lineType)
        {
            case LineTypeT.LowLimit:
            case LineTypeT.HighLimit:
                return Dashes(1);
            case LineTypeT.LowLowLimit:
            case LineTypeT.HighHighLimit:
                return Dashes(2);
            case LineTypeT.Data0:
            case LineTypeT.Data1:
            case LineTypeT.Data2:
            case LineTypeT.Data3:
            case LineTypeT.Data4:
            case LineTypeT.Data5:
            case LineTypeT.Data6:
            case LineTypeT.Data7:
            case LineTypeT.Data8:
            case LineTypeT.Data9:
                return Dashes(lineType.Value - LineTypeT.Data0);
            default:
                var dashes = Dashes(defaultLineTypeIndex);
                defaultLineTypeIndex++;
                return dashes;
        }
    }

    private static DoubleCollection Dashes(int index)
    {
        return new DoubleCollection(DashArrays[index % DashArrays.Length]);
    }
}
