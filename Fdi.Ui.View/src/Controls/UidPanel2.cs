/*
 * Arranges children in columns within rows: each measure pass turns the child list into one layout
 * record per child (column, span, height units, row-start flag) and hands the records to PanelRows
 * to size columns. Measure and arrange walk those records, keeping a running bottom per column so
 * each item stacks below what occupies the columns it covers, while full-width items drop below
 * every column. Arrange reuses the records and column count stored by measure; under stretch
 * alignment a width mismatch makes it store the final width and request a new measure instead.
 * SuppressLayouting freezes both passes until its handle is disposed.
 */
using Fdi.Ui.View.LayoutViews;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fdi.Ui.View.Controls
{
    public class UidPanel2 : Panel
    {
        /// <summary>
        /// The default of 315 applies only until the constructor overwrites it with the settings'
        /// MinimumColumnWidth.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty2 = DependencyProperty.Register("ColumnWidth2", typeof(double), typeof(UidPanel2), new PropertyMetadata(315.0));

        /// <summary>
        /// Size of one height unit; HeightFromHeightUnits multiplies it by an item's unit count.
        /// </summary>
        public static readonly DependencyProperty HeightUnitProperty2 = DependencyProperty.Register("HeightUnit2", typeof(double), typeof(UidPanel2));

        /// <summary>
        /// When true, full-width items are measured and arranged two gutters narrower than the
        /// panel width.
        /// </summary>
        public static readonly DependencyProperty ShowGutterOnEdgesProperty2 = DependencyProperty.Register("ShowGutterOnEdges2", typeof(bool), typeof(UidPanel2), new PropertyMetadata(false));

        /// <summary>
        /// Horizontal spacing: the left offset of full-width items and, once per column index plus
        /// one, the extra offset added to a spanned item's x position.
        /// </summary>
        public static readonly DependencyProperty GutterProperty2 = DependencyProperty.Register("Gutter2", typeof(double), typeof(UidPanel2));

        /// <summary>
        /// Vertical gap added below every item, and also counted between the units inside
        /// HeightFromHeightUnits.
        /// </summary>
        public static readonly DependencyProperty GapBetweenColumnItemsProperty2 = DependencyProperty.Register("GapBetweenColumnItems2", typeof(double), typeof(UidPanel2));

        /// <summary>
        /// Added to the running height at each row break and once more to the column bottoms, so a
        /// new row starts two gaps below the running height.
        /// </summary>
        public static readonly DependencyProperty GapBetweenRowsProperty2 = DependencyProperty.Register("GapBetweenRows2", typeof(double), typeof(UidPanel2));

        public DependencyProperty ColumnCountProperty2 = ColumnCountPropertyKey2.DependencyProperty;

        /// <summary>
        /// Read-only; only the private ColumnCount2 setter writes it through this key.
        /// </summary>
        private static readonly DependencyPropertyKey ColumnCountPropertyKey2 = DependencyProperty.RegisterReadOnly("ColumnCount2", typeof(int), typeof(UidPanel2), new PropertyMetadata(0));

        /// <summary>
        /// Attached size class that picks a child's column span when the child gives no explicit
        /// column count; null there makes the child full width.
        /// </summary>
        public static readonly DependencyProperty UidWidthProperty2 = DependencyProperty.RegisterAttached("UidWidth2", typeof(UidSize?), typeof(UidPanel2), new PropertyMetadata(null));

        /// <summary>
        /// Attached size class converted to a whole number of height units; null leaves the height
        /// to the child's own desired height.
        /// </summary>
        public static readonly DependencyProperty UidHeightProperty2 = DependencyProperty.RegisterAttached("UidHeight2", typeof(UidSize?), typeof(UidPanel2), new PropertyMetadata(null));

        /// <summary>
        /// The four read-only attached edges record the rectangle of each column-spanning child
        /// during arrange; full-width children never get them written.
        /// </summary>
        private static readonly DependencyPropertyKey leftPropertyKey2 = DependencyProperty.RegisterAttachedReadOnly("Left2", typeof(double), typeof(UidPanel2), new PropertyMetadata(0.0));

        public static readonly DependencyProperty LeftProperty2 = leftPropertyKey2.DependencyProperty;

        private static readonly DependencyPropertyKey topPropertyKey2 = DependencyProperty.RegisterAttachedReadOnly("Top2", typeof(double), typeof(UidPanel2), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TopProperty2 = topPropertyKey2.DependencyProperty;

        private static readonly DependencyPropertyKey rightPropertyKey2 = DependencyProperty.RegisterAttachedReadOnly("Right2", typeof(double), typeof(UidPanel2), new PropertyMetadata(0.0));

        public static readonly DependencyProperty RightProperty2 = rightPropertyKey2.DependencyProperty;

        private static readonly DependencyPropertyKey bottomPropertyKey2 = DependencyProperty.RegisterAttachedReadOnly("Bottom2", typeof(double), typeof(UidPanel2), new PropertyMetadata(0.0));

        public static readonly DependencyProperty BottomProperty2 = bottomPropertyKey2.DependencyProperty;

        /// <summary>
        /// Supplies the initial spacing values, the canvas alignment tested in arrange and the
        /// gutter used when resizing rows.
        /// </summary>
        private readonly UidLayoutSettings _layoutSettings;

        /// <summary>
        /// One record per child, rebuilt on every unsuppressed measure and read again by arrange;
        /// null until the first measure, which makes arrange return early.
        /// </summary>
        private OptimizeRowAndColumnLayout[] _rowAndColumnLayouts;

        /// <summary>
        /// Column count from the same pass; it sizes the per-column bottom arrays, so every
        /// record's column plus span has to stay within it.
        /// </summary>
        private int _calculatedNumberOfColumns;

        /// <summary>
        /// Width handed from arrange to the next measure under stretch alignment; measure consumes
        /// it once and clears it.
        /// </summary>
        private double? _newDesiredWidth;

        /// <summary>
        /// Tolerance for deciding that the desired and final widths differ.
        /// </summary>
        private const double FloatCompareEpsilon = 1E-10;

        /// <summary>
        /// Set while a SuppressLayouting handle is live; both passes then return immediately.
        /// </summary>
        private bool _suppressLayouting;

        static UidPanel2()
        {
            // Points the default style key at this type so a style targeting UidPanel2 is picked
            // up as its default.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UidPanel2), new FrameworkPropertyMetadata(typeof(UidPanel2)));
        }

        public double ColumnWidth2
        {
            get
            {
                return (double)GetValue(ColumnWidthProperty2);
            }

            set
            {
                SetValue(ColumnWidthProperty2, value);
            }
        }

        public double HeightUnit2
        {
            get
            {
                return (double)GetValue(HeightUnitProperty2);
            }

            set
            {
                SetValue(HeightUnitProperty2, value);
            }
        }

        public bool ShowGutterOnEdges2
        {
            get
            {
                return (bool)GetValue(ShowGutterOnEdgesProperty2);
            }

            set
            {
                SetValue(ShowGutterOnEdgesProperty2, value);
            }
        }

        public double Gutter2
        {
            get
            {
                return (double)GetValue(GutterProperty2);
            }

            set
            {
                SetValue(GutterProperty2, value);
            }
        }

        public double GapBetweenColumnItems2
        {
            get
            {
                return (double)GetValue(GapBetweenColumnItemsProperty2);
            }

            set
            {
                SetValue(GapBetweenColumnItemsProperty2, value);
            }
        }

        public double GapBetweenRows2
        {
            get
            {
                return (double)GetValue(GapBetweenRowsProperty2);
            }

            set
            {
                SetValue(GapBetweenRowsProperty2, value);
            }
        }

        public int ColumnCount2
        {
            get
            {
                return (int)GetValue(ColumnCountPropertyKey2.DependencyProperty);
            }
            private set
            {
                // Comparing first means ColumnCountChanged fires only on a real change, not on
                // every measure that recomputes the same count.
                var oldValue = this.ColumnCount2;
                if (value == oldValue)
                    return;

                this.SetValue(ColumnCountPropertyKey2, value);
                // Copying the handler to a local keeps it from turning null between the check and
                // the call.
                var handler = this.ColumnCountChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ColumnCountChanged;

        public static void SetUidWidth(UIElement element, UidSize? value)
        {
            element.SetValue(UidWidthProperty2, value);
        }
        public static UidSize? GetUidWidth(UIElement element)
        {
            return (UidSize?)element.GetValue(UidWidthProperty2);
        }

        public static void SetUidHeight(UIElement element, UidSize? value)
        {
            element.SetValue(UidHeightProperty2, value);
        }
        public static UidSize? GetUidHeight(UIElement element)
        {
            return (UidSize?)element.GetValue(UidHeightProperty2);
        }

        private void SetLeft(UIElement element, double value)
        {
            element.SetValue(leftPropertyKey2, value);
        }
        /// <summary>
        /// Returns 0 until the child has been arranged as a column-spanning item.
        /// </summary>
        public static double GetLeft(UIElement element)
        {
            return (double)element.GetValue(LeftProperty2);
        }

        private static void SetTop(UIElement element, double value)
        {
            element.SetValue(topPropertyKey2, value);
        }
        public static double GetTop(UIElement element)
        {
            return (double)element.GetValue(TopProperty2);
        }

        private static void SetRight(UIElement element, double value)
        {
            element.SetValue(rightPropertyKey2, value);
        }
        public static double GetRight(UIElement element)
        {
            return (double)element.GetValue(RightProperty2);
        }

        private static void SetBottom(UIElement element, double value)
        {
            element.SetValue(bottomPropertyKey2, value);
        }
        public static double GetBottom(UIElement element)
        {
            return (double)element.GetValue(BottomProperty2);
        }
   
        /// <summary>
        /// Copies spacing from the settings into the dependency properties; PanelRows is created
        /// with the same settings object and holds the row and cell width state both passes read.
        /// </summary>
        public UidPanel2(UidLayoutSettings layoutSettings)
        {
            _layoutSettings = layoutSettings;
            // Top alignment keeps the panel at its measured height instead of stretching
            // vertically.
            VerticalAlignment = VerticalAlignment.Top;

            this.ColumnWidth2 = layoutSettings.MinimumColumnWidth;
            this.HeightUnit2 = layoutSettings.HeightUnit;
            this.Gutter2 = layoutSettings.Gutter;
            this.GapBetweenColumnItems2 = layoutSettings.GapBetweenColumnItems;
            this.GapBetweenRows2 = layoutSettings.GapBetweenRows;
            this.PanelRows = new RowInfoCollection(_layoutSettings);
        }

        /// <summary>
        /// Filled during CalculateRowAndColumnLayout; measure and arrange look up each spanned
        /// child's width and x position here.
        /// </summary>
        public RowInfoCollection PanelRows { get; private set; }

        /// <summary>
        /// Rebuilds the layout records, then simulates the stacking arrange will do to get the
        /// total height; the width is the larger of the offered width and the widest row, or just
        /// the widest row when the width is unbounded.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // While suppressed it returns the previous DesiredSize without touching the records.
            if (_suppressLayouting)
                return DesiredSize;

            // A width stored by arrange replaces the offered width once, so the stretched width
            // takes effect; clearing it keeps it from sticking to later passes.
            if (_newDesiredWidth != null)
            {
                availableSize.Width = _newDesiredWidth.Value;
                _newDesiredWidth = null;
            }


            // Has to run first, since it refreshes the records, the column count and the PanelRows
            // widths that the rest of measure and arrange read.
            CalculateRowAndColumnLayout(out _rowAndColumnLayouts, out _calculatedNumberOfColumns);
            this.ColumnCount2 = _calculatedNumberOfColumns;
            
            var maximumRowWidth = GetMaximumRowsWidth();
            // Example: offered 800 and widest row 950 give 950; an infinite offer also gives 950.
            var maximumWidth = double.IsPositiveInfinity(availableSize.Width) ? maximumRowWidth : Math.Max(availableSize.Width, maximumRowWidth);
            var totalHeight = 0.0;
            // One running bottom per column, all starting at 0.
            var bottomOfColumns = new double[_calculatedNumberOfColumns];

            

            for (var index = 0; index < _rowAndColumnLayouts.Length; index++)
            {
                var layout = _rowAndColumnLayouts[index];
                
                var child = layout.Child as UIElement;

                if (layout.IsRowBreak || index == 0)
                {
                    int cnumber = UidPanel2.CalculateColumnCountOfRow(_rowAndColumnLayouts, _calculatedNumberOfColumns, indexOfFirstItemInRow: index);
                }

                // Example: running height 200 and row gap 10 give a running height of 210 and
                // every column bottom at 220.
                if (layout.IsRowBreak)
                {
                    totalHeight += GapBetweenRows2;
                    SetBottomOfColumns(bottomOfColumns, 0, _calculatedNumberOfColumns, totalHeight + GapBetweenRows2);
                }

                // Breaks only shape the records; they take up no space of their own.
                if (layout.Child is UidBreak)
                {
                    continue;
                }


                if (child == null) continue;

                // Height units fix the measuring height; without them the child is measured with
                // unbounded height and reports its own.
                var notSpecifiedHeight = layout.HeightUnits != null ? this.HeightFromHeightUnits(layout.HeightUnits.Value) : double.PositiveInfinity;
                double availableWidth = 0;

                // GutterOnEdge means there is width to the left & right of the columns
                
                if (layout.ColumnSpan == null)
                {
                    // Full-width item: measured across the whole width less two gutters when edge
                    // gutters are on, e.g. 950 - 2 * 10 = 930.
                    availableWidth = maximumWidth - (ShowGutterOnEdges2 ? 2 * Gutter2 : 0);
                    child.Measure(new Size(availableWidth, notSpecifiedHeight));

                    // Its top is the lowest bottom of all columns, so it sits under every earlier
                    // item, and all columns then end below it.
                    var top = UidPanel2.MaxBottomOfColumns(bottomOfColumns, 0, _calculatedNumberOfColumns);

                    var childDesiredHeight = child.DesiredSize.Height;
                    // Plain assignment is enough because no column bottom lies above the running
                    // height's lowest point, so the new value is never smaller.
                    totalHeight = top + childDesiredHeight + GapBetweenColumnItems2;

                    SetBottomOfColumns(bottomOfColumns, 0, _calculatedNumberOfColumns, top + childDesiredHeight + GapBetweenColumnItems2);
                   
                }
                else
                {
                    // Spanned item: its width comes from the cell PanelRows computed for this
                    // child, row and column; with no cell found it is measured at width 0.
                    int numberOfColumns = layout.ColumnSpan.Value;

                    var controlInforamtion = PanelRows.GetControl(layout.Child, layout.RowNumber, layout.ColumnNumber);

                    if(controlInforamtion != null)
                    {
                       availableWidth = controlInforamtion.TotalWidth;
                    }
                    
                    var size = new Size(availableWidth, notSpecifiedHeight);

                    child.Measure(size);

                    int startForLayout = layout.ColumnNumber;
                    // Its top is the lowest bottom among only the columns it covers, so items in
                    // other columns can sit beside it.
                    var top = UidPanel2.MaxBottomOfColumns(bottomOfColumns, startForLayout, numberOfColumns);
                    // Fixed height units win over the desired size for stacking, even when the
                    // child wants more.
                    var heightOfChild = layout.HeightUnits != null ? this.HeightFromHeightUnits(layout.HeightUnits.Value) : child.DesiredSize.Height;
                    // The running height keeps the deepest column seen, since spanned items in
                    // different columns end at different depths.
                    if (totalHeight < top + heightOfChild + GapBetweenColumnItems2)
                    {
                        totalHeight = top + heightOfChild + GapBetweenColumnItems2;
                    }

                    // Example: covered bottoms 40 and 70, a 100-high child and gap 8 put the child
                    // at 70 and both bottoms at 178.
                    SetBottomOfColumns(bottomOfColumns, startForLayout, numberOfColumns, top + heightOfChild + GapBetweenColumnItems2);
                }

            }

            var result = new Size(maximumWidth, totalHeight);
            return result;
        }

        /// <summary>
        /// Widest row in PanelRows, or 0 when there are no rows; both passes use it as a floor for
        /// the panel width.
        /// </summary>
        internal double GetMaximumRowsWidth()
        {
            if (PanelRows.Count() <= 0)
            {
                return 0;
            }
            double maxWidth = PanelRows.Max(r => r.Width);

            return maxWidth;
        }


        /// <summary>
        /// Counts the gaps between stacked units, so a multi-unit item lines up with the same
        /// number of single-unit items stacked with gaps. Example: 3 units, unit 20, gap 5 give 3 *
        /// 20 + 2 * 5 = 70; 0 units give 0.
        /// </summary>
        private double HeightFromHeightUnits(int heightUnits)
        {
            if (heightUnits == 0)
                return 0.0;

            return heightUnits * this.HeightUnit2 + (heightUnits - 1) * GapBetweenColumnItems2;
        }

        /// <summary>
        /// Repeats measure's stacking walk over the stored records and places each child; it does
        /// not re-measure children, so it relies on DesiredSize and PanelRows from the last
        /// measure.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_suppressLayouting)
                return finalSize;

            // Nothing to place before the first measure has built the records.
            if (_rowAndColumnLayouts == null)
                return finalSize;

            if (this.ColumnCount2 <= 0 || this._calculatedNumberOfColumns <= 0)
                return finalSize;
#pragma warning disable 182
            // Under stretch alignment a final width that differs from the measured width triggers
            // another measure at that width; this pass places nothing, and the following arrange,
            // with matching widths, does.
            if (Math.Abs(this.DesiredSize.Width - finalSize.Width) > FloatCompareEpsilon && _layoutSettings.CanvasAlignment == System.Windows.HorizontalAlignment.Stretch)
            {
                _newDesiredWidth = finalSize.Width;

                this.InvalidateMeasure();
                return finalSize;
            }
#pragma warning restore 182

            var maximumRowWidth = GetMaximumRowsWidth();
            // Never narrower than the widest row, as in measure.
            var width = Math.Max(finalSize.Width, maximumRowWidth); 

            var totalHeight = 0.0;
            var bottomOfColumns = new double[_calculatedNumberOfColumns];

            for (var index = 0; index < _rowAndColumnLayouts.Length; index++)
            {
                var layout = _rowAndColumnLayouts[index];

                if (layout.IsRowBreak || index == 0)
                {
                    int cnumber = UidPanel2.CalculateColumnCountOfRow(_rowAndColumnLayouts, _calculatedNumberOfColumns, indexOfFirstItemInRow: index);
                }

                if (layout.IsRowBreak)
                {
                    totalHeight += GapBetweenRows2;
                    // Same row-break spacing as measure, so positions here match the height
                    // measure reported.
                    UidPanel2.SetBottomOfColumns(bottomOfColumns, 0, this.ColumnCount2, totalHeight + GapBetweenRows2);
                    
                }

                if (layout.Child is UidBreak)
                {
                    continue;
                }

                var child = layout.Child as UIElement;

                if (child == null) continue;

                // GutterOnEdge means there is width to the left & right of the columns
                if (layout.ColumnSpan == null)
                {
                    // Full-width items start at x = Gutter2 whether or not edge gutters are on;
                    // only their width depends on that setting.
                    var availableWidth = width - (ShowGutterOnEdges2 ? 2 * Gutter2 : 0);
                    var top = UidPanel2.MaxBottomOfColumns(bottomOfColumns, 0, this.ColumnCount2);
                    var childDesiredHeight = child.DesiredSize.Height;
                    totalHeight = top + childDesiredHeight + GapBetweenColumnItems2;
                    UidPanel2.SetBottomOfColumns(bottomOfColumns, 0, this.ColumnCount2, top + childDesiredHeight + GapBetweenColumnItems2);
                    child.Arrange(new Rect((Gutter2), top, availableWidth, childDesiredHeight));
                }
                else
                {
                    int numberOfColumns = layout.ColumnSpan.Value;
                    int startForLayout = layout.ColumnNumber;

                    var top = UidPanel2.MaxBottomOfColumns(bottomOfColumns, startForLayout, numberOfColumns);
                    var heightOfChild = layout.HeightUnits != null ? this.HeightFromHeightUnits(layout.HeightUnits.Value) : child.DesiredSize.Height;
                    if (totalHeight < top + heightOfChild + GapBetweenColumnItems2)
                    {
                        totalHeight = top + heightOfChild + GapBetweenColumnItems2;
                    }

                    UidPanel2.SetBottomOfColumns(bottomOfColumns, startForLayout, numberOfColumns, top + heightOfChild + GapBetweenColumnItems2);

                    double widthForCell = 0.00;
                    var cellInformationOfcontrol = PanelRows.GetControl(layout.Child, layout.RowNumber, layout.ColumnNumber);

                    // The cell's offset from PanelRows plus one gutter for each column up to and
                    // including this one. Example: offset 300, column 1, gutter 10 give 300 + 2 *
                    // 10 = 320.
                    double startX = PanelRows.GetControlXPoint(cellInformationOfcontrol) + ((layout.ColumnNumber + 1) * Gutter2);
                    
                    // A missing cell leaves the width at 0.
                    if (cellInformationOfcontrol != null)
                    {
                        widthForCell = cellInformationOfcontrol.TotalWidth;
                    }

                    // The rectangle is also stored in the read-only attached edge properties
                    // before the child is arranged.
                    var rectToUse = new Rect(startX, top, widthForCell, heightOfChild);
                    SetLeft(child, rectToUse.Left);
                    SetTop(child, rectToUse.Top);
                    SetRight(child, rectToUse.Right);
                    SetBottom(child, rectToUse.Bottom);
                    child.Arrange(rectToUse);
                }
            }

            var result = new Size(width, totalHeight);
            return result;
        }

        /// <summary>
        /// Scans from the given record to the next row break and returns the furthest column end in
        /// that row, at least 1: a column break ends one past its column, a spanned item at column
        /// plus span, a full-width item at the panel's full column count. Example: span 2 at column
        /// 0, then a column break at column 1, gives 2.
        /// </summary>
        private static int CalculateColumnCountOfRow(OptimizeRowAndColumnLayout[] rowAndColumnLayouts, int maximumAvailableColumns, int indexOfFirstItemInRow)
        {
            var columnsCountForRow = 1;
            var i = indexOfFirstItemInRow;
            for (; i < rowAndColumnLayouts.Length; i++)
            {
                var rawLayout = rowAndColumnLayouts[i];
                if (rawLayout.IsRowBreak)
                {
                    // The starting record may itself be a row break; only a later one ends the
                    // row.
                    if (i != indexOfFirstItemInRow)
                        break;

                    // A starting UidBreak row break adds no column end.
                    if (rawLayout.Child is UidBreak)
                        continue;
                }

                var columnNumberOfEndFor = rawLayout.IsColumnBreak ? rawLayout.ColumnNumber + 1 : (rawLayout.ColumnSpan != null ? rawLayout.ColumnNumber + rawLayout.ColumnSpan.GetValueOrDefault() : maximumAvailableColumns);

                if (columnNumberOfEndFor > columnsCountForRow)
                    columnsCountForRow = columnNumberOfEndFor;
            }

            return columnsCountForRow;
        }

        /// <summary>
        /// Sets columns first through first + span - 1 to the new bottom; callers must keep that
        /// range inside the array, and a span of 0 changes nothing.
        /// </summary>
        private static void SetBottomOfColumns(double[] bottomOfColumns, int first, int span, double newValue)
        {
            var lastIndexOfBottomOfColumns = first + span - 1;
            for (var i = first; i <= lastIndexOfBottomOfColumns; i++)
                bottomOfColumns[i] = newValue;
        }

        /// <summary>
        /// Lowest point, meaning the largest bottom, in the covered columns; 0 for an empty range
        /// or untouched columns.
        /// </summary>
        private static double MaxBottomOfColumns(double[] bottomOfColumns, int first, int span)
        {
            var lastIndexOfBottomOfColumns = first + span - 1;
            var max = 0.0;
            for (var i = first; i <= lastIndexOfBottomOfColumns; i++)
            {
                var candidate = bottomOfColumns[i];
                if (candidate > max)
                    max = candidate;
            }

            return max;
        }

        /// <summary>
        /// Walks the children once, giving each exactly one record so the array is full; only
        /// column breaks advance the current column, so consecutive spanned items stack in the same
        /// column. The column count is the largest column plus span, or break column plus one, seen
        /// anywhere, and at least 1. Afterwards PanelRows recomputes widths from the records and
        /// enclosing panels are invalidated.
        /// </summary>
        private void CalculateRowAndColumnLayout(out OptimizeRowAndColumnLayout[] layouts, out int numberOfColumns)
        {
            layouts = new OptimizeRowAndColumnLayout[Children.Count];
            numberOfColumns = 1;
            var numberOfColumnForRow = 0;
            int rowNumber = 0;
            var itemOffset = 0;
            var columnBreaked = false;
            foreach (var child in Children)
            {
                // Remembers whether the previous child was full width, so the next record is
                // flagged as starting a row.
                var columnBreakedBeforeLastItem = columnBreaked;
                columnBreaked = false;
                var rawBreak = child as UidBreak;
                if (rawBreak != null)
                {
                    // Row break: column 0, zero height units, flagged as a row break; counting
                    // restarts under a new row number.
                    if (rawBreak.Type == BreakType.RowBreak)
                    {
                        layouts[itemOffset++] = new OptimizeRowAndColumnLayout(child, heightUnits: 0, columnNumber: 0, columnSpan: null, isRowBreak: true, isColumnBreak: false, rownumber: rowNumber);
                        numberOfColumnForRow = 0;
                        rowNumber++;
                    }
                    else
                    {
                        
                        // Column break: moves to the next column and records that column, raising
                        // the count to at least that column plus one. Example: two column breaks
                        // in a row give columns 1 and 2 and a count of at least 3.
                        numberOfColumnForRow++;
                        layouts[itemOffset++] = new OptimizeRowAndColumnLayout(child, heightUnits: 0, columnNumber: numberOfColumnForRow, columnSpan: null, isRowBreak: columnBreakedBeforeLastItem, isColumnBreak: true, rownumber: rowNumber);
                        
                        if (numberOfColumns < numberOfColumnForRow + 1)
                            numberOfColumns = numberOfColumnForRow + 1;

                        if (columnBreaked)
                        {
                            numberOfColumnForRow = 0;
                        }
                    }
                }
                else
                {
                    var child2 = child as UIElement;

                    if (child2 == null)
                    {
                        layouts[itemOffset++] = new OptimizeRowAndColumnLayout(child, null, numberOfColumnForRow, null, false, false, rowNumber);
                        continue;
                    }

                    var height = GetUidHeight(child2);
                    // The height class becomes a unit count, e.g. MEDIUM gives 8 units.
                    var heightInHeightUnits = height.HasValue ? (int?)NumberOfHeightUnitsForEddHeight(height.Value) : null;
                    int? span = null;
                    var spansRow = false;
                    var integratedLayout = child2 as IIntegratedUidLayout;
                    // An explicit column count takes priority over the attached width and is
                    // clamped to at least 1, so 0 or -2 becomes 1.
                    if (integratedLayout != null)
                    {
                        var explicitSpan = integratedLayout.ColumnCount;
                        if (explicitSpan != null)
                            span = Math.Max(1, explicitSpan.Value);

                        spansRow = integratedLayout.SpanRow;
                    }

                    if (span == null)
                    {
                        var width = GetUidWidth(child2);
                        if (width != null)
                            span = ColumnSpanForEddWidth(width.Value);
                    }

                    // No span, or a request to span the row, makes a full-width record: flagged as
                    // a row start, span null, and the column counter resets.
                    if (span == null || spansRow)
                    {
                        layouts[itemOffset++] = new OptimizeRowAndColumnLayout(child, heightInHeightUnits, numberOfColumnForRow, null, true,false,rowNumber);
                        numberOfColumnForRow = 0;
                        columnBreaked = true;
                    }
                    else
                        layouts[itemOffset++] = new OptimizeRowAndColumnLayout(child, heightInHeightUnits, numberOfColumnForRow, span, columnBreakedBeforeLastItem, false, rowNumber);

                    // Uses the counter after any reset, so a row-spanning item that has a span
                    // counts from column 0; otherwise e.g. column 2 with span 3 raises the count
                    // to at least 5.
                    if (span != null && numberOfColumns < numberOfColumnForRow + span.Value)
                        numberOfColumns = numberOfColumnForRow + span.Value;
                }
            }

            // Errors from the width pass are caught and traced through the view model when the
            // DataContext provides one; otherwise nothing is reported and layout goes on with the
            // records already built.
            try
            {
                if (layouts.Count() > 0)
                {
                    if (this.Parent is StackPanel stackPanel && stackPanel.Parent is UidLayoutView layoutView)
                    {
                        // Reference width is the larger of 80% of the primary screen width and 90%
                        // of the layout view's width; e.g. screen 1920 and view 2000 give
                        // max(1536, 1800) = 1800.
                        PanelRows.ActualScreenWidth = Math.Max(SystemParameters.PrimaryScreenWidth * 0.8, layoutView.ActualWidth * 0.9);
                        PanelRows.UpdateDefaultSize(layouts, layoutView.IsAlreadyRendered);
                    }
                    else
                    {
                        PanelRows.UpdateDefaultSize(layouts, false);
                    }
                    PanelRows.UpdateMaxColumnWidth();
                    PanelRows.UpdateActualSize();

                    if (this.Parent is StackPanel parentStackPanel && parentStackPanel.Parent is UidLayoutView uidLayout)
                    {
                        // When the layout view is wider than this panel, rows are resized to this
                        // panel's width less the view's scrollable width and one gutter per column
                        // plus one. Example: width 1000, scrollable 0, 3 columns, gutter 10 give
                        // 1000 - 40 = 960.
                        if (uidLayout.ActualWidth > this.ActualWidth && PanelRows.CanUpdateActualResizeWidth())
                        {
                            var ws = this.ActualWidth - uidLayout.ScrollableWidth;
                            //calculating total horizontal spacing allocated for gutter
                            PanelRows.UpdateResizeWidth(ws - (((this._calculatedNumberOfColumns + 1) * _layoutSettings.Gutter)));
                            PanelRows.ExecuteWidestColumnRule();
                            PanelRows.UpdateActualSizeBasedOnSpan();
                        }
                    }

                    // For a panel in a GroupView inside another UidPanel2 that is not hosted
                    // directly by a PageView, the outer panel is invalidated and, when it has no
                    // empty column, its sizes are recomputed by span.
                    if (this.Parent is GroupView groupView && groupView.Parent is UidPanel2 pPanel && (!(pPanel.Parent is PageView)))
                    {
                        pPanel.InvalidateMeasure();
                        if (!pPanel.PanelRows.IsEmptyColumnExist)
                        {
                            pPanel.PanelRows.UpdateActualSizeBasedOnSpan();
                        }
                    }

                    // Any panel in a GroupView inside another UidPanel2 invalidates both the outer
                    // panel and itself.
                    if (this.Parent is GroupView grView && grView.Parent is UidPanel2 pPanel2)
                    {
                        pPanel2.InvalidateMeasure();
                        this.InvalidateMeasure();
                    }

                    PanelRows.InvalidateWidth();
                }
            }
            catch (Exception ex)
            {
                if (DataContext is ViewModel.IViewModelBase viewModel)
                {
                    viewModel.Trace(Frame.TraceEventTypes.Error, "UidPanel2 :: CalculateRowAndColumnLayout : {0}", ex.ToString());
                }
            }
        }

        private UidLayoutView GetUidLayoutView(FrameworkElement fElement)
        {
            if (fElement.Parent is UidLayoutView)
            {
                return fElement.Parent as UidLayoutView;
            }
            else
            {
                return GetUidLayoutView(fElement.Parent as FrameworkElement);
            }            
        }

        /// <summary>
        /// Maps the width size class to a column span; classes not listed fall back to 1.
        /// </summary>
        private static int ColumnSpanForEddWidth(UidSize width)
        {
            switch (width)
            {
                case UidSize.XXX_SMALLL:
                case UidSize.XX_SMALL:
                case UidSize.X_SMALL:
                    return 1;
                case UidSize.SMALL:
                    return 2;
                case UidSize.MEDIUM:
                    return 3;
                case UidSize.LARGE:
                    return 4;
                case UidSize.X_LARGE:
                case UidSize.XX_LARGE:
                    return 5;
            }

            return 1;
        }

        /// <summary>
        /// Maps the height size class to a height-unit count; classes not listed fall back to 1.
        /// </summary>
        private static int NumberOfHeightUnitsForEddHeight(UidSize height)
        {
            switch (height)
            {
                case UidSize.XXX_SMALLL:
                    return 1;
                case UidSize.XX_SMALL:
                    return 3;
                case UidSize.X_SMALL:
                    return 5;
                case UidSize.SMALL:
                    return 7;
                case UidSize.MEDIUM:
                    return 8;
                case UidSize.LARGE:
                    return 9;
                case UidSize.X_LARGE:
                    return 11;
                case UidSize.XX_LARGE:
                    return 13;
            }

            return 1;
        }

        /// <summary>
        /// Turns off measure and arrange until the returned handle is disposed, which then
        /// invalidates measure to catch up. The flag is one shared bool, not a count, so disposing
        /// any handle re-enables layout.
        /// </summary>
        internal IDisposable SuppressLayouting()
        {
            _suppressLayouting = true;
            return new DisposableContext(() =>
            {
                _suppressLayouting = false;
                this.InvalidateMeasure();
            });
        }

        /// <summary>
        /// Runs its action on the first Dispose only; later calls do nothing.
        /// </summary>
        private class DisposableContext : IDisposable
        {
            public DisposableContext(Action disposeAction)
            {
                _disposeAction = disposeAction;
                _disposed = false;
            }

            public void Dispose()
            {
                if (_disposed)
                    return;

                _disposed = true;
                _disposeAction();
            }

            private readonly Action _disposeAction;
            private bool _disposed;
        }
    }

    /// <summary>
    /// Immutable per-child record. ColumnSpan null marks a full-width item, a break or a
    /// non-element; IsRowBreak is set on row breaks, full-width items and the item right after a
    /// full-width item; HeightUnits is 0 for breaks and null when no height class is set.
    /// </summary>
    internal struct OptimizeRowAndColumnLayout
    {
        public OptimizeRowAndColumnLayout(object child, int? heightUnits, int columnNumber, int? columnSpan, bool isRowBreak, bool isColumnBreak, int rownumber)
        {
            _child = child;
            _heightUnits = heightUnits;
            _columnNumber = columnNumber;
            _columnSpan = columnSpan;
            _isRowBreak = isRowBreak;
            _isColumnBreak = isColumnBreak;
            _rownumber = rownumber;
        }

        public object Child
        {
            get { return _child; }
        }

        public int? HeightUnits
        {
            get { return _heightUnits; }
        }

        /// <summary>
        /// Column the record starts in; for a column break it is the column being opened.
        /// </summary>
        public int ColumnNumber
        {
            get { return _columnNumber; }
        }

        public int? ColumnSpan
        {
            get { return _columnSpan; }
        }

        public bool IsRowBreak
        {
            get { return _isRowBreak; }
        }

        public bool IsColumnBreak
        {
            get { return _isColumnBreak; }
        }
        /// <summary>
        /// Row index, raised at each row break, used with the column to look up the child's cell in
        /// PanelRows.
        /// </summary>
        public int RowNumber
        {
            get { return _rownumber; }
        }
        private readonly object _child;
        private readonly int? _heightUnits;
        private readonly int _columnNumber;
        private readonly int? _columnSpan;
        private readonly bool _isRowBreak;
        private readonly bool _isColumnBreak;
        private readonly int _rownumber;
    }
}
