/*
 * Base for view models that hold groups of filter items of type T, together with a search text and
 * an all-selected flag. FiltersSource wraps Filters for binding, and each change to SearchText is
 * handed to the subclass through OnSearchTextChanged.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.View.Filters;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal abstract class FilterViewModel<T> : BaseNavigationViewModel
    {
        private ObservableCollection<FilterItemGroup<T>> _Filters = new ObservableCollection<FilterItemGroup<T>>();

        #region Fields

        private string _SearchText;
        private bool _AllSelected;

        #endregion

        #region Properties

        public ObservableCollection<FilterItemGroup<T>> Filters
        {
            get { return _Filters; }
            set { SetProperty(ref _Filters, value); }
        }

        public CollectionViewSource FiltersSource { get; }

        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                // SetProperty reports whether the value changed, so assigning the same text does
                // not start a new search.
                if (SetProperty(ref _SearchText, value)) 
                    OnSearchTextChanged();
            }
        }

        public bool AllSelected
        {
            get { return _AllSelected; }
            set { SetProperty(ref _AllSelected, value); }
        }

        #endregion

        #region Constructors

        protected FilterViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            FiltersSource = new CollectionViewSource {Source = Filters};
            // AllSelected starts true. Its setter only raises change notification and does not
            // touch the filter items.
            AllSelected = true;
        }

        #endregion

        #region Methods

        protected abstract void OnSearchTextChanged();

        #endregion
    }
}
