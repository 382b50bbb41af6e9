using System.Windows;

namespace Fdi.Ui
{
    /// <summary>
    /// This class defines all settings to draw a Uid to a <see cref="System.Windows.Controls.Canvas"/> .
    /// </summary>
    public class CanvasSettings
    {
        /// <summary>
        /// Arguments in order: max columns, min visible columns, min column width, height unit,
        /// gutter, gap between column items, gap between rows, max group nesting, group frame
        /// space, alignment. Default and Wide differ only in minimum column width, 346 versus 473.
        /// </summary>
        public static CanvasSettings DefaultCanvasSettings = new CanvasSettings(5, 3, 346d,26d, 5d, 5d, 0d, 2, 20d, HorizontalAlignment.Stretch);
        public static CanvasSettings WideCanvasSettings = new CanvasSettings(5, 3, 473d, 26d, 5d, 5d, 0d, 2, 20d, HorizontalAlignment.Stretch);
        /// <summary>
        /// Same as the default except that only one column must be visible instead of three.
        /// </summary>
        public static CanvasSettings OptimizedCanvasSettings = new CanvasSettings(5, 1, 346d, 26d, 5d, 5d, 0d, 2, 20d, HorizontalAlignment.Stretch);

        /// <summary>
        /// Private, so the three static presets are the only instances. UidLayoutSettings relies on
        /// this to recognise the wide preset by reference.
        /// </summary>
        private CanvasSettings(int maximumColumnCount, int minimumVisibleColumnCount, double minimumColumnWidth, double heightUnit, double gutter, double gapBetweenColumnItems, double gapBetweenRows, int maximumGroupNesting, double horizontalSpaceOfGroupFrame, HorizontalAlignment canvasAlignment)
        {
            // Requires 1 <= minimumVisibleColumnCount <= maximumColumnCount. For example, 5 and 3
            // pass, while 5 and 6 or 5 and 0 throw.
            if (1 > minimumVisibleColumnCount || maximumColumnCount < minimumVisibleColumnCount)
            {
                throw new System.ArgumentException("minimumVisibleColumnCount must be in Range [1; maximumColumnCount]");
            }
            // Only negative values are rejected here and in the spacing checks below, so zero
            // passes. The default gap between rows is 0.
            if (minimumColumnWidth < 0.0)
            {
                throw new System.ArgumentException("minimumColumnWidth must be > 0.0");
            }
            if (heightUnit < 0.0)
            {
                throw new System.ArgumentException("heightUnit must be > 0.0");
            }
            if (gutter < 0.0)
            {
                throw new System.ArgumentException("gapBetweenColumns must be > 0.0");
            }
            if (gapBetweenColumnItems < 0.0)
            {
                throw new System.ArgumentException("gapBetweenColumnItems must be > 0.0");
            }
            if (gapBetweenRows < 0.0)
            {
                throw new System.ArgumentException("gapBetweenRows must be > 0.0");
            }
            // Nesting must be at least 1; all presets use 2.
            if (maximumGroupNesting < 1)
            {
                throw new System.ArgumentException("maximumGroupNesting must be > 0");
            }
            if (horizontalSpaceOfGroupFrame < 0.0)
            {
                throw new System.ArgumentException("horizontalSpaceOfGroupFrame must be > 0");
            }

            MaximumColumnCount = maximumColumnCount;
            MinimumVisibleColumnCount = minimumVisibleColumnCount;
            MinimumColumnWidth = minimumColumnWidth;
            HeightUnit = heightUnit;
            Gutter = gutter;
            GapBetweenColumnItems = gapBetweenColumnItems;
            GapBetweenRows = gapBetweenRows;
            MaximumGroupNesting = maximumGroupNesting;
            HorizontalSpaceOfGroupFrame = horizontalSpaceOfGroupFrame;
            CanvasAlignment = canvasAlignment;
        }

        /// <summary>
        /// Maximum number of columns to display. With the layout COLUMNWIDTH_VARIABLE the column width may increase depending on the space allocated to this application.
        /// </summary>
        public int MaximumColumnCount
        {
            get;
        }

        /// <summary>
        /// Minimum number of columns to display.
        /// </summary>
        public int MinimumVisibleColumnCount
        {
            get;
        }

        /// <summary>
        /// Mminimum width of columns.
        /// </summary>
        public double MinimumColumnWidth
        {
            get;
        }

        /// <summary>
        /// Height of a row to display in a column (min-height).
        /// </summary>
        public double HeightUnit
        {
            get;
        }

        /// <summary>
        /// Space between columns. Default is 5.
        /// </summary>
        public double Gutter
        {
            get;
        }

        /// <summary>
        /// Vertical space between rows of the same column. Default is 5.
        /// </summary>
        public double GapBetweenColumnItems
        {
            get;
        }

        /// <summary>
        /// Space between rows. Default is 0.
        /// </summary>
        public double GapBetweenRows
        {
            get;
        }

        /// <summary>
        /// The maximum number of nested groups whose vertical position in their column will be determined base on the begin item of the group. The region 
        /// following nested groups is independent and will be rendered after the first group is rendered.
        /// </summary>
        public int MaximumGroupNesting
        {
            get;
        }

        /// <summary>
        /// The top and the bottom space between contents of a group. Default value is 20.
        /// </summary>
        public double HorizontalSpaceOfGroupFrame
        {
            get;
        }

        /// <summary>
        /// Horizontal alignment of Uid's contents to canvas.
        /// </summary>
        public HorizontalAlignment CanvasAlignment
        {
            get;
        }
    }
}
