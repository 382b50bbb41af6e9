using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Fdi.Ui.View.ContentViews;
using Fdi.Ui.View.LayoutViews;

namespace Fdi.Ui.View.Controls
{
    /// <summary>
    /// One row of a UidPanel2: the controls placed in its columns.
    /// </summary>
    public class RowInfo
    {
        private readonly RowInfoCollection _rows;

        internal RowInfo(RowInfoCollection rows, int rowNumber)
        {
            _rows = rows;
            RowNumber = rowNumber;
        }

        public int RowNumber { get; }

        public List<ControlInformation> Controls { get; } = new List<ControlInformation>();

        /// <summary>The width the row needs: up to the right edge of its last control, with a gutter at each side.</summary>
        public double Width => WidthOf(control => control.TotalWidth);

        /// <summary>As Width, with groups as wide as their content.</summary>
        public double AbsoluteWidth => WidthOf(control => control.AbsoulteWidth);

        private double WidthOf(Func<ControlInformation, double> widthOfControl)
        {
            var gutter = _rows.Gutter;
            var width = 0.0;
            foreach (var control in Controls)
            {
                var right = _rows.GetControlXPoint(control) + (control.ColumnNumber + 1) * gutter + widthOfControl(control);
                width = Math.Max(width, right);
            }

            return Controls.Count == 0 ? 0 : width + gutter;
        }
    }

    /// <summary>
    /// The rows of a UidPanel2 with the widths of their controls. Controls in one column are aligned:
    /// the parameters of a column share their label, field, unit and status widths, and every column
    /// is as wide as its widest single-column control. Controls spanning several columns widen the
    /// columns they cover when they do not fit, and fill them otherwise. Extra room (when the panel
    /// is resized wider) goes to the widest column.
    /// </summary>
    public class RowInfoCollection : Collection<RowInfo>
    {
        private readonly UidLayoutSettings _layoutSettings;
        private double[] _columnWidths = new double[0];
        private double _resizeWidth;

        public RowInfoCollection(UidLayoutSettings layoutSettings)
        {
            _layoutSettings = layoutSettings;
        }

        /// <summary>The width the panel may take on screen; no column grows beyond it.</summary>
        public double ActualScreenWidth { get; set; }

        /// <summary>True when a column between the first and the last one holds no control.</summary>
        public bool IsEmptyColumnExist => _columnWidths.Any(width => width <= 0);

        internal double Gutter => _layoutSettings.Gutter;

        internal IEnumerable<ControlInformation> AllControls => this.SelectMany(row => row.Controls);

        /// <summary>
        /// Builds the rows from the panel's layout. Breaks and full-width children take no cell. When
        /// the panel was already rendered, a child keeps the widths it had at the same cell.
        /// </summary>
        internal void UpdateDefaultSize(OptimizeRowAndColumnLayout[] layouts, bool isAlreadyRendered)
        {
            var previous = AllControls.ToList();
            Clear();

            foreach (var layout in layouts)
            {
                if (layout.Child is UidBreak || !(layout.Child is UIElement) || layout.ColumnSpan == null)
                {
                    continue;
                }

                var control = isAlreadyRendered
                    ? previous.FirstOrDefault(c => c.Child == layout.Child && c.RowNumber == layout.RowNumber && c.ColumnNumber == layout.ColumnNumber && c.ColumnSpan == layout.ColumnSpan)
                    : null;
                if (control == null)
                {
                    var controlType = layout.Child is GroupView ? ControlTypes.Group : ControlTypes.Control;
                    control = new ControlInformation(layout.Child, layout.RowNumber, layout.ColumnNumber, layout.ColumnSpan, controlType, _layoutSettings);
                }

                var row = this.FirstOrDefault(r => r.RowNumber == layout.RowNumber);
                if (row == null)
                {
                    row = new RowInfo(this, layout.RowNumber);
                    Add(row);
                }

                row.Controls.Add(control);
            }

            var numberOfColumns = AllControls.Select(c => c.ColumnNumber + Math.Max(1, c.ColumnSpan)).DefaultIfEmpty(0).Max();
            _columnWidths = new double[numberOfColumns];
        }

