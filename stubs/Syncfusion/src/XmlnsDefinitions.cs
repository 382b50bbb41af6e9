// Stands in for the XAML namespace mapping of the Syncfusion WPF assemblies: "http://schemas.syncfusion.com/wpf"
// names the chart types that 035's ChartView.xaml and GraphView.xaml use (SfChart, ChartZoomPanBehavior).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Charts")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Gauge")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
