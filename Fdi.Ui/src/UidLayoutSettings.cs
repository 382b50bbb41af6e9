using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;

using Fdi.Ui.DataModel;

namespace Fdi.Ui
{
    /// <summary>
    /// This class defines all settings required to display a UID.
    /// </summary>
    public sealed class UidLayoutSettings
    {
        /// <summary>
        /// Declared above the presets on purpose: static initializers run in textual order, so
        /// moving these below the presets would pass the default enum value and null to every
        /// preset.
        /// </summary>
        private static LayoutType _layoutType = LayoutType.COLUMNWIDTH_EQUAL;

        private static CanvasSettings _canvasSettings = CanvasSettings.DefaultCanvasSettings;

        /// <summary>
        /// Every preset shares the default canvas and column-equal layout and differs only in its
        /// rendering settings. Foundation Fieldbus and ISA100 share one rendering set, as do
        /// CommunicationServer and Generic.
        /// </summary>
        public static UidLayoutSettings HartLayoutSettings = new UidLayoutSettings(_canvasSettings, LayoutRenderingSettings.HartLayoutRenderingSettings, _layoutType);
        public static UidLayoutSettings ProfibusLayoutSettings = new UidLayoutSettings(_canvasSettings, LayoutRenderingSettings.ProfibusLayoutRenderingSettings, _layoutType);
        public static UidLayoutSettings FoundationFieldbusLayoutSettings = new UidLayoutSettings(_canvasSettings, LayoutRenderingSettings.FFAndISA100LayoutRenderingSettings, _layoutType);
        public static UidLayoutSettings ProfinetLayoutSettings = new UidLayoutSettings(_canvasSettings, LayoutRenderingSettings.ProfinetLayoutRenderingSettings, _layoutType);
        public static UidLayoutSettings ISA100LayoutSettings = new UidLayoutSettings(_canvasSettings, LayoutRenderingSettings.FFAndISA100LayoutRenderingSettings, _layoutType);
        public static UidLayoutSettings CommunicationServerLayoutSettings = new UidLayoutSettings(_canvasSettings, LayoutRenderingSettings.GPEAndCSLayoutRenderingSettings, _layoutType);
        public static UidLayoutSettings GenericLayoutSettings = new UidLayoutSettings(_canvasSettings, LayoutRenderingSettings.GPEAndCSLayoutRenderingSettings, _layoutType);

        /// <summary>
        /// Copies every canvas and rendering value into this instance, so later use does not need
        /// the source objects. A null canvasSettings throws; layoutRenderingSettings is read
        /// without a check.
        /// </summary>
        public UidLayoutSettings(CanvasSettings canvasSettings,
                                LayoutRenderingSettings layoutRenderingSettings,
                                Fdi.Ui.LayoutType layoutType = LayoutType.COLUMNWIDTH_EQUAL)
        {
            if (canvasSettings == null)
            {
                throw new System.ArgumentNullException("canvasSettings");
            }

            // This is a reference comparison, because CanvasSettings does not override equality.
            // It works only because CanvasSettings has a private constructor, so only its static
            // presets can be passed in.
            if (canvasSettings == CanvasSettings.WideCanvasSettings)
            {
                // IsWideCanvas is static, so each new instance overwrites it for all instances. It
                // reflects the canvas of the most recently constructed UidLayoutSettings.
                IsWideCanvas = true;
            }
            else
            {
                IsWideCanvas = false;
            }

            MaximumColumnCount = canvasSettings.MaximumColumnCount;
            MinimumVisibleColumnCount = canvasSettings.MinimumVisibleColumnCount;
            MinimumColumnWidth = canvasSettings.MinimumColumnWidth;
            HeightUnit = canvasSettings.HeightUnit;
            Gutter = canvasSettings.Gutter;
            GapBetweenColumnItems = canvasSettings.GapBetweenColumnItems;
            GapBetweenRows = canvasSettings.GapBetweenRows;
            MaximumGroupNesting = canvasSettings.MaximumGroupNesting;
            HorizontalSpaceOfGroupFrame = canvasSettings.HorizontalSpaceOfGroupFrame;
            CanvasAlignment = canvasSettings.CanvasAlignment;
            // These assignments change the static fields shared by the class. They do not alter
            // presets that already exist, which copied their values when they were built.
            _canvasSettings = canvasSettings;
            _layoutType = layoutType;
            // Both the static field and the settable instance property get the constructor
            // argument. A later set of LayoutType affects only this instance.
            LayoutType = layoutType;

            MinimumSupportedChartCycleTime = layoutRenderingSettings.MinimumSupportedChartCycleTime;
            DefaultChartCycleTime = layoutRenderingSettings.DefaultChartCycleTime;
            DefaultChartLength = layoutRenderingSettings.DefaultChartLength;

            DisplayBitEnumerationAsGroupBox = layoutRenderingSettings.DisplayBitEnumerationAsGroupBox;
            DefaultOctetFormatString = layoutRenderingSettings.DefaultOctetFormatString;

            // These dictionaries are taken from the rendering settings object without copying, so
            // this instance shares them with it.
            RootMenusDefaultStyles = layoutRenderingSettings.RootMenusDefaultStyles;
            MenusRenderingSettings = layoutRenderingSettings.MenusRenderingSettings;
            MenusRenderingSettingsInMenuDisplay = layoutRenderingSettings.MenusRenderingSettingsInMenuDisplay;
        }