        /// <summary>
        /// Aligns the parameters of each column (the widest label, field, unit and status of the column)
        /// and makes each column as wide as its widest single-column control, but no wider than the screen.
        /// </summary>
        public void UpdateMaxColumnWidth()
        {
            for (var column = 0; column < _columnWidths.Length; column++)
            {
                var controls = SingleColumnControls(column).ToList();
                var parameters = controls.Where(c => c.Child is ParameterView).ToList();
                if (parameters.Count > 0)
                {
                    var labelWidth = parameters.Max(c => c.LabelWidth);
                    var inputFieldWidth = parameters.Max(c => c.InputFieldWidth);
                    var unitWidth = parameters.Max(c => c.UnitWidth);
                    var statusIconWidth = parameters.Max(c => c.StatusIconWidth);
                    foreach (var parameter in parameters)
                    {
                        parameter.UpdateWidth(labelWidth, inputFieldWidth, unitWidth, statusIconWidth);
                    }
                }

                var width = controls.Select(c => c.TotalWidth).DefaultIfEmpty(0).Max();
                if (ActualScreenWidth > 0)
                {
                    width = Math.Min(width, ActualScreenWidth);
                }

                _columnWidths[column] = width;
            }
        }

        /// <summary>
        /// Widens the columns under a spanning control that does not fit them (the shortfall shared
        /// equally), then lets the controls fill their cells.
        /// </summary>
        public void UpdateActualSize()
        {
            foreach (var control in AllControls.Where(c => c.ColumnSpan > 1))
            {
                var shortfall = control.TotalWidth - CellWidth(control);
                if (shortfall > 0)
                {
                    var span = SpannedColumns(control).ToList();
                    foreach (var column in span)
                    {
                        _columnWidths[column] += shortfall / span.Count;
                    }
                }
            }

            UpdateActualSizeBasedOnSpan();
        }

        /// <summary>True when there are columns that a wider panel can widen.</summary>
        public bool CanUpdateActualResizeWidth()
        {
            return _columnWidths.Length > 0 && AllControls.Any();
        }

        /// <summary>Sets the width the columns together may take (the panel's width less its gutters).</summary>
        public void UpdateResizeWidth(double width)
        {
            _resizeWidth = width;
        }

        /// <summary>Gives the room beyond the columns' widths to the widest column.</summary>
        public void ExecuteWidestColumnRule()
        {
            if (_columnWidths.Length == 0)
            {
                return;
            }

            var extra = _resizeWidth - _columnWidths.Sum();
            if (extra <= 0)
            {
                return;
            }

            var widest = Array.IndexOf(_columnWidths, _columnWidths.Max());
            _columnWidths[widest] += extra;
        }

        /// <summary>
        /// Lets each parameter fill its cell (its column, or the columns it spans with the gutters
        /// between them), and each other spanning control its columns.
        /// </summary>
        public void UpdateActualSizeBasedOnSpan()
        {
            foreach (var control in AllControls)
            {
                if (control.ColumnSpan <= 1 && !(control.Child is ParameterView))
                {
                    continue;
                }

                var gutters = Math.Max(0, control.ColumnSpan - 1) * Gutter;
                var fieldWidth = CellWidth(control) - gutters - control.LabelWidth - control.UnitWidth - control.StatusIconWidth
                                 - (control.ControType == ControlTypes.Group ? 12 : 0);
                control.UpdateInputFieldWidth(fieldWidth);
            }
        }

        /// <summary>Pushes the widths onto the views.</summary>
        public void InvalidateWidth()
        {
            foreach (var control in AllControls.ToList())
            {
                control.InvalidateWidth();
            }
        }

        /// <summary>The control placed for child at the row and column, or null.</summary>
        public ControlInformation GetControl(object child, int rowNumber, int columnNumber)
        {
            return this.FirstOrDefault(r => r.RowNumber == rowNumber)?.Controls
                .FirstOrDefault(c => c.Child == child && c.ColumnNumber == columnNumber);
        }

        /// <summary>The left edge of a control's cell: the widths of the columns before it (without gutters); 0 for null.</summary>
        public double GetControlXPoint(ControlInformation control)
        {
            if (control == null)
            {
                return 0;
            }

            var x = 0.0;
            for (var column = 0; column < control.ColumnNumber && column < _columnWidths.Length; column++)
            {
                x += _columnWidths[column];
            }

            return x;
        }

        private IEnumerable<ControlInformation> SingleColumnControls(int column)
        {
            return AllControls.Where(c => c.ColumnNumber == column && c.ColumnSpan <= 1);
        }

        private IEnumerable<int> SpannedColumns(ControlInformation control)
        {
            var last = Math.Min(_columnWidths.Length, control.ColumnNumber + Math.Max(1, control.ColumnSpan));
            for (var column = control.ColumnNumber; column < last; column++)
            {
                yield return column;
            }
        }

        /// <summary>The width of the columns a control covers, with the gutters between them.</summary>
        private double CellWidth(ControlInformation control)
        {
            var columns = SpannedColumns(control).ToList();
            return columns.Sum(column => _columnWidths[column]) + Math.Max(0, columns.Count - 1) * Gutter;
        }
    }
}
