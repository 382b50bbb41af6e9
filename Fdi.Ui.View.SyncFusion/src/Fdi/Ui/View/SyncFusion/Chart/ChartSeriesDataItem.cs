/*
 * Wraps one chart parameter view model as a bindable item for a legend or list view. Label, help,
 * brush, font size, emphasis and legend visibility are fixed at construction, while the value and
 * change-state properties are read live from the parameter. Changes on the parameter are relayed
 * as PropertyChanged notifications, fanned out to every derived property that depends on them.
 * Value, GaugeValue and ValueVisibility hide the number unless the change state is NotModified or
 * Warning. Dispose must be called to detach the handler the constructor attaches.
 */
namespace Fdi.Ui.View.SyncFusion.Chart
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.ComponentModel;
    using Fdi.Ui.ViewModel;

    /// <summary>
    /// Data item class used as data context button list view.
    /// </summary>
    public class ChartSeriesDataItem : INotifyPropertyChanged, IDisposable
    {
        private readonly IChartParameterViewModel _parameterViewModel;
        private readonly string _label;
        private readonly string _help;
        private readonly SolidColorBrush _colorBrush;
        private readonly double _fontSize;
        private readonly bool _emphasis;
        private readonly Visibility _showOnLegend;

        internal ChartSeriesDataItem(IChartSourceViewModel source, IChartParameterViewModel parameterViewModel, SolidColorBrush lineColorBrush, bool showOnLegend, double fontSize)
        {
            this._parameterViewModel = parameterViewModel;

            // With exactly one parameter, the source's own label and help take precedence and fall
            // back to that single parameter's text when empty; with several parameters each item
            // uses its own parameter's label and help.
            if (source.Parameters.Count == 1)
            {
                _label = string.IsNullOrEmpty(source.Label) ? source.Parameters[0].Label : source.Label;
                _help = string.IsNullOrEmpty(source.Help) ? source.Parameters[0].Help : source.Help;
            }
            else
            {
                _label = parameterViewModel.Label;
                _help = parameterViewModel.Help;
            }

            _colorBrush = lineColorBrush;
            _emphasis = source.Emphasis;
            _fontSize = fontSize;
            // Collapsed rather than Hidden, so an item left off the legend takes no layout space.
            _showOnLegend = showOnLegend ? Visibility.Visible : Visibility.Collapsed;
            // This subscription keeps the item reachable from the parameter view model until
            // Dispose removes it.
            parameterViewModel.PropertyChanged += OnParameterViewModelPropertyChanged;
        }

        private void OnParameterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A Value change also invalidates GaugeValue and ValueVisibility because both
                // derive from Value; a ChangeState change also affects Value, GaugeValue and both
                // visibility properties since they branch on it. Property names not listed here
                // are ignored.
                case "Value":
                    OnPropertyChanged("Value");
                    OnPropertyChanged("GaugeValue");
                    OnPropertyChanged("ValueVisibility");
                    break;

                case "ChangeState":
                    OnPropertyChanged("Value");
                    OnPropertyChanged("GaugeValue");
                    OnPropertyChanged("ChangeState");
                    OnPropertyChanged("ChangeStateImageVisibility");
                    OnPropertyChanged("ValueVisibility");
                    break;

                case "StatusInfo":
                    OnPropertyChanged("StatusInfo");
                    break;

                case "ChangeStateToolTipText":
                    OnPropertyChanged("ChangeStateToolTipText");
                    break;

                case "ChangeStateToolTipTextColor":
                    OnPropertyChanged("ChangeStateToolTipTextColor");
                    break;

                case "ChangeStateColor":
                    OnPropertyChanged("ChangeStateColor");
                    break;

                case "ChangeStateImage":
                    OnPropertyChanged("ChangeStateImage");
                    break;
            }
        }

        public void Dispose()
        {
            _parameterViewModel.PropertyChanged -= OnParameterViewModelPropertyChanged;
        }

        public string Label { get { return this._label; } }
        public string Help { get { return this._help; } }
        public SolidColorBrush ColorBrush { get { return this._colorBrush; } }
        public double FontSize { get { return this._fontSize; } }
        public bool Emphasis { get { return this._emphasis; } }
        public Visibility ShowOnLegend { get { return this._showOnLegend; } }
        public ChangeState ChangeState { get { return _parameterViewModel.ChangeState; } }
        public string StatusInfo { get { return _parameterViewModel.StatusInfo; } }
        public string ChangeStateToolTipText { get { return _parameterViewModel.ChangeStateToolTipText; } }
        public Brush ChangeStateToolTipTextColor { get { return _parameterViewModel.ChangeStateToolTipTextColor; } }
        public object ChangeStateImage { get { return _parameterViewModel.ChangeStateImage; } }
        public Visibility ChangeStateImageVisibility
        {
            get
            {
                // Collapsed only when unmodified and the status code differs from the checked
                // constant; any other change state, or that exact status code, shows the image.
                if ((_parameterViewModel.ChangeState == ChangeState.NotModified) && (int)_parameterViewModel.StatusCode != 0xE00000)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public double ChangeStateImageSize
        {
            get
            {
                // Font sizes of 10 or less get a 10-unit image and larger ones 14; for example a
                // font size of 12 gives 14.
                if(_fontSize <= 10) return 10;
                return 14;
            }
        }

        public Visibility ValueVisibility
        {
            get
            {
                // Only finite values in the NotModified or Warning state defer to the parameter's
                // own visibility; NaN or infinite values, and every other state, collapse the
                // value.
                if (ChangeState == ChangeState.NotModified || ChangeState == ChangeState.Warning)
                {
                    if (!Double.IsNaN(Value) && !Double.IsInfinity(Value))
                    {
                        return _parameterViewModel.Visibility;
                    }
                }
                return Visibility.Collapsed;
            }
        }

        public double GaugeValue
        {
            get
            {
                // Anything that cannot be shown yields positive infinity rather than NaN; for
                // example a stored infinity and a state other than NotModified or Warning both
                // return PositiveInfinity.
                if (ChangeState == ChangeState.NotModified || ChangeState == ChangeState.Warning)
                {
                    if (!Double.IsNaN(Value) && !Double.IsInfinity(Value))
                    {
                        return _parameterViewModel.Value;
                    }
                }
                return Double.PositiveInfinity;
            }
        }

        public double Value
        {
            get
            {
                // Other states return NaN, so the number is treated as absent rather than shown
                // from the parameter.
                if (ChangeState == ChangeState.NotModified || ChangeState == ChangeState.Warning)
                {
                    return _parameterViewModel.Value;
                }
                return Double.NaN;
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate even if the last subscriber detaches in between.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
