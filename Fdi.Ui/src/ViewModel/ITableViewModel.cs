using System.Collections.ObjectModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a table view-model interface.
    /// </summary>
    public interface ITableViewModel : ILayoutViewModelBase, IMenuItemViewModel
    {
        /// <summary>
        /// Gets the header for the label column.
        /// </summary>
        /// <value>Column header text for the label column.</value>
        string LabelHeaderText { get; }

        /// <summary>
        /// Gets the header for the value column.
        /// </summary>
        /// <value>Column header text for the value column.</value>
        string ValueHeaderText { get; }

        /// <summary>
        /// Gets the header for the unit column.
        /// </summary>
        /// <value>Column header text for the unit column.</value>
        string UnitHeaderText { get; }

        /// <summary>
        /// Gets the header for the status column.
        /// </summary>
        /// <value>Column header text for the status column.</value>
        string StatusHeaderText { get; }

        /// <summary>
        /// Whether to activate the menu on initial layout update process.
        /// </summary>
        /// <remarks>
        /// This value shall be set to true whenever this table is selected to display menu layout for
        /// the first time.
        ///  <para>
        /// The value shall be read only and cannot be updated to false during the lifetime of the UIP.
        /// </para>
        /// </remarks>
        bool ActivateMenuOnInitialLayoutUpdateProcess { get;}

        /// <summary>
        /// Gets the children.
        /// </summary>
        ReadOnlyObservableCollection<IViewModelBase> Children { get;}

        /// <summary>
        /// Method to call when ActivateMenuOnInitialLayoutUpdateProcess is true and the initial
        /// LayoutUpdate process will be started immediately (i.e. BU side setup finished ), and this
        /// UIP is ready to process BU update changes.  Proper UI should be displayed to block user
        /// action.
        /// </summary>
        /// <param name="continuation">The continuation to execute after the menu is deactivated to
        /// pass the status of the menu activation.
        ///
        /// If it the the initialize process is interrupted by the framework, the framework will
        /// execute this continuation with the value of false to indicate proper clean up and
        /// preparation for new menu to be displayed. Else if the continuation has the value of true
        /// meaning the UIP can proceed with this layout. </param>
        // ReSharper disable once InconsistentNaming
        void ActivateMenu(System.Action<bool> continuation);

        /// <summary>
        /// Method to call when ActivateMenuOnInitialLayoutUpdateProcess is true and the initial update
        /// process is completed.
        /// </summary>
        void DeactivateMenu();
        /// <summary>
        /// Creates the child view model and view.
        /// </summary>
        /// <param name="newItem">The new item.</param>
        /// <param name="viewModel">The view model.</param>
        /// <param name="view">The view.</param>
        void CreateChildViewModelAndView(object newItem, out IViewModelBase viewModel, out System.Windows.UIElement view);
        /// <summary>
        /// Removes the child view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        void RemoveChildViewModel(IViewModelBase viewModel);
    }
}
