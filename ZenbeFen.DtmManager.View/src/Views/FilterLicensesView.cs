/*
 * Binds the license filter panel to its view model and handles select-all by toggling the view
 * model's AllSelected flag, then pushing the new value to every license device type filter group
 * through the base class.
 */
namespace ZenbeFen.DtmManager.View.Views
{
    using System.Collections.Generic;
    using System.Windows;
    using ZenbeFen.DtmManager.View.Filters;
    using ZenbeFen.DtmManager.View.ViewModels;

    internal class FilterLicensesView : FilterView
    {
        private readonly FilterLicensesViewModel _ViewModel;

        public FilterLicensesView(FilterLicensesViewModel viewModel)
        {
            this._ViewModel = viewModel;
            this.DataContext = this._ViewModel;
        }

        /// <summary>
        /// Selects all.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        protected override void SelectAll(object sender, RoutedEventArgs e)
        {
            var filterSource = this._ViewModel.FiltersSource.Source as IEnumerable<FilterItemGroup<LicenseDeviceTypeViewModel>>;

            // If the source is not a sequence of license device type groups, or is null, the cast
            // yields null and AllSelected stays unchanged.
            if (filterSource == null)
            {
                return;
            }

            this._ViewModel.AllSelected = !this._ViewModel.AllSelected;
            SetAllFilterItems(filterSource, this._ViewModel.AllSelected);
        }
    }
}
