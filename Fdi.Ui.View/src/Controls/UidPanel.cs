/*
 * Lays out children on a grid of equal-width columns. Each child's attached UidWidth and
 * UidHeight, or an IIntegratedUidLayout column count, set how many columns and height units it
 * takes. UidBreak children move the flow to the next column or start a new row. Both layout passes
 * first turn the children into a RowAndColumnLayout array through CalculateRowAndColumnLayout.
 * They then walk it while tracking the bottom edge of every column, so an item starts below the
 * lowest of the columns it spans. Measure stores that array and the column count for Arrange,
 * which spreads spare width as equal margins beside each column of a row.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Fdi.Ui.View.ContentViews;

namespace Fdi.Ui.View.Controls
{
    /// <summary>
    /// An UidPanel can be used for linear flow underpinned by a grid - grids
    /// within grids!
    /// </summary>
    public class UidPanel : Panel
    {
        /// <summary>
        /// Minimum width of one column; the constructor replaces the 315 default with the settings'
        /// minimum column width.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register("ColumnWidth", typeof(double), typeof(UidPanel), new PropertyMetadata(315.0));
        /// <summary>
        /// Column limit used when placing breaks: a column UidBreak that would reach it becomes a
        /// row break, so with the default of 0 every column break becomes a row break.
        /// </summary>
        public static readonly DependencyProperty MaxColumnsProperty = DependencyProperty.Register("MaxColumns", typeof(int), typeof(UidPanel), new PropertyMetadata(0));
        /// <summary>
        /// Height of one height unit, used by HeightFromHeightUnits; this and the gap and gutter
        /// properties registered without metadata default to 0 until the constructor copies the
        /// settings values.
        /// </summary>
        public static readonly DependencyProperty HeightUnitProperty = DependencyProperty.Register("HeightUnit", typeof(double), typeof(UidPanel));

        /// <summary>
        /// When true, gutters also sit before the first and after the last column, and the group
        /// frame's horizontal space is added to the panel width.
        /// </summary>
        public static readonly DependencyProperty ShowGutterOnEdgesProperty = DependencyProperty.Register("ShowGutterOnEdges", typeof(bool), typeof(UidPanel), new PropertyMetadata(false));
        public static readonly DependencyProperty GutterProperty = DependencyProperty.Register("Gutter", typeof(double), typeof(UidPanel));
        public static readonly DependencyProperty GapBetweenColumnItemsProperty = DependencyProperty.Register("GapBetweenColumnItems", typeof(double), typeof(UidPanel));
        public static readonly DependencyProperty GapBetweenRowsProperty = DependencyProperty.Register("GapBetweenRows", typeof(double), typeof(UidPanel));

        /// <summary>
        /// Besides seeding the properties, the settings supply HorizontalSpaceOfGroupFrame and
        /// CanvasAlignment, which are read on every layout pass.
        /// </summary>
        private readonly UidLayoutSettings _layoutSettings;

        /// <summary>
        /// Gets the actual number of columns that will be laid out to.
        /// If this count cannot be fully satisfied then the size that this
        /// panel calculates will grow.  If it can be satified, or space
        /// is available then the size will shrink.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return (int)GetValue(ColumnCountPropertyKey.DependencyProperty);
            }
            private set
            {               
                // Only a real change writes the read-only value and raises ColumnCountChanged, so
                // a measure that recomputes the same count raises no event.
                int currentColumnCount = ColumnCount;
                // If the value of the ColumnCount has changed, invoke
                // an event.
                if (value != currentColumnCount)
                {
                    SetValue(ColumnCountPropertyKey, value);
                    if (ColumnCountChanged != null)
                    {
                        ColumnCountChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Read-only registration: only code holding this key, here the private setter, can change
        /// ColumnCount, and the getter returns the default of 1 until a measure sets it.
        /// </summary>
        private static readonly DependencyPropertyKey ColumnCountPropertyKey = DependencyProperty.RegisterReadOnly("ColumnCount", typeof(int), typeof(UidPanel), new PropertyMetadata(1));

        public static DependencyProperty ColumnCountProperty = ColumnCountPropertyKey.DependencyProperty;
        /// <summary>
        /// UidWidth becomes a column span via ColumnSpanForEddWidth and UidHeight a fixed height in
        /// units via NumberOfHeightUnitsForEddHeight; a null width means the child takes a full
        /// row, a null height that its own desired height is used.
        /// </summary>
        public static readonly DependencyProperty UidWidthProperty = DependencyProperty.RegisterAttached("UidWidth", typeof(UidSize?), typeof(UidPanel), new PropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty UidHeightProperty = DependencyProperty.RegisterAttached("UidHeight", typeof(UidSize?), typeof(UidPanel), new PropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// Read-only attached edges of a child's arranged rectangle; ArrangeOverride writes them
        /// only for children that span columns, not for full-row children.
        /// </summary>
        private static readonly DependencyPropertyKey leftPropertyKey        = DependencyProperty.RegisterAttachedReadOnly("Left", typeof(double), typeof(UidPanel), new PropertyMetadata(0.0));
        public static readonly DependencyProperty LeftProperty        = leftPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey topPropertyKey        = DependencyProperty.RegisterAttachedReadOnly("Top", typeof(double), typeof(UidPanel), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty        = topPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey rightPropertyKey        = DependencyProperty.RegisterAttachedReadOnly("Right", typeof(double), typeof(UidPanel), new PropertyMetadata(0.0));
        public static readonly DependencyProperty RightProperty        = rightPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey bottomPropertyKey        = DependencyProperty.RegisterAttachedReadOnly("Bottom", typeof(double), typeof(UidPanel), new PropertyMetadata(0.0));
        public static readonly DependencyProperty BottomProperty        = bottomPropertyKey.DependencyProperty;

        /// <summary>
        /// Built by MeasureOverride and reused by ArrangeOverride, which returns early while it is
        /// still null.
        /// </summary>
        private RowAndColumnLayout[] _rowAndColumnLayouts;
        /// <summary>
        /// Column count from the last measure; it sizes the per-column bottom arrays in both
        /// passes.
        /// </summary>
        private int _calculatedNumberOfColumns;
        /// <summary>
        /// Width passed from ArrangeOverride to the next MeasureOverride, used once and then
        /// cleared.
        /// </summary>
        private double? _newDesiredWidth;
        private const double FloatCompareEpsilon = 0.0000000001;
        private bool _suppressLayouting;

        public event EventHandler ColumnCountChanged;

        static UidPanel()
        {
            // Makes the panel look up theme styles keyed by UidPanel instead of by its base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UidPanel), new FrameworkPropertyMetadata(typeof(UidPanel)));
        }

        public UidPanel(UidLayoutSettings layoutSettings)
        {
            // Seeds the sizing properties from the settings; ShowGutterOnEdges is not among them
            // and keeps its default of false.
            _layoutSettings = layoutSettings;
            // Top alignment keeps the panel at its measured height instead of stretching to the
            // parent's height.
            VerticalAlignment = VerticalAlignment.Top;

            ColumnWidth = layoutSettings.MinimumColumnWidth;
            HeightUnit = layoutSettings.HeightUnit;
            MaxColumns = layoutSettings.MaximumColumnCount;
            Gutter = layoutSettings.Gutter;
            GapBetweenColumnItems = layoutSettings.GapBetweenColumnItems;
            GapBetweenRows = layoutSettings.GapBetweenRows;
        }
        #region CLR Properties
        public double ColumnWidth
        {
            get
            {
                return (double)GetValue(ColumnWidthProperty);
            }
            set
            {
                SetValue(ColumnWidthProperty, value);
            }
        }

        public int MaxColumns
        {
            get
            {
                return (int)GetValue(MaxColumnsProperty);
            }
            set
            {
                SetValue(MaxColumnsProperty, value);
            }
        }
        public double HeightUnit
        {
            get
            {
                return (double)GetValue(HeightUnitProperty);
            }
            set
            {
                SetValue(HeightUnitProperty, value);
            }
        }

        public bool ShowGutterOnEdges
        {
            get
            {
                return (bool)GetValue(ShowGutterOnEdgesProperty);
            }
            set
            {
                SetValue(ShowGutterOnEdgesProperty, value);
            }
        }

        public double Gutter
        {
            get
            {
                return (double)GetValue(GutterProperty);
            }
            set
            {
                SetValue(GutterProperty, value);
            }
        }

        public double GapBetweenColumnItems
        {
            get
            {
                return (double)GetValue(GapBetweenColumnItemsProperty);
            }
            set
            {
                SetValue(GapBetweenColumnItemsProperty, value);
            }
        }

        public double GapBetweenRows
        {
            get
            {
                return (double)GetValue(GapBetweenRowsProperty);
            }
            set
            {
                SetValue(GapBetweenRowsProperty, value);
            }
        }
        #endregion

        public static void SetUidWidth(UIElement element, UidSize? value)
        {
            element.SetValue(UidWidthProperty, value);
        }

        public static UidSize? GetUidWidth(UIElement element)
        {
            return (UidSize?)element.GetValue(UidWidthProperty);
        }

        public static void SetUidHeight(UIElement element, UidSize? value)
        {
            element.SetValue(UidHeightProperty, value);
        }

        public static UidSize? GetUidHeight(UIElement element)
        {
            return (UidSize?)element.GetValue(UidHeightProperty);
        }       

        // LeftProperty
        private static void SetLeft(UIElement element, double value)
        {
            element.SetValue(leftPropertyKey, value);
        }

        public static double GetLeft(UIElement element)
        {
            return (double)element.GetValue(LeftProperty);
        }

        // TopProperty
        private static void SetTop(UIElement element, double value)
        {
            element.SetValue(topPropertyKey, value);
        }

        public static double GetTop(UIElement element)
        {
            return (double)element.GetValue(TopProperty);
        }

        // RightProperty
        private static void SetRight(UIElement element, double value)
        {
            element.SetValue(rightPropertyKey, value);
        }

        public static double GetRight(UIElement element)
        {
            return (double)element.GetValue(RightProperty);
        }

        // BottomProperty
        private static void SetBottom(UIElement element, double value)
        {
            element.SetValue(bottomPropertyKey, value);
        }

        public static double GetBottom(UIElement element)
        {
            return (double)element.GetValue(BottomProperty);
        }
        
        public int CaculateColumnCount()
        {
            // Runs the placement step without storing anything, so it reports the column count the
            // current children need without updating ColumnCount or raising ColumnCountChanged.
            CalculateRowAndColumnLayout(out _, out var calculatedColumnCount);
            return calculatedColumnCount;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // While suppressed, the previous desired size is returned and no child is measured.
            if (_suppressLayouting) return DesiredSize;
            // If we have a new value in the _newDesiredWidth field then this means that we
            // previously needed to add a vertical scrollbar - which shortened the width by the
            // width of the scrollbar and we need to put the columns back to their proper size.
            if (_newDesiredWidth != null)
            {
                availableSize.Width = _newDesiredWidth.Value;
                _newDesiredWidth = null;
            }

            // Rebuilt on every measure from the current children, so added, removed or resized
            // children take effect at the next measure.
            CalculateRowAndColumnLayout(out _rowAndColumnLayouts, out _calculatedNumberOfColumns);

            // Set the ColumnCount property without causing a layout cycle
            this.ColumnCount = _calculatedNumberOfColumns;

            double horizontalSpaceOfGroupFrame = ShowGutterOnEdges ? _layoutSettings.HorizontalSpaceOfGroupFrame : 0;
            int numberOfGutters = ShowGutterOnEdges ? ColumnCount + 1 : ColumnCount - 1;
            // Example: 3 columns of 315 with Gutter 10 and no edge gutters give 945 + 2 × 10 =
            // 965; with edge gutters there are 4 gutters plus the group frame space.
            double minimumWidth = ColumnCount * ColumnWidth + numberOfGutters * Gutter + horizontalSpaceOfGroupFrame;
            // An unbounded width collapses to the minimum; otherwise the panel fills the available
            // width but never shrinks below the minimum.
            double panelWidth = double.IsPositiveInfinity(availableSize.Width) ? minimumWidth : Math.Max(availableSize.Width, minimumWidth);                
            double currentY = 0;
            double extraHorizontalMarginPerItem = 0;        // Used for rows that have less than MaxColumn items in them

            // Holds, per column, the Y just below the lowest item placed in it so far; each item
            // starts at the largest value among the columns it covers.
            var bottomOfColumns = new double[_calculatedNumberOfColumns];
            for (int i = 0; i < _rowAndColumnLayouts.Length; i++)
            {
                RowAndColumnLayout layout = _rowAndColumnLayouts[i];

                // Now calculate the extra space per child - to be used to measure the children
                if (layout.IsRowBreak || i == 0)
                {
                    // Recomputed at each row start from that row's own column count, so a row with
                    // fewer columns than the panel gets wider margins.
                    int columnCount = CalculateColumnCountOfRow(_rowAndColumnLayouts, _calculatedNumberOfColumns, i);
                    int numberOfExtraMargins = columnCount * 2;
                    int numberOfGaps = ShowGutterOnEdges ? columnCount + 1 : columnCount - 1;
                    double totalColumnWidth = columnCount * ColumnWidth;
                    double gapTotal = numberOfGaps * Gutter;

                    // Example: panelWidth 1200, a 3-column row, ColumnWidth 315, Gutter 10, no
                    // edge gutters give (1200 − 945 − 20) / 6 ≈ 39.17 on each side of every
                    // column; unlike ArrangeOverride this is not clamped at 0.
                    extraHorizontalMarginPerItem = (panelWidth - totalColumnWidth - gapTotal) / numberOfExtraMargins;
                }

                if (layout.IsRowBreak)
                {
                    // A row break adds GapBetweenRows to currentY and lifts every column's bottom
                    // one further gap below that, so the next row's items start there.
                    currentY += GapBetweenRows;
                    SetBottomOfColumns(bottomOfColumns, 0, _calculatedNumberOfColumns, currentY + GapBetweenRows);
                }

                if (layout.Child is UidBreak)
                {
                    // Ignore it - we are not measuring this.
                }
                else if (layout.Child is UIElement childElement)
                {
                    // A fixed height in units bounds the measure; without one the child may take
                    // any height.
                    double layoutHeight = layout.HeightUnits != null ? HeightFromHeightUnits(layout.HeightUnits.Value) : double.PositiveInfinity;

                    if (layout.ColumnSpan == null)
                    {
                        // One column wide
                        double widthOfElement = panelWidth - (ShowGutterOnEdges ? 2 * Gutter : 0);
                        // Full-row items are measured at the panel width less the edge gutters,
                        // start below the lowest column, and push every column's bottom past
                        // themselves.
                        childElement.Measure(new Size(widthOfElement, layoutHeight));
                        double measureBottom = MaxBottomOfColumns(bottomOfColumns, 0, _calculatedNumberOfColumns);
                        double childHeight = childElement.DesiredSize.Height;
                        currentY = measureBottom + childHeight + GapBetweenColumnItems;
                        SetBottomOfColumns(bottomOfColumns, 0, _calculatedNumberOfColumns, measureBottom + childHeight + GapBetweenColumnItems);
                    }
                    else
                    {
                        // Multi column span - we need to calculate how much space this needs
                        double internalHorizontalMargin = 2 * extraHorizontalMarginPerItem + Gutter;
                        int columnSpan = layout.ColumnSpan.Value;
                        // Covers the spanned columns plus the inner gaps between them, each a
                        // gutter and two side margins; example: span 2, margin 39.17, Gutter 10
                        // give 630 + 88.33 = 718.33.
                        double widthOfElement = columnSpan * ColumnWidth + (columnSpan - 1) * internalHorizontalMargin;
                        Size availableSizeForElement = new Size(widthOfElement, layoutHeight);

                        childElement.Measure(availableSizeForElement);
                        int firstColumn = layout.FirstColumn;
                        // Only the spanned columns decide the top, so items in other columns can
                        // sit beside this one.
                        double maxColumn = MaxBottomOfColumns(bottomOfColumns, firstColumn, columnSpan);
                        // With height units, the reserved height is the unit height whatever the
                        // child desires.
                        double childHeight = layout.HeightUnits != null ? HeightFromHeightUnits(layout.HeightUnits.Value) : childElement.DesiredSize.Height;
                        // currentY only grows here, so it ends at the bottom of the tallest
                        // column, which becomes the panel's height.
                        if (currentY < maxColumn + childHeight + GapBetweenColumnItems)
                        {
                            currentY = maxColumn + childHeight + GapBetweenColumnItems;
                        }
                        // Can clear the margin of a text view whose text is wider than its desired
                        // width; this is done in both passes.
                        SetMarginToTextView(childElement);
                        SetBottomOfColumns(bottomOfColumns, firstColumn, columnSpan, maxColumn + childHeight + GapBetweenColumnItems);
                    }
                }
            }

            // Height includes one trailing GapBetweenColumnItems after the last item placed.
            return new Size(panelWidth, currentY);
        }

        private double HeightFromHeightUnits(int heightUnits)
        {
            // Example: 3 units with HeightUnit 20 and GapBetweenColumnItems 4 give 60 + 8 = 68,
            // the height of three 1-unit items stacked with their gaps; 0 units give 0.
            return heightUnits == 0 ? 0 : heightUnits * HeightUnit + (heightUnits - 1) * GapBetweenColumnItems;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // No child is arranged while suppressed, before the first measure, or with no columns.
            if (_suppressLayouting) return finalSize;           
            if (_rowAndColumnLayouts == null) return finalSize;

            if (ColumnCount <= 0 || _calculatedNumberOfColumns <= 0) return finalSize;

            // If we are suppressed to the parent's stretch and our desired width is wrong, remesure
            if (Math.Abs(DesiredSize.Width - finalSize.Width) > FloatCompareEpsilon && _layoutSettings.CanvasAlignment == HorizontalAlignment.Stretch)
            {
                // For a stretched canvas whose final width differs from the measured one, the
                // width is kept for the next measure and arranging is skipped; that measure
                // recomputes the margins, and a later arrange places the children.
                _newDesiredWidth = finalSize.Width;
                InvalidateMeasure();
                return finalSize;
            }

            // Calculate the gap size to be between columns
            double remainingSize = finalSize.Width - ColumnCount * ColumnWidth;
            int numberOfGutters = ShowGutterOnEdges ? ColumnCount + 1 : ColumnCount - 1;
            // The gap never exceeds Gutter and shrinks when the width leaves less; with no gutters
            // it is 0, which avoids a division by zero. Example: width 950 for 3 × 315 leaves 5
            // over 2 gutters, so the gap is 2.5.
            double gapToUse = numberOfGutters == 0 ? 0 : Math.Min(Gutter, remainingSize / numberOfGutters);

            // Having calculated the gap size, we can now calculate the panel width, which is usually full width
            double horizontalSpaceOfGroupFrame = ShowGutterOnEdges ? _layoutSettings.HorizontalSpaceOfGroupFrame : 0;
            double totalGap = numberOfGutters * gapToUse;
            // Grows past the final width only when columns, gaps and frame do not fit in it.
            double panelWidth = Math.Max(finalSize.Width, ColumnCount * ColumnWidth + totalGap + horizontalSpaceOfGroupFrame);

            double currentY = 0;
            double extraHorizontalMarginPerItem = 0;        // Used for rows that have less than MaxColumn items in them
            double startingX = 0;

            // We keep track of the last y for each column - in arrange the coordinate system is 
            // relative to the top of this Uid Element, in measure it is from the top of the UID - thus
            // the difference
            var bottomOfColumns = new double[_calculatedNumberOfColumns];
            for (int i = 0; i < _rowAndColumnLayouts.Length; i++)
            {
                RowAndColumnLayout layout = _rowAndColumnLayouts[i];

                if (layout.IsRowBreak || i == 0)
                {
                    // Same per-row margin rule as in measure, but based on the larger of final and
                    // panel width and clamped at 0; startingX returns to the left edge gutter for
                    // each row.
                    int columnCount = CalculateColumnCountOfRow(_rowAndColumnLayouts, _calculatedNumberOfColumns, i);

                    // If the ActualWidth property hasn't yet been set, so we just use the 
                    // finalSize value.

                    int numberOfExtraMargins = columnCount * 2;
                    int numberOfGaps = ShowGutterOnEdges ? columnCount + 1 : columnCount - 1;
                    double actualWidthOfThis = Math.Max(finalSize.Width, panelWidth);
                    double totalColumnWidth = columnCount * ColumnWidth;
                    double gapTotal = numberOfGaps * Gutter;

                    extraHorizontalMarginPerItem = Math.Max(0, actualWidthOfThis - totalColumnWidth - gapTotal) / numberOfExtraMargins;
                    startingX = ShowGutterOnEdges ? Gutter : 0;
                }

                if (layout.IsRowBreak)
                {
                    // Mirrors the row break in measure so the arranged positions match the
                    // measured height.
                    currentY += GapBetweenRows;
                    SetBottomOfColumns(bottomOfColumns, 0, ColumnCount, currentY + GapBetweenRows);
                }

                if (layout.Child is UidBreak)
                {
                    // Ignore it - we are not measuring this.
                }
                else if (layout.Child is UIElement childElement)
                {
                    if (layout.ColumnSpan == null)
                    {
                        // One column wide
                        double widthOfElement = panelWidth - (ShowGutterOnEdges ? 2 * Gutter : 0);
                        // Full-row items are placed at startingX with the panel width less edge
                        // gutters and their desired height, and the next item starts below them in
                        // every column.
                        double arrangeTop = MaxBottomOfColumns(bottomOfColumns, 0, ColumnCount);
                        double desiredHeight = childElement.DesiredSize.Height;
                        currentY = arrangeTop + desiredHeight + GapBetweenColumnItems;
                        SetBottomOfColumns(bottomOfColumns, 0, ColumnCount, arrangeTop + desiredHeight + GapBetweenColumnItems);

                        childElement.Arrange(new Rect(startingX, arrangeTop, widthOfElement, desiredHeight));
                    }
                    else
                    {
                        // Multi-column span - Measure the size needed for this
                        int firstColumn = layout.FirstColumn;
                        int columnSpan = layout.ColumnSpan.Value;
                        double arrangeTop = MaxBottomOfColumns(bottomOfColumns, firstColumn, columnSpan);
                        // Arranged height is the fixed unit height when set, otherwise the height
                        // the child asked for in measure.
                        double layoutHeight = layout.HeightUnits != null ? HeightFromHeightUnits(layout.HeightUnits.Value) : childElement.DesiredSize.Height;
                        if (currentY < arrangeTop + layoutHeight + GapBetweenColumnItems)
                        {
                            currentY = arrangeTop + layoutHeight + GapBetweenColumnItems;
                        }
                        SetMarginToTextView(childElement);

                        SetBottomOfColumns(bottomOfColumns, firstColumn, columnSpan, arrangeTop + layoutHeight + GapBetweenColumnItems);

                        double verticalMargin = 2 * extraHorizontalMarginPerItem + Gutter;
                        // Each column slot is ColumnWidth plus one gutter and two side margins
                        // wide, and the item starts after its own left margin. Example: column 1,
                        // ColumnWidth 315, margin 39.17, Gutter 10, no edge gutters give 403.33 +
                        // 39.17 ≈ 442.5.
                        double startX = startingX + firstColumn * (ColumnWidth + verticalMargin) + extraHorizontalMarginPerItem;
                        double desiredWidth = columnSpan * ColumnWidth + (columnSpan - 1) * verticalMargin;
                        Rect finalRect = new Rect(startX, arrangeTop, desiredWidth, layoutHeight);

                        SetLeft(childElement, finalRect.Left);       // Debugging aid - Attached Properties of Left
                        SetTop(childElement, finalRect.Top);       // Debugging aid - Attached Properties of Top
                        SetRight(childElement, finalRect.Right);     // Debugging aid - Attached Properties of Right
                        SetBottom(childElement, finalRect.Bottom);    // Debugging aid - Attached Properties of Bottom

                        childElement.Arrange(finalRect);
                    }
                }
            }

            return new Size(panelWidth, currentY);
        }

        /// <summary>
        /// Now we have an issue here - just because you have a margin of 0 in the first column
        /// of a multi-column TextView does not mean that it actually needs it. 
        /// </summary>
        private void SetMarginToTextView(UIElement uiElement)
        {
            if (uiElement is TextView textView && textView != null)
            {
                // Measures the text's full single-line width with the view's font, flow direction
                // and current culture.
                Typeface typeface = new Typeface(textView.FontFamily, textView.FontStyle, textView.FontWeight, textView.FontStretch);
                FormattedText fmtText = new FormattedText(textView.Text, System.Threading.Thread.CurrentThread.CurrentCulture, textView.FlowDirection, typeface, textView.FontSize, textView.Foreground);

                // Only text wider than the view's desired width loses its margin; text that fits
                // keeps it. Changing Margin invalidates the view's measure.
                if (fmtText.Width > textView.DesiredSize.Width)
                {
                    textView.Margin = new Thickness(0,0,0,0);
                }
            }
        }

        /// <summary>
        /// Scans from a row's first entry to the next row break and returns the widest column
        /// extent found in that row, at least 1.
        /// </summary>
        private static int CalculateColumnCountOfRow(RowAndColumnLayout[] rowAndColumnLayouts, int maximumAvailableColumns, int indexOfFirstItemInRow)
        {
            int columnCountOfRow = 1;

            int index = indexOfFirstItemInRow;
            while (index < rowAndColumnLayouts.Length)
            {
                RowAndColumnLayout layout = rowAndColumnLayouts[index];
                if (layout.IsRowBreak)
                {
                    // A UidBreak opening the row is skipped; any other entry flagged as a row
                    // break at the start belongs to this row.
                    if (index == indexOfFirstItemInRow)
                    {
                        if (layout.Child is UidBreak)
                        {
                            index++;
                            continue;
                        }
                    }
                    else
                    {
                        // The next entry flagged as a row break ends the row.
                        break;
                    }
                }

                int columnCountOfThisItem = 0;
                if (layout.IsColumnBreak)
                {
                    // A column break counts its own column index, so a break at column 2 makes the
                    // row at least 3 wide.
                    columnCountOfThisItem = layout.FirstColumn + 1;
                }
                else if (rowAndColumnLayouts.Length - 1 == index && layout.FirstColumn == 0 && layout.ColumnSpan != null)
                {
                    // The very last entry, at column 0 with a span: span 1 counts as one column,
                    // any wider span makes the row use every available column.
                    if (layout.ColumnSpan == 1)
                    {
                        columnCountOfThisItem = layout.FirstColumn + (layout.ColumnSpan ?? maximumAvailableColumns);
                    }
                    else
                    {
                        columnCountOfRow = maximumAvailableColumns;
                    }
                }
                else
                {
                    // Extent is the first column plus the span, and an entry without a span counts
                    // all available columns from its first column.
                    columnCountOfThisItem = layout.FirstColumn + (layout.ColumnSpan ?? maximumAvailableColumns);
                }

                if (columnCountOfThisItem > columnCountOfRow)
                {
                    columnCountOfRow = columnCountOfThisItem;
                }

                ++index;
            }
            return columnCountOfRow;
        }

        private static void SetBottomOfColumns(double[] bottomOfColumns, int first, int span, double newValue)
        {
            // Writes to columns first through first + span − 1; every range passed stays inside
            // the array, whose length is the largest first column plus span found when placing
            // children.
            int last = first + span - 1;
            for (int i = first; i <= last; ++i)
            {
                bottomOfColumns[i] = newValue;
            }
        }

        private static double MaxBottomOfColumns(double[] bottomOfColumns, int first, int span)
        {
            // Returns 0 when the range is empty or all its bottoms are 0.
            int last = first + span - 1;
            double max = 0;
            for (int i = first; i <= last; ++i)
            {
                double maxOfThisColumn = bottomOfColumns[i];
                if (maxOfThisColumn > max)
                {
                    max = maxOfThisColumn;
                }
            }
            return max;
        }
        
        private void CalculateRowAndColumnLayout(out RowAndColumnLayout[] layouts, out int numberOfColumns)
        {
            // One entry per child in child order, since every branch below writes exactly one
            // entry, so index is also the child's position in Children.
            layouts = new RowAndColumnLayout[Children.Count];

            // Grows to the largest first column plus span seen, and stays 1 with no children.
            numberOfColumns = 1;
            int currentColumn = 0;
            int index = 0;

            // Determine the (maximum) number of columns by adding up span of each child
            // (or number of columns in each child)
            bool doColumnBreak = false;
            foreach (var child in Children)
            {
                // A request from the previous entry makes this entry open a new row, since its
                // isRowBreak comes from this flag.
                bool isColumnBreak = doColumnBreak;
                doColumnBreak = false;

                if (child is UidBreak uidBreak)
                {
                    bool isRowBreak = uidBreak.Type == BreakType.RowBreak;
                    if (!isRowBreak)
                    {
                        // A column break at the last allowed column wraps to a new row instead.
                        if (currentColumn + 1 >= MaxColumns)
                        {
                            isRowBreak = true;
                        }
                        else
                        {
                            // This element should take up enough columns to fill up the whole second remaining 
                            int nextElementSpan = index + 1 < Children.Count ? CalculateColumnSpan(Children[index + 1]) ?? 1 : 1;
                            // Looks ahead at the next child's span, counted as 1 when there is
                            // none. Example: MaxColumns 3, currentColumn 1 and next span 2 give 1
                            // + 2 ≥ 3. The break still moves to column 2, then the flow returns to
                            // column 0 and the next child opens a new row.
                            doColumnBreak = currentColumn + nextElementSpan >= MaxColumns;
                        }
                    }

                    // Add the uidBreak into the list
                    if (isRowBreak)
                    {
                        // Do a new row
                        layouts[index++] = new RowAndColumnLayout(child, 0, 0, null, isRowBreak: true, isColumnBreak: false);
                        // Row break entries sit at column 0 and restart the column flow.
                        currentColumn = 0;
                    }
                    else
                    {
                        // Do a new column
                        ++currentColumn;
                        // The break entry records its new column, is flagged as a column break,
                        // and also opens a row when the previous entry asked for it.
                        layouts[index++] = new RowAndColumnLayout(child, 0, currentColumn, null, isRowBreak: isColumnBreak, isColumnBreak: true);
                        if (numberOfColumns < currentColumn + 1)
                        {
                            numberOfColumns = currentColumn + 1;
                        }
                        if (doColumnBreak)
                        {
                            currentColumn = 0;
                        }
                    }
                    continue;
                }

                else if (child is UIElement childElement)
                {
                    // Converts the attached height size into a count of height units, or null when
                    // none is set.
                    int? heightUnits = GetUidHeight(childElement) == null ? null : (int?)NumberOfHeightUnitsForEddHeight((UidSize)GetUidHeight(childElement));
                    int? columnSpan = null;
                    bool dealsWithWidthSelf = false;

                    // Check to see if something that knows about UidWidths aggregates things.
                    if (childElement is IIntegratedUidLayout integratedUidLayout)
                    {
                        // An IIntegratedUidLayout's own column count, at least 1, takes priority
                        // over UidWidth, and SpanRow puts the child on a row of its own.
                        int? columnCount = integratedUidLayout.ColumnCount;
                        if (columnCount != null)
                        {
                            columnSpan = Math.Max(1, (int)columnCount);
                        }
                        dealsWithWidthSelf = integratedUidLayout.SpanRow;
                    }

                    if (columnSpan == null)
                    {
                        UidSize? width = GetUidWidth(childElement);
                        if (width != null)
                        {
                            columnSpan = ColumnSpanForEddWidth((UidSize)width);
                        }
                    }

                    // Children with no span, or spanning the row themselves, get a row-break entry
                    // with no span at the current column, and the next entry must open a new row
                    // too.
                    if (columnSpan == null || dealsWithWidthSelf)
                    {
                        // implicit row break
                        layouts[index++] = new RowAndColumnLayout(child, heightUnits, currentColumn, null, isRowBreak: true, isColumnBreak: false);
                        currentColumn = 0;
                        doColumnBreak = true;
                    }
                    else
                    {
                        // Sized children do not advance currentColumn, so consecutive ones stack
                        // in the same columns until a column UidBreak moves on.
                        layouts[index++] = new RowAndColumnLayout(child, heightUnits, currentColumn, columnSpan, isRowBreak: isColumnBreak, isColumnBreak: false);
                    }
                    // Spans are not capped by MaxColumns, so a 5-column child widens the grid to
                    // at least 5 columns; SpanRow children with a known count count here too.
                    if (columnSpan != null && numberOfColumns < currentColumn + (int)columnSpan)
                    {
                        numberOfColumns = currentColumn + (int)columnSpan;
                    }
                }
                else
                {
                    // Shouldn't be throwing an error in the u/i, but you can never really know
                    // what gets fed into the measure loop.  This good enough - just a couple of
                    // nulls for the child, height units and the coloumn span.
                    layouts[index++] = new RowAndColumnLayout(child, null, currentColumn, null, isRowBreak: false, isColumnBreak: false);
                }
            }
        }

        private static int? CalculateColumnSpan(UIElement uiElement)
        {
            // Same span rules as in placement, used for look-ahead: null for SpanRow, else the
            // integrated count, else the UidWidth mapping, else null.
            if (uiElement is IIntegratedUidLayout integratedUidLayout)
            {
                if (integratedUidLayout.SpanRow)
                {
                    return null;
                }

                var columnCount = integratedUidLayout.ColumnCount;
                if (columnCount != null)
                {
                    return Math.Max(1, (int)columnCount);
                }
            }

            var width = GetUidWidth(uiElement);

            return width != null ? ColumnSpanForEddWidth(width.Value) : (int?)null;
        }

        private static int ColumnSpanForEddWidth(UidSize width)
        {
            // Maps the width sizes onto 1 to 5 columns; unlisted values give 1.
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

                default:
                    return 1;
            }
        }

        private static int NumberOfHeightUnitsForEddHeight(UidSize height)
        {
            // Maps the height sizes onto 1 to 13 height units, which HeightFromHeightUnits turns
            // into a fixed height; unlisted values give 1.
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

                default:
                    return 1;
            }
        }        
        
        internal IDisposable SuppressLayouting()
        {
            // Turns both layout passes off until the returned handle is disposed, which turns them
            // back on and requests one new measure; the flag is a single bool, so disposing any
            // handle ends suppression.
            _suppressLayouting = true;
            return new DisposableContext(() =>
            {
                _suppressLayouting = false;
                InvalidateMeasure();
            });
        }

        /// <summary>
        /// Placement of one child: first column, span (null for a full row), optional fixed height
        /// in units, and whether it opens a row or marks a column break.
        /// </summary>
        private struct RowAndColumnLayout
        {
            private readonly object _child;
            private readonly int? _heightUnits;
            private readonly int _firstColumn;
            private readonly int? _columnSpan;
            private readonly bool _isRowBreak;
            private readonly bool _isColumnBreak;

            public RowAndColumnLayout(object child, int? heightUnits, int firstColumn, int? columnSpan, bool isRowBreak, bool isColumnBreak)
            {
                _child = child;
                _heightUnits = heightUnits;
                _firstColumn = firstColumn;
                _columnSpan = columnSpan;
                _isRowBreak = isRowBreak;
                _isColumnBreak = isColumnBreak;
            }

            public object Child => _child;

            public int? HeightUnits => _heightUnits;

            public int FirstColumn => _firstColumn;

            public int? ColumnSpan => _columnSpan;

            public bool IsRowBreak => _isRowBreak;

            public bool IsColumnBreak => _isColumnBreak;
        }

        private class DisposableContext : IDisposable
        {
            private readonly Action _disposeAction;
            private bool _disposed;
                       

            public DisposableContext(Action disposeAction)
            {
                _disposeAction = disposeAction;

                _disposed = false;
            }

            public void Dispose()
            {
                // The action runs only on the first Dispose; later calls return at once.
                if (_disposed)
                {
                    return;
                }

                _disposed = true;

                _disposeAction();
            }
        }
    }
}
