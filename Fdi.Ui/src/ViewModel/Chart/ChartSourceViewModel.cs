/*
 * Keeps the view model of one chart source in step with its ChartSourceT layout. The constructor
 * takes only the name, and the layout arrives through Update. Until then the display properties
 * use defaults: visible, no emphasis, no color and no line type. Update matches the parameter view
 * models by node path and reports the added and removed ones to its caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// One source of a chart: the parameters it plots, its vertical axis and how its lines look.
    /// </summary>
    internal sealed class ChartSourceViewModel : ViewModelBase, IChartSourceViewModel
    {
        private readonly IUidRendererState _rendererState;
        private readonly ChartViewModel _chart;
        private readonly ObservableCollection<IChartParameterViewModel> _parameters = new ObservableCollection<IChartParameterViewModel>();
        /// <summary>
        /// Null until the first Update, so each getter below checks for null.
        /// </summary>
        private ChartSourceT _source;

        internal ChartSourceViewModel(IUidRendererState rendererState, ChartViewModel chart, ChartSourceT source)
            : base(rendererState)
        {
            _rendererState = rendererState;
            _chart = chart;
            Name = source.Name;
            Parameters = new ReadOnlyObservableCollection<IChartParameterViewModel>(_parameters);
        }

        public string Name { get; }

        /// <summary>
        /// The source is hidden only when the layout sets Visibility explicitly to false.
        /// </summary>
        public bool IsVisible => _source == null || !_source.VisibilitySpecified || _source.Visibility;

        public bool Emphasis => _source != null && _source.Emphasis;

        public string LineColorName => _source?.LineColor;

        public Color? LineColor
        {
            get
            {
                if (string.IsNullOrEmpty(_source?.LineColor))
                {
                    return null;
                }

                try
                {
                    // Accepts names such as "Red" or hex values such as "#FF0000". A string it
                    // cannot parse throws FormatException, which is handled below, so the line is
                    // drawn with no color set instead of failing.
                    return ColorConverter.ConvertFromString(_source.LineColor) as Color?;
                }
                catch (FormatException)
                {
                    Trace(Frame.TraceEventTypes.Warning, "Invalid LineColor value recevied for chart source {0}: {1}", Name, _source.LineColor);
                    return null;
                }
            }
        }

        /// <summary>
        /// Null when the layout leaves LineType unset, because LineType would then hold its default
        /// value, not a chosen one.
        /// </summary>
        public LineTypeT? LineType => _source != null && _source.LineTypeSpecified ? _source.LineType : (LineTypeT?)null;

        public IAxisViewModel VerticalAxis { get; private set; }

        public ReadOnlyObservableCollection<IChartParameterViewModel> Parameters { get; }

        /// <summary>
        /// The cast holds because only ChartParameterViewModel instances are ever added to
        /// _parameters.
        /// </summary>
        internal IEnumerable<ChartParameterViewModel> ParameterViewModels => _parameters.Cast<ChartParameterViewModel>();

        /// <summary>
        /// Takes a new layout of the source. Parameters are matched by node path: kept ones get
        /// the new layout, new ones are created, and the ones no longer listed are returned as
        /// removed (the chart uninitializes them).
        /// </summary>
        internal void Update(ChartSourceT source, out IList<ChartParameterViewModel> added, out IList<ChartParameterViewModel> removed)
        {
            _source = source;
            Label = source.Label;
            Help = source.Help;
            // Looked up by AxisRef on the owning chart on every update, so a changed axis
            // reference rebinds the source.
            VerticalAxis = source.VerticalAxis == null ? null : _chart.FindAxisByName(source.VerticalAxis.AxisRef);

            added = new List<ChartParameterViewModel>();
            removed = new List<ChartParameterViewModel>();
            // Null entries and entries without a node path are dropped, and a missing list counts
            // as empty; in that case every existing parameter ends up in removed.
            var newParameters = (source.Parameter ?? new ParameterT[0]).Where(p => p != null && !string.IsNullOrEmpty(p.NodePath)).ToList();
            // Loops over a copy, because removing items from _parameters inside the loop would
            // otherwise break the enumeration.
            foreach (var existing in ParameterViewModels.ToList())
            {
                // Removing each match from newParameters pairs duplicate paths one to one. With
                // existing A, A and new A, the first existing A is updated and the second is
                // removed. With existing A and new A, A, the second new A is created and returned
                // in added.
                var match = newParameters.FirstOrDefault(p => p.NodePath == existing.NodePath);
                if (match == null)
                {
                    _parameters.Remove(existing);
                    removed.Add(existing);
                }
                else
                {
                    existing.UpdateParameter(match);
                    newParameters.Remove(match);
                }
            }

            foreach (var parameter in newParameters)
            {
                var parameterViewModel = new ChartParameterViewModel(_rendererState, _chart, parameter);
                _parameters.Add(parameterViewModel);
                added.Add(parameterViewModel);
            }

            // Raised for every derived property, because each of them reads _source, which Update
            // has just replaced.
            OnPropertyChanged(nameof(IsVisible));
            OnPropertyChanged(nameof(Emphasis));
            OnPropertyChanged(nameof(LineColor));
            OnPropertyChanged(nameof(LineColorName));
            OnPropertyChanged(nameof(LineType));
            OnPropertyChanged(nameof(VerticalAxis));
        }
    }
}
