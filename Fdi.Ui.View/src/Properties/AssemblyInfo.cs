using System.Windows;

// The default styles of the views that override their style key (RootMenuItemView, TreeListView,
// TableItemView, TableViewToggleButton) are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
