/*
 * Carries the chart axis being replaced and the one replacing it, so handlers of an axis rebuild
 * can move their bindings from the old axis to the new one.
 */
using System;
using Syncfusion.UI.Xaml.Charts;

namespace Fdi.Ui.View.SyncFusion.Common;

internal class AxisChangedEventArgs : EventArgs
{
    private readonly RangeAxisBase _oldAxis;
    private readonly RangeAxisBase _newAxis;

    public AxisChangedEventArgs(RangeAxisBase oldAxis, RangeAxisBase newAxis)
    {
        _oldAxis = oldAxis;
        _newAxis = newAxis;
    }

    public RangeAxisBase OldAxis => _oldAxis;

    public RangeAxisBase NewAxis => _newAxis;
}
