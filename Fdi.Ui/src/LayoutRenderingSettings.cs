/*
 * Builds five fixed rendering profiles, one per device protocol family, and exposes each through a
 * static read-only property. A profile bundles chart timing numbers, a flag for showing bit
 * enumerations, an octet format string, a table of regular expressions that assigns a starting
 * MenuStyleT to root menu paths, and two maps from a parent MenuStyleT to its
 * MenuRenderingSettings. Static initializers run in textual order, so the three shared style maps
 * exist before the five factories read them. The non-HART profiles use one default map for both
 * normal and menu-display rendering, while HART gets two maps of its own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fdi.Ui.DataModel;

namespace Fdi.Ui
{
    /// <summary>
    /// Layoutレンダリング方法指定
    /// </summary>
    public class LayoutRenderingSettings
    {
        /// <summary>
        /// Menuスタイル指定不備デフォルト値
        /// </summary>
        private static readonly ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> _defaultMenusRenderingSettings = CreateDefaultMenuRenderingSettings();
        /// <summary>
        /// Hart用Menuスタイルレンダリング方法指定デフォルト値
        /// </summary>
        private static readonly ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> _hartMenusRenderingSettings = CreateHartMenusRenderingSettings();
        /// <summary>
        /// Hart用Menu ディスプレイ用Menuスタイルレンダリング方法指定デフォルト値
        /// </summary>
        private static readonly ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> _hartMenusRenderingSettingsInMenuDisplay = CreateHartMenusRenderingSettingsInMenuDisplay();



        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="minimumSupportedChartCycleTime">サポートされているChartの最小の測定周期</param>
        /// <param name="defaultChartCycleTime">規定測定周期</param>
        /// <param name="defaultChartLength">規定測定時間</param>
        /// <param name="displayBitEnumerationAsGropBox">Bit列挙データをグループボックスで表示するかどうか</param>
        /// <param name="defaultOctetFormatString">Octet型データの規定のテキスト表示形式 #x : hart、#H : hrt、X : ff、H : ISA100</param>
        /// <param name="rootMenusDefaultStyles">RootMenuの規定のスタイル</param>
        /// <param name="menusRenderingSettings">Menuスタイルレンダリング方法指定</param>
        /// <param name="menusRenderingSettingsInMenuDisplay">Menu ディスプレイ用Menuスタイルレンダリング方法指定</param>
        private LayoutRenderingSettings(
            uint minimumSupportedChartCycleTime, 
            uint defaultChartCycleTime, 
            uint defaultChartLength, 
            bool displayBitEnumerationAsGropBox,
            string defaultOctetFormatString,
            ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT> rootMenusDefaultStyles,
            ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> menusRenderingSettings,
            ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> menusRenderingSettingsInMenuDisplay
            )
        {
            // The constructor is private, so the five static factories in this class are the only
            // source of instances. Values are stored as given, with no null checks and no copies.
            // Two profiles passed the same dictionary therefore share that one object, and the
            // getter-only properties keep every value fixed after construction.
            MinimumSupportedChartCycleTime = minimumSupportedChartCycleTime;
            // All five factories pass 1000 here. HART is the one profile whose minimum, set just
            // above, equals this value; the other four pass 0u as their minimum.
            DefaultChartCycleTime = defaultChartCycleTime;
            // Every factory passes 600000, which is 600 cycles at the shared default cycle of
            // 1000. The value is stored as is, with no check against the cycle time.
            DefaultChartLength = defaultChartLength;
            // The parameter keeps its own spelling, which differs from the property name, and the
            // value is copied unchanged. Only the HART factory passes true; the four other
            // profiles pass false.
            DisplayBitEnumerationAsGroupBox = displayBitEnumerationAsGropBox;
            // The string is kept without parsing, so a malformed format only shows up where it is
            // applied. The FF/ISA100 factory passes "X" and every other factory passes "#x".
            DefaultOctetFormatString = defaultOctetFormatString;
            // The keys are Regex objects. Regex does not override Equals or GetHashCode, so a
            // lookup with a newly built Regex of the same pattern text never finds an entry. A
            // match has to come from walking the entries and testing each pattern against a path.
            RootMenusDefaultStyles = rootMenusDefaultStyles;
            // For the four non-HART profiles this is the very object
            // _defaultMenusRenderingSettings, the same one stored in the next property. HART
            // receives _hartMenusRenderingSettings instead.
            MenusRenderingSettings = menusRenderingSettings;
            // Here only HART differs: its menu-display map shows every style as a Group. The other
            // profiles pass the same default map they pass for ordinary rendering, so both
            // properties hand back the same MenuRenderingSettings instances.
            MenusRenderingSettingsInMenuDisplay = menusRenderingSettingsInMenuDisplay;
        }

        /// <summary>
        /// サポートされているChartの最小の測定周期
        /// </summary>
        public uint MinimumSupportedChartCycleTime { get; }

        /// <summary>
        /// 規定測定周期
        /// </summary>
        public uint DefaultChartCycleTime { get; }

        /// <summary>
        /// 規定測定時間
        /// </summary>
        public uint DefaultChartLength { get; }

        /// <summary>
        /// Bit列挙データをグループボックスで表示するかどうか
        /// </summary>
        public bool DisplayBitEnumerationAsGroupBox { get; }

        /// <summary>
        /// Octet型データの規定のテキスト表示形式 #x : hart、#H : hrt、X : ff、H : ISA100
        /// </summary>
        public string DefaultOctetFormatString { get; }

        /// <summary>
        /// RootMenuの規定のスタイル
        /// </summary>
        public ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT> RootMenusDefaultStyles { get; }

        /// <summary>
        /// Menuスタイルレンダリング方法指定
        /// </summary>
        public ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> MenusRenderingSettings { get; }

        /// <summary>
        /// Menu ディスプレイ用Menuスタイルレンダリング方法指定
        /// </summary>
        public ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> MenusRenderingSettingsInMenuDisplay { get; }

        /// <summary>
        /// HARTレンダリング方法指定
        /// </summary>
        public static LayoutRenderingSettings HartLayoutRenderingSettings { get; } = CreateHartLayoutRenderingSettings();
        /// <summary>
        /// FF/ISA100レンダリング方法指定
        /// </summary>
        public static LayoutRenderingSettings FFAndISA100LayoutRenderingSettings { get; } = CreateFFAndISA100LayoutRenderingSettings();
        /// <summary>
        /// Profibusレンダリング方法指定
        /// </summary>
        public static LayoutRenderingSettings ProfibusLayoutRenderingSettings { get; } = CreateProfibusLayoutRenderingSettings();
        /// <summary>
        /// Profinetレンダリング方法指定
        /// </summary>
        public static LayoutRenderingSettings ProfinetLayoutRenderingSettings { get; } = CreateProfinetLayoutRenderingSettings();
        /// <summary>
        /// GPE/CSレンダリング方法指定
        /// </summary>
        public static LayoutRenderingSettings GPEAndCSLayoutRenderingSettings { get; } = CreateCSAndGPELayoutRenderingSettings();

        #region Private - レンダリング方法指定生成


        #region Hart

        /// <summary>
        /// Hartレンダリング方法指定生成
        /// </summary>
        /// <returns></returns>
        private static LayoutRenderingSettings CreateHartLayoutRenderingSettings()
        {
            // This factory runs from the initializer of HartLayoutRenderingSettings. It reads
            // _hartMenusRenderingSettings and _hartMenusRenderingSettingsInMenuDisplay, which are
            // filled only because their declarations come earlier in the class. If the static
            // property were moved above those fields, null maps would reach the constructor
            // without any error.
            var rootMenusDefaultStyles = GetRootMenusDefaultStylesForHart();

            // HART is the only profile with a nonzero minimum cycle, which equals its default of
            // 1000. It is also the only one that shows bit enumerations as group boxes. It is the
            // only one given maps other than _defaultMenusRenderingSettings. The chart length of
            // 600000 gives 600 samples at the default cycle.
            return new LayoutRenderingSettings(
                minimumSupportedChartCycleTime: 1000,
                defaultChartCycleTime: 1000,
                defaultChartLength: 600000,
                displayBitEnumerationAsGropBox: true,
                defaultOctetFormatString: "#x",
                rootMenusDefaultStyles: rootMenusDefaultStyles,
                menusRenderingSettings: _hartMenusRenderingSettings,
                menusRenderingSettingsInMenuDisplay: _hartMenusRenderingSettingsInMenuDisplay
                );
        }

        #endregion

        #region Foundation Fieldbus

        /// <summary>
        /// Profibusレンダリング方法指定生成
        /// </summary>
        /// <returns></returns>
        private static LayoutRenderingSettings CreateProfibusLayoutRenderingSettings()
        {
            // The Profibus table holds five patterns of its own plus the five standard ones, so
            // the profile starts with ten root patterns, all free of wildcards.
            var rootMenusDefaultStyles = GetRootMenusDefaultStylesForProfibus();

            // A minimum cycle of 0u sets no lower bound above zero. Both menu maps receive the
            // same default object, so a style lookup in either property returns the same
            // MenuRenderingSettings instance.
            return new LayoutRenderingSettings(
                    minimumSupportedChartCycleTime: 0u,
                    defaultChartCycleTime: 1000,
                    defaultChartLength: 600000,
                    displayBitEnumerationAsGropBox: false,
                    defaultOctetFormatString: "#x",
                    rootMenusDefaultStyles: rootMenusDefaultStyles,
                    menusRenderingSettings: _defaultMenusRenderingSettings,
                    menusRenderingSettingsInMenuDisplay: _defaultMenusRenderingSettings
                );
        }

        /// <summary>
        /// FFレンダリング方法指定生成
        /// </summary>
        /// <returns></returns>
        private static LayoutRenderingSettings CreateFFAndISA100LayoutRenderingSettings()
        {
            // The FF/ISA100 table is the only one that uses (.*) wildcards. Some root paths there
            // may carry extra text after the menu name, and the table still maps them to a style.
            var rootMenusDefaultStyles = GetRootMenusDefaultStylesForFoundationFieldbus();

            // Timing and the bit-enumeration flag match the Profibus, Profinet and GPE/CS
            // profiles. This profile differs from them only in its root table and in the octet
            // format "X" where they use "#x".
            return new LayoutRenderingSettings(
                    minimumSupportedChartCycleTime: 0u,
                    defaultChartCycleTime: 1000,
                    defaultChartLength: 600000,
                    displayBitEnumerationAsGropBox: false,
                    defaultOctetFormatString: "X",
                    rootMenusDefaultStyles: rootMenusDefaultStyles,
                    menusRenderingSettings: _defaultMenusRenderingSettings,
                    menusRenderingSettingsInMenuDisplay: _defaultMenusRenderingSettings
                );
        }
        /// <summary>
        /// Profinetレンダリング方法指定生成
        /// </summary>
        /// <returns></returns>
        private static LayoutRenderingSettings CreateProfinetLayoutRenderingSettings()
        {
            // Profinet uses the five standard root patterns unchanged. The builder returns a new
            // dictionary and new Regex objects on each call.
            var rootMenusDefaultStyles = GetRootMenusDefaultStylesForProfinet();

            // The argument values are identical to those in CreateCSAndGPELayoutRenderingSettings.
            // The two profiles differ only in holding separate but equal root-pattern
            // dictionaries.
            return new LayoutRenderingSettings(
                    minimumSupportedChartCycleTime: 0u,
                    defaultChartCycleTime: 1000,
                    defaultChartLength: 600000,
                    displayBitEnumerationAsGropBox: false,
                    defaultOctetFormatString: "#x",
                    rootMenusDefaultStyles: rootMenusDefaultStyles,
                    menusRenderingSettings: _defaultMenusRenderingSettings,
                    menusRenderingSettingsInMenuDisplay: _defaultMenusRenderingSettings
                );
        }

        #endregion

        #region CS/GPE

        /// <summary>
        /// CS/GPEレンダリング方法指定生成
        /// </summary>
        /// <returns></returns>
        private static LayoutRenderingSettings CreateCSAndGPELayoutRenderingSettings()
        {
            // A new standard table is built here. The Profinet profile builds its own copy through
            // the same method, so the two profiles never share Regex objects, even though the
            // pattern texts are the same.
            var rootMenusDefaultStyles = GetFdiStandardRootMenusDefaultStyles();

            // The scalar values repeat those of Profibus and Profinet: no minimum cycle, cycle
            // 1000, length 600000, no group boxes and "#x". Both menu maps are the shared default
            // object.
            return new LayoutRenderingSettings(
                    minimumSupportedChartCycleTime: 0u,
                    defaultChartCycleTime: 1000,
                    defaultChartLength: 600000,
                    displayBitEnumerationAsGropBox: false,
                    defaultOctetFormatString: "#x",
                    rootMenusDefaultStyles: rootMenusDefaultStyles,
                    menusRenderingSettings: _defaultMenusRenderingSettings,
                    menusRenderingSettingsInMenuDisplay: _defaultMenusRenderingSettings
                );
        }

        #endregion

        #endregion

        #region Private - RootMenuテンプレート生成

        /// <summary>
        /// Hart用RootMenuテンプレート生成
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT> GetRootMenusDefaultStylesForHart()
        {
            // The table has eleven literal patterns with no regex metacharacters and no anchors.
            // Each pattern starts with a slash, so "/device_root_menu/UID" does not match
            // "/hh_device_root_menu/UID", because the character before "device" there is an
            // underscore. The same rule keeps "/root_menu/UID" apart from "/device_root_menu/UID",
            // and "/offline_root_menu/UID" apart from "/Legacy_offline_root_menu/UID". Without
            // anchors, a path such as "/x/root_menu/UID" still matches when tested with IsMatch.
            return new ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT>(
                    new Dictionary<System.Text.RegularExpressions.Regex, MenuStyleT>()
                    {
                        { //メインメニュー
                            new System.Text.RegularExpressions.Regex(@"/root_menu/UID") ,
                            MenuStyleT.Table
                        },
                        { //DisplayDevice
                            new System.Text.RegularExpressions.Regex(@"/device_root_menu/UID") ,
                            MenuStyleT.Menu
                        },
                        { //DisplayDiagnostic
                            new System.Text.RegularExpressions.Regex(@"/diagnostic_root_menu/UID") ,
                            MenuStyleT.Menu
                        },
                        { //DisplayProcessVariables
                            new System.Text.RegularExpressions.Regex(@"/process_variables_root_menu/UID") ,
                            MenuStyleT.Menu
                        },
                        { //DisplayMaintenance
                            new System.Text.RegularExpressions.Regex(@"/maintenance_root_menu/UID") ,
                            MenuStyleT.Menu
                        },
                        { //DisplayOfflineConfiguration
                            new System.Text.RegularExpressions.Regex(@"/offline_root_menu/UID") ,
                            MenuStyleT.Window
                        },
                        { // HH DisplayDevice
                            new System.Text.RegularExpressions.Regex(@"/hh_device_root_menu/UID") ,
                            MenuStyleT.Table
                        },
                        { // HH DisplayDiagnostic
                            new System.Text.RegularExpressions.Regex(@"/hh_diagnostic_root_menu/UID") ,
                            MenuStyleT.Table
                        },
                        { // HH DisplayProcessVariables
                            new System.Text.RegularExpressions.Regex(@"/hh_process_variable_root_menu/UID") ,
                            MenuStyleT.Table
                        },
                        { // Upload variables
                            new System.Text.RegularExpressions.Regex(@"/upload_varaibles/UID") ,
                            MenuStyleT.Window
                        },
                        { //Legacy_DisplayOfflineConfiguration
                            new System.Text.RegularExpressions.Regex(@"/Legacy_offline_root_menu/UID") ,
                            MenuStyleT.Window
                        },
                    }
                );
        }

        /// <summary>
        /// FF/ISA100用RootMenuテンプレート生成
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT> GetRootMenusDefaultStylesForFoundationFieldbus()
        {
            // The table has eleven patterns. The ones with (.*) accept any run of characters
            // before "/UID". For example, "/device_root_menu(.*)/UID" matches both
            // "/device_root_menu/UID" and "/device_root_menuAI/UID". Because the group may also
            // take slashes, "/device_root_menu/x/UID" matches too. The Menu_Top pattern matches
            // any path with "Menu_Top" somewhere after a slash and "/UID" later, such as
            // "/AI_Menu_Top/UID". Unlike HART, the offline root starts as a Table.
            return new ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT>(
                    new Dictionary<System.Text.RegularExpressions.Regex, MenuStyleT>()
                    {
                        { //メインメニュー
                            new System.Text.RegularExpressions.Regex(@"/device_root_menu(.*)/UID") ,
                            MenuStyleT.Menu
                        },
                        { //根本の診断メニュー（次はDDにより記載が変更されれます。）
                            new System.Text.RegularExpressions.Regex(@"/diagnostic_root_menu(.*)/UID") ,
                            MenuStyleT.Menu
                        },
                        { //根本のプロセス変数メニュー(次はDDにより記載が変更されれます。）
                            new System.Text.RegularExpressions.Regex(@"/process_variables_root_menu(.*)/UID") ,
                            MenuStyleT.Menu
                        },
                        { //根本のメンテナンスメニュー
                            new System.Text.RegularExpressions.Regex(@"/maintenance_root_menu/UID") ,
                            MenuStyleT.Menu
                        },
                        { //根本のオフライン（コンフィギュレーション）メニュー
                            new System.Text.RegularExpressions.Regex(@"/offline_root_menu/UID") ,
                            MenuStyleT.Table
                        },
                        { //HandheldDLLで使用headerはinterop側ではトップで使用ではTableから開始しますため
                            new System.Text.RegularExpressions.Regex(@"/hh_device_root_menu/UID") ,
                            MenuStyleT.Table
                        },
                        { 
                            new System.Text.RegularExpressions.Regex(@"/hh_diagnostic_root_menu/UID") ,
                            MenuStyleT.Table
                        },
                        { 
                            new System.Text.RegularExpressions.Regex(@"/hh_process_variable_root_menu/UID") ,
                            MenuStyleT.Table
                        },
                        {
                            // Staticパラメータ、Resource BlockのOraginalの根本のメニューが異なるため。
                            // DDコードの場合は、"/(.*)Menu_Top(.*)/UID" 
                            // C言語コードの場合は、"/(.*)MenuStatic(.*)/UID" 
                            // 先頭２文字で整理すると記載したままになります。
                            new System.Text.RegularExpressions.Regex(@"/(.*)Menu_Top(.*)/UID" ),
                            MenuStyleT.Menu
                        },
                        { 
                            // " Legacy : GetRootMenus --> upload_management.cpp"
                            new System.Text.RegularExpressions.Regex(@"/Legacy_root_menu/UID") ,
                            MenuStyleT.Window
                        },
                        { 
                            // Legacy UPLOAD_STORE
                            new System.Text.RegularExpressions.Regex(@"/Blocks/(.*)/Legacy_offline_root_menu/UID") ,
                            MenuStyleT.Table
                        },
                    }
                );
        }

        /// <summary>
        /// ProfibusDP用RootMenuテンプレート生成
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT> GetRootMenusDefaultStylesForProfibus()
        {
            // These are the five Profibus-specific roots. The two main menus start as Menu, the
            // online window as Window, and the two main parameter tables as Table. A mutable
            // Dictionary is used first so that the standard entries can be added before the table
            // is wrapped.
            var rootMenusDefaultStyles = new Dictionary<System.Text.RegularExpressions.Regex, MenuStyleT>()
                {
                    { //メインメニュー
                        new System.Text.RegularExpressions.Regex(@"/Menu_Main_Maintenance/UID") ,
                        MenuStyleT.Menu
                    },
                    { //メインメニュー
                        new System.Text.RegularExpressions.Regex(@"/Menu_Main_Specialist/UID") ,
                        MenuStyleT.Menu
                    },
                    { //コンフィギュレーションデータメニュー
                        new System.Text.RegularExpressions.Regex(@"/OnlineWindow_display/UID") ,
                        MenuStyleT.Window
                    },
                    { //メンテナンスパラメータ
                        new System.Text.RegularExpressions.Regex(@"/Table_Main_Maintenance/UID") ,
                        MenuStyleT.Table
                    },
                    { //スペシャリストパラメータ
                        new System.Text.RegularExpressions.Regex(@"/Table_Main_Specialist/UID") ,
                        MenuStyleT.Table
                    }
                };
            // The standard table comes back already wrapped as read-only, but it can still be
            // enumerated, which is all the merge below needs.
            var fdiStandardRootMenusDefaultStyles = GetFdiStandardRootMenusDefaultStyles();
            // Each of the five standard pairs is copied into the Profibus dictionary, giving ten
            // entries. Enumeration order of a Dictionary is not a documented guarantee, so nothing
            // here relies on the standard entries coming after the Profibus ones.
            foreach (var item in fdiStandardRootMenusDefaultStyles)
            {
                // Add throws on a duplicate key. Regex keys compare by reference, though, and
                // every Regex here is a distinct object, so the same pattern text appearing twice
                // would be stored twice instead of being rejected.
                rootMenusDefaultStyles.Add(item.Key, item.Value);
            }
            // Wrapping the dictionary blocks changes through the returned value. No other
            // reference to the inner Dictionary survives this method, so the table is effectively
            // fixed.
            return new ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT>(rootMenusDefaultStyles);
        }

        /// <summary>
        /// ProfinetRootMenuテンプレート生成
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT> GetRootMenusDefaultStylesForProfinet()
        {
            // The standard builder is delegated to directly. Profinet therefore adds no patterns
            // of its own and gets a separate instance rather than a shared one.
            return GetFdiStandardRootMenusDefaultStyles();
        }


        /// <summary>
        /// CS/FDIStandard用RootMenuテンプレート生成
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT> GetFdiStandardRootMenusDefaultStyles()
        {
            // Four roots start as Menu and the offline root starts as Table. HART uses the same
            // texts for its device, diagnostic, process-variable and maintenance roots, but maps
            // the offline root to Window. These patterns also form the second half of the Profibus
            // table.
            return new ReadOnlyDictionary<System.Text.RegularExpressions.Regex, MenuStyleT>(
                    new Dictionary<System.Text.RegularExpressions.Regex, MenuStyleT>()
                    {
                        //メインメニュー
                        { new System.Text.RegularExpressions.Regex(@"/device_root_menu/UID"), MenuStyleT.Menu },
                        //根本の診断メニュー
                        { new System.Text.RegularExpressions.Regex(@"/diagnostic_root_menu/UID") , MenuStyleT.Menu },
                        //根本のプロセス変数メニュー
                        { new System.Text.RegularExpressions.Regex(@"/process_variables_root_menu/UID"), MenuStyleT.Menu },
                        //根本のメンテナンスメニュー
                        { new System.Text.RegularExpressions.Regex(@"/maintenance_root_menu/UID"), MenuStyleT.Menu },
                        //根本のオフライン（コンフィギュレーション）メニュー
                        { new System.Text.RegularExpressions.Regex(@"/offline_root_menu/UID") , MenuStyleT.Table },
                    }
                );
        }

        #endregion

        #region Private - RenderingSettings Data

        /// <summary>
        /// 規定のMenuスタイルレンダリング方法指定生成
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> CreateDefaultMenuRenderingSettings()
        {
            // For each parent style, this map gives the style it is displayed as, the style its
            // children are laid out in, and two tables that decide how each child menu style and
            // content type is shown. For example, a Menu is displayed as a Dialog with Menu child
            // layout, a Dialog or Window becomes a Page, a Page becomes a Group, and Group and
            // Table keep their own style. It has nine keys; EditDisplay appears only inside the
            // child tables, so the indexer throws KeyNotFoundException for it, while TryGetValue
            // returns false.
            return new ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings>(
                new Dictionary<MenuStyleT, MenuRenderingSettings>()
                {
                    { 
                        MenuStyleT.Menu,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Dialog,
                            childLayoutStyle: MenuStyleT.Menu,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForMenu(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForMenu()
                        )
                    },
                    { 
                        MenuStyleT.Dialog,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Page,
                            childLayoutStyle: MenuStyleT.Page,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForDialog(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForDialog()
                        )
                    },
                    { 
                        MenuStyleT.Window,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Page,
                            childLayoutStyle: MenuStyleT.Page,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForWindow(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForWindow()
                        )
                    },
                    {
                        MenuStyleT.Page,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForPage(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForPage()
                        )
                    },
                    {
                        MenuStyleT.Group,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForGroup(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForGroup()
                        )
                    },
                    {
                        MenuStyleT.Table,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Table,
                            childLayoutStyle: MenuStyleT.Table,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForTable(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForTable()
                        )
                    },
                    {
                        MenuStyleT.Collection,
                        new MenuRenderingSettings( 
                            displayedStyle: MenuStyleT.Group, 
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForGroup(), 
                            childContentRenderingSettings: GetChildContentRenderingSettingsForGroup()
                        )
                    },
                    {
                        MenuStyleT.Record,
                        new MenuRenderingSettings( 
                            displayedStyle: MenuStyleT.Group, 
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForGroup(), 
                            childContentRenderingSettings: GetChildContentRenderingSettingsForGroup()
                        )
                    },
                    {
                        MenuStyleT.ItemArray,
                        new MenuRenderingSettings( 
                            displayedStyle: MenuStyleT.Group, 
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForGroup(), 
                            childContentRenderingSettings: GetChildContentRenderingSettingsForGroup()
                        )
                    },
                });
        }











        /// <summary>
        ///  規定のMenuスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForMenu()
        {
            // Under a Menu parent, Dialog and ItemArray children become modal-window links, and
            // Window and Table children become modeless-window links. Page, Group, Record and
            // Collection get Default, while Menu and EditDisplay are Allowed. All ten child styles
            // are listed, so a lookup for any of them finds an entry.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Default },
                    { MenuStyleT.Table,         RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Default },
                    { MenuStyleT.Collection,    RenderingOption.Default },
                    { MenuStyleT.ItemArray,     RenderingOption.LinkToDisplayOnModalWindow },
                });
        }
        /// <summary>
        ///  規定のDialogスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForDialog()
        {
            // Under a Dialog parent, only Dialog and Window children turn into links, modal and
            // modeless respectively. The other eight styles, Table and ItemArray included, are
            // Allowed in place. The Window table below holds exactly the same entries.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Allowed },
                    { MenuStyleT.Group,         RenderingOption.Allowed },
                    { MenuStyleT.Table,         RenderingOption.Allowed },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Allowed },
                    { MenuStyleT.Collection,    RenderingOption.Allowed },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }

        /// <summary>
        ///  規定のWindowスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForWindow()
        {
            // This table is equal, entry for entry, to the Dialog table. It is built by its own
            // method, so changing one leaves the other untouched, and the Window key in the
            // default map always gets a fresh copy.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Allowed },
                    { MenuStyleT.Group,         RenderingOption.Allowed },
                    { MenuStyleT.Table,         RenderingOption.Allowed },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Allowed },
                    { MenuStyleT.Collection,    RenderingOption.Allowed },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }

        /// <summary>
        ///  規定のPageスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForPage()
        {
            // The table matches the Dialog and Window tables except that a Page nested in a Page
            // gets Default rather than Allowed. Its entries are the same as in the Group table
            // below.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Allowed },
                    { MenuStyleT.Table,         RenderingOption.Allowed },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Allowed },
                    { MenuStyleT.Collection,    RenderingOption.Allowed },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }

        /// <summary>
        ///  規定のGroupスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForGroup()
        {
            // The entries are identical to the Page table. This builder runs four times while the
            // default map is created, once each for Group, Collection, Record and ItemArray, so
            // those keys hold equal but separate dictionaries.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Allowed },
                    { MenuStyleT.Table,         RenderingOption.Allowed },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Allowed },
                    { MenuStyleT.Collection,    RenderingOption.Allowed },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }

        /// <summary>
        ///  規定のTableスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForTable()
        {
            // Inside a Table, Menu, Page, Group, Record and Collection children get Default.
            // Dialog becomes a modal link and Window a modeless link. Only Table, EditDisplay and
            // ItemArray are Allowed in place.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Default },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Default },
                    { MenuStyleT.Table,         RenderingOption.Allowed },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Default },
                    { MenuStyleT.Collection,    RenderingOption.Default },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }



        
        /// <summary>
        ///  規定のMenuスタイルの場合の子Content レンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForMenu()
        {
            // A Menu parent turns Variable, Graph, Chart, Grid and Image into modal-window links.
            // StaticText, Method and Plugin are allowed inline, and Rowbreak and Columnbreak get
            // None.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Graph,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Chart,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Grid,         RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Image,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.None },
                    { ContentType.Columnbreak,  RenderingOption.None },
                });
        }

        /// <summary>
        ///  規定のDialogスタイルの場合の子Content レンダリング方法取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForDialog()
        {
            // All ten content types are Allowed in a Dialog, row and column breaks included. The
            // Window, Page and Group content tables hold the same ten entries.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }
        /// <summary>
        ///  規定のWindowスタイルの場合の子Content レンダリング方法取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForWindow()
        {
            // The entries are the same as in the Dialog content table. A Window parent shows every
            // content type in place and links none of them out.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }
        /// <summary>
        ///  規定のPageスタイルの場合の子Content レンダリング方法取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForPage()
        {
            // The entries are the same as in the Dialog content table. The Page key in the default
            // map gets this instance, while Dialog and Window get their own equal copies.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }
        /// <summary>
        ///  規定のGroupスタイルの場合の子Content レンダリング方法取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForGroup()
        {
            // Every content type is Allowed. This builder also runs for the Collection, Record and
            // ItemArray keys, giving four separate tables with the same contents.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }
        /// <summary>
        ///  規定のTableスタイルの場合の子Content レンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForTable()
        {
            // The only difference from the Menu content table is Variable: here it is Allowed in
            // place, there it becomes a modal link. Graph, Chart, Grid and Image still open
            // modally, and both break types get None.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Chart,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Grid,         RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Image,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.None },
                    { ContentType.Columnbreak,  RenderingOption.None },
                });
        }





        /// <summary>
        /// Hart用Menuスタイルレンダリング方法指定デフォルト値生成
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> CreateHartMenusRenderingSettings()
        {
            // The map has the same nine keys and the same displayed and child layout styles as the
            // default map, with one exception. A Menu here is displayed as a Menu, not as a
            // Dialog. The child tables come from the HART-specific builders below, and only the
            // HART profile receives this map.
            return new ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings>(
                new Dictionary<MenuStyleT, MenuRenderingSettings>()
                {
                    { 
                        MenuStyleT.Menu,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Menu,
                            childLayoutStyle: MenuStyleT.Menu,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForMenuInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForMenuInHart()
                            )
                    },
                    { 
                        MenuStyleT.Dialog,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Page,
                            childLayoutStyle: MenuStyleT.Page,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForDialogInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForDialogInHart()
                            )
                    },
                    { 
                        MenuStyleT.Window,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Page,
                            childLayoutStyle: MenuStyleT.Page,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForWindowInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForWindowInHart()
                            )
                    },
                    {
                        MenuStyleT.Page,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForPageInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForPageInHart()
                            )
                    },
                    {
                        MenuStyleT.Group,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForGroupInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForGroupInHart()
                            )
                    },
                    {
                        MenuStyleT.Table,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Table,
                            childLayoutStyle: MenuStyleT.Table,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForTableInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForTableInHart()
                            )
                    },
                    {
                        MenuStyleT.Collection,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForGroupInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForGroupInHart()
                            )
                    },
                    {
                        MenuStyleT.Record,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForGroupInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForGroupInHart()
                            )
                    },
                    {
                        MenuStyleT.ItemArray,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: GetChildMenuRenderingSettingsForGroupInHart(),
                            childContentRenderingSettings: GetChildContentRenderingSettingsForGroupInHart()
                            )
                    },
                });
        }

        /// <summary>
        /// Hart用Menu ディスプレイ用Menuスタイルレンダリング方法指定デフォルト値生成
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings> CreateHartMenusRenderingSettingsInMenuDisplay()
        {
            // This table is built once and shared by all nine entries below. The other maps in
            // this class instead build a new table for each key.
            var childMenusRenderingSettings = GetChildMenuRenderingSettingsInMenuDisplayForHart();
            // As with the menu table above, this single content table instance is shared by every
            // style key. Reading it through any key returns the same object.
            var childContentRenderingSettings = GetChildContentRenderingSettingsInMenuDisplayForHart();

            // Every parent style, Table and Menu included, is displayed as a Group with Group
            // child layout, and every entry points to the same two tables. The nine entries are
            // therefore equal in value, and the key only selects which of them is found.
            return new ReadOnlyDictionary<MenuStyleT, MenuRenderingSettings>(
                new Dictionary<MenuStyleT, MenuRenderingSettings>()
                {
                    { 
                        MenuStyleT.Menu,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                    { 
                        MenuStyleT.Dialog,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                    { 
                        MenuStyleT.Window,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                    {
                        MenuStyleT.Page,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                    {
                        MenuStyleT.Group,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                    {
                        MenuStyleT.Table,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                    {
                        MenuStyleT.Collection,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                    {
                        MenuStyleT.Record,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                    {
                        MenuStyleT.ItemArray,
                        new MenuRenderingSettings(
                            displayedStyle: MenuStyleT.Group,
                            childLayoutStyle: MenuStyleT.Group,
                            childMenusRenderingSettings: childMenusRenderingSettings,
                            childContentRenderingSettings: childContentRenderingSettings
                            )
                    },
                });
        }

        /// <summary>
        ///  規定のMenuスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForMenuInHart()
        {
            // Two entries differ from the default Menu table. Table children get
            // DefaultWhenParentInWindowElseLinkToDisplayOnModelessWindow, a choice that depends on
            // whether the parent sits in a window, instead of always becoming a modeless link.
            // ItemArray children get None instead of a modal link. The other eight entries match.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Default },
                    { MenuStyleT.Table,         RenderingOption.DefaultWhenParentInWindowElseLinkToDisplayOnModelessWindow }, // special case to match FastTools Handheld
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Default },
                    { MenuStyleT.Collection,    RenderingOption.Default },
                    { MenuStyleT.ItemArray,     RenderingOption.None },
                });
        }

        /// <summary>
        ///  規定のDialogスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForDialogInHart()
        {
            // The table matches the default Dialog table except for Table children, which get
            // Default here rather than Allowed. Dialog and Window children still become modal and
            // modeless links.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Allowed },
                    { MenuStyleT.Group,         RenderingOption.Allowed },
                    { MenuStyleT.Table,         RenderingOption.Default },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Allowed },
                    { MenuStyleT.Collection,    RenderingOption.Allowed },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }

        /// <summary>
        ///  規定のWindowスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForWindowInHart()
        {
            // The entries are the same as in the HART Dialog table. The only difference from the
            // default Window table is Table → Default instead of Allowed.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Allowed },
                    { MenuStyleT.Group,         RenderingOption.Allowed },
                    { MenuStyleT.Table,         RenderingOption.Default },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Allowed },
                    { MenuStyleT.Collection,    RenderingOption.Allowed },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }

        /// <summary>
        ///  規定のPageスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForPageInHart()
        {
            // The table matches the default Page table except for Table children, which get
            // Default. Page children also get Default, so both styles differ from Group, which is
            // Allowed.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Allowed },
                    { MenuStyleT.Table,         RenderingOption.Default },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Allowed },
                    { MenuStyleT.Collection,    RenderingOption.Allowed },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }

        /// <summary>
        ///  規定のGroupスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForGroupInHart()
        {
            // The entries are the same as in the HART Page table. This builder runs for the Group,
            // Collection, Record and ItemArray keys of the HART map, so each of those keys gets
            // its own copy.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Allowed },
                    { MenuStyleT.Dialog,        RenderingOption.LinkToDisplayOnModalWindow },
                    { MenuStyleT.Window,        RenderingOption.LinkToDisplayOnModelessWindow },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Allowed },
                    { MenuStyleT.Table,         RenderingOption.Default },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Allowed },
                    { MenuStyleT.Collection,    RenderingOption.Allowed },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }


        /// <summary>
        ///  規定のTableスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsForTableInHart()
        {
            // Unlike the default Table table, Dialog and Window children also get Default here
            // rather than becoming links. Inside a HART table, only Table, EditDisplay and
            // ItemArray are Allowed, and all seven other styles get Default.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Default },
                    { MenuStyleT.Dialog,        RenderingOption.Default },
                    { MenuStyleT.Window,        RenderingOption.Default },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Default },
                    { MenuStyleT.Table,         RenderingOption.Allowed },
                    { MenuStyleT.EditDisplay,   RenderingOption.Allowed },
                    { MenuStyleT.Record,        RenderingOption.Default },
                    { MenuStyleT.Collection,    RenderingOption.Default },
                    { MenuStyleT.ItemArray,     RenderingOption.Allowed },
                });
        }





        /// <summary>
        ///  規定のMenuスタイルの場合の子Content レンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForMenuInHart()
        {
            // The table differs from the default Menu content table only in Variable, which gets
            // None here and a modal link there. Graph, Chart, Grid and Image still open modally,
            // and both break types stay None.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.None }, // special case to match FastTools Handheld
                    { ContentType.Graph,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Chart,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Grid,         RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Image,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.None },
                    { ContentType.Columnbreak,  RenderingOption.None },
                });
        }

        /// <summary>
        ///  規定のDialogスタイルの場合の子Content レンダリング方法取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForDialogInHart()
        {
            // Every content type is Allowed, matching the default Dialog content table. In HART,
            // the differences from the default settings lie in the Menu tables and the child menu
            // tables, not here.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }
        /// <summary>
        ///  規定のWindowスタイルの場合の子Content レンダリング方法取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForWindowInHart()
        {
            // The entries are the same as in the HART Dialog content table. A Window parent shows
            // every content type in place.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }
        /// <summary>
        ///  規定のPageスタイルの場合の子Content レンダリング方法取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForPageInHart()
        {
            // Every content type is Allowed, the same as the default Page content table. It is
            // used only for the HART Page key.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }
        /// <summary>
        ///  規定のGroupスタイルの場合の子Content レンダリング方法取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForGroupInHart()
        {
            // Every content type is Allowed. This builder runs for the Group, Collection, Record
            // and ItemArray keys of the HART map, giving four equal tables.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }
        /// <summary>
        ///  規定のTableスタイルの場合の子Content レンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsForTableInHart()
        {
            // The entries are identical to the default Table content table. Variable stays inline,
            // the four graphical types become modal links, and both break types get None.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Chart,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Grid,         RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.Image,        RenderingOption.LinkToDisplayOnModalWindow },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.Allowed },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.None },
                    { ContentType.Columnbreak,  RenderingOption.None },
                });
        }










        /// <summary>
        ///  Hart Menu ディスプレイ用Menuスタイルの場合の子Menuレンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<MenuStyleT, RenderingOption> GetChildMenuRenderingSettingsInMenuDisplayForHart()
        {
            // Every child menu style gets Default except EditDisplay, which gets None. Because one
            // instance serves all nine parent styles in HART menu display, the parent style never
            // changes how a child menu is treated there.
            return new ReadOnlyDictionary<MenuStyleT, RenderingOption>(
                new Dictionary<MenuStyleT, RenderingOption>()
                {
                    { MenuStyleT.Menu,          RenderingOption.Default },
                    { MenuStyleT.Dialog,        RenderingOption.Default },
                    { MenuStyleT.Window,        RenderingOption.Default },
                    { MenuStyleT.Page,          RenderingOption.Default },
                    { MenuStyleT.Group,         RenderingOption.Default },
                    { MenuStyleT.Table,         RenderingOption.Default },
                    { MenuStyleT.EditDisplay,   RenderingOption.None },
                    { MenuStyleT.Record,        RenderingOption.Default },
                    { MenuStyleT.Collection,    RenderingOption.Default },
                    { MenuStyleT.ItemArray,     RenderingOption.Default },
                });
        }














        /// <summary>
        ///  Hart Menu ディスプレイ用Menuスタイルの場合の子Content レンダリング方法を取得
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyDictionary<ContentType, RenderingOption> GetChildContentRenderingSettingsInMenuDisplayForHart()
        {
            // All content types are Allowed except Method, which gets None. That single entry is
            // the only difference from the plain Dialog, Window, Page and Group content tables.
            // The same instance is shared across every style key of the HART menu-display map.
            return new ReadOnlyDictionary<ContentType, RenderingOption>(
                new Dictionary<ContentType, RenderingOption>()
                {
                    { ContentType.Variable,     RenderingOption.Allowed },
                    { ContentType.Graph,        RenderingOption.Allowed },
                    { ContentType.Chart,        RenderingOption.Allowed },
                    { ContentType.Grid,         RenderingOption.Allowed },
                    { ContentType.Image,        RenderingOption.Allowed },
                    { ContentType.StaticText,   RenderingOption.Allowed },
                    { ContentType.Method,       RenderingOption.None },
                    { ContentType.Plugin,       RenderingOption.Allowed },
                    { ContentType.Rowbreak,     RenderingOption.Allowed },
                    { ContentType.Columnbreak,  RenderingOption.Allowed },
                });
        }


        #endregion


    }
}