        /// <summary>
        /// Maximum number of columns to display. With the layout COLUMNWIDTH_VARIABLE the column width may increase depending on the space allocated to this application.
        /// </summary>
        public int MaximumColumnCount { get; }

        /// <summary>
        /// Minimum number of columns to display.
        /// </summary>
        public int MinimumVisibleColumnCount { get; }

        /// <summary>
        /// Mminimum width of columns.
        /// </summary>
        public double MinimumColumnWidth { get; }

        /// <summary>
        /// Height of a row to display in a column (min-height).
        /// </summary>
        public double HeightUnit { get; }

        /// <summary>
        /// Space between columns. Default is 5.
        /// </summary>
        public double Gutter { get; }

        /// <summary>
        /// Vertical space between rows of the same column. Default is 5.
        /// </summary>
        public double GapBetweenColumnItems { get; }

        /// <summary>
        /// Space between rows. Default is 0.
        /// </summary>
        public double GapBetweenRows { get; }

        /// <summary>
        /// The maximum number of nested groups whose vertical position in their column will be determined base on the begin item of the group. The region
        /// following nested groups is independent and will be rendered after the first group is rendered.
        /// </summary>
        public int MaximumGroupNesting { get; }

        /// <summary>
        /// The top and the bottom space between contents of a group. Default value is 20.
        /// </summary>
        public double HorizontalSpaceOfGroupFrame { get; }

        /// <summary>
        /// Horizontal alignment of Uid's contents to canvas.
        /// </summary>
        public HorizontalAlignment CanvasAlignment { get; }

        /// <summary>
        /// Minimum time in milliseconds a device supports for a chart.
        /// </summary>
        public uint MinimumSupportedChartCycleTime { get; }

        /// <summary>
        /// The default cycle time in milliseconds for a chart.
        /// </summary>
        public uint DefaultChartCycleTime { get; }

        /// <summary>
        /// The default length of the chart
        /// </summary>
        public uint DefaultChartLength { get; }

        /// <summary>
        /// Bit enumeration items are displayed in form of a GroupBox or directly in the top level.
        /// </summary>
        public bool DisplayBitEnumerationAsGroupBox { get; }

        /// <summary>
        /// Default format string for octet types (see <see cref="System.String.Format(string, object)"/>).
        /// </summary>
        public string DefaultOctetFormatString { get; }

        /// <summary>
        /// The default styles of menus. See <see cref="MenuStyleT"/>
        /// </summary>
        public ReadOnlyDictionary<Regex, MenuStyleT> RootMenusDefaultStyles { get; }

        /// <summary>
        /// Maps each menu style to its rendering settings for normal display.
        /// </summary>
        public ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> MenusRenderingSettings { get; }

        /// <summary>
        /// Same mapping as MenusRenderingSettings, but applied when menus are shown in menu
        /// display.
        /// </summary>
        public ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> MenusRenderingSettingsInMenuDisplay { get; }

        /// <summary>
        /// Shared by all instances and written by every constructor call. It cannot be set from
        /// outside the class.
        /// </summary>
        public static bool IsWideCanvas { get; private set; }

        public LayoutType LayoutType
        {
            get; set;
        }
        
        /// <summary>
        /// Not set by the constructor, so it keeps the enum's default value until assigned.
        /// </summary>
        public GaugeColorEddType EnumEddType
        {
            get; set;
        }

        /// <summary>
        /// Not assigned by the constructor, so it stays null until a caller sets it, even though
        /// the constructor receives a CanvasSettings.
        /// </summary>
        public CanvasSettings CanvasSettings 
        {
            get; set;
        }
    }
}
