/*
 * Builds the view model for a grid from its layout description, holding its label, help,
 * visibility, orientation, handling and one child view model per vector. The constructor and later
 * layout updates both go through Update, which applies grid data through UpdateGrid before passing
 * the layout to the base class. Device context, parent layout and renderer state are kept only to
 * hand to each new VectorViewModel. A replacement vector list is fully built before the old vector
 * view models are disposed, and disposing the grid disposes the vectors it currently holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Layout;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Content
{
    internal sealed class GridViewModel : ViewModelBase, IGridViewModel
    {
        #region Fields
        /// <summary>
        /// Shared context passed unchanged to every vector view model created in UpdateGrid.
        /// </summary>
        private readonly DeviceContext _deviceContext;
        private readonly LayoutViewModelBase _parentLayoutViewModel;
        private readonly IUidRendererState _rendererState;
        // grid visibility
        private bool _isVisible;
        private OrientationT _orientation;
        private HandlingT _handling;
        private List<IVectorViewModel> _vectors = new List<IVectorViewModel>();
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Sends the first layout through Update, so a grid without vectors starts with an empty
        /// Vectors list.
        /// </summary>
        internal GridViewModel(GridT grid, DeviceContext deviceContext, LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState)
            : base(rendererState)
        {
            _deviceContext = deviceContext;
            _parentLayoutViewModel = parentLayoutViewModel;
            _rendererState = rendererState;

            Update(grid);
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Disposes the current child vector view models before the base class, since this view
        /// model creates and owns them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_vectors != null)
            {
                foreach (var viewModel in _vectors)
                {
                    viewModel.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        internal override void Update(Object updatedLayout)
        {
            // Layouts that are not GridT skip the grid-specific refresh and only reach the base
            // update.
            if (updatedLayout is GridT gridT)
            {
                UpdateGrid(gridT);
            }

            base.Update(updatedLayout);
        }
        #endregion Public Methods

        #region Private Methods
        private void UpdateGrid(GridT grid)
        {
            Label = grid.Label;
            Help = grid.Help;
            // A grid without a visibility value is shown; only an explicitly specified false hides
            // it.
            IsVisible = !grid.VisibilitySpecified || grid.Visibility;
            _orientation = grid.Orientation;
            _handling = grid.Handling;

            // An empty or missing vector list keeps the previous vectors. Before the first
            // non-empty list, the list stays empty.
            if (grid.VectorList == null || grid.VectorList.Vector == null || !grid.VectorList.Vector.Any())
            {
                return;
            }

            // backup old viewmodels
            var oldVectors = _vectors;
            // Swapping in a fresh list leaves the old one intact until all the new view models
            // exist.
            _vectors = new List<IVectorViewModel>();

            // create viewmodels for the new vectors (will be added to the visual tree)
            foreach (var uidVector in grid.VectorList.Vector)
            {
                // Each vector receives the grid's handling along with the shared context.
                _vectors.Add(new VectorViewModel(uidVector, grid.Handling, _deviceContext, _parentLayoutViewModel,_rendererState));
            }

            // now dispose old viewmodels and stop all updates to it
            if (oldVectors != null)
            {
                // The old view models are disposed only after their replacements are built, so
                // they stop receiving updates.
                foreach (var viewModel in oldVectors)
                {
                    viewModel.Dispose();
                }
                oldVectors.Clear();
            }

            // note: when we change the vector list we avoid sending property changed events on each vector and
            // we avoid sending property changed events for every iteratons
            OnPropertyChanged("Vectors");
            OnPropertyChanged("Handling");
            OnPropertyChanged("Orientation");
        }
        #endregion Private Methods

        #region ViewBinding Methods and Properties

        #region IGridViewModel

        /// <inheritdoc/>
        public new ILayoutViewModelBase ParentViewModel
        {
            get { return _parentLayoutViewModel; }
        }

        /// <inheritdoc/>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                // Visibility is derived from _isVisible, so bindings to it must be notified as
                // well.
                OnPropertyChanged("IsVisible");
                OnPropertyChanged("Visibility");
            }
        }

        /// <inheritdoc/>
        public System.Windows.Visibility Visibility
        {
            get
            {
                // Hidden, unlike Collapsed, keeps the grid's layout space while it is not shown.
                return _isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        /// <inheritdoc/>
        public ReadOnlyCollection<IVectorViewModel> Vectors
        {
            get
            {
                // Returns a read-only wrapper over the current list; a wrapper taken before a
                // replacement keeps pointing at the old, cleared list.
                return _vectors.AsReadOnly();
            }
        }

        /// <inheritdoc/>
        public OrientationT Orientation
        {
            get
            {
                return _orientation;
            }
        }

        /// <inheritdoc/>
        public HandlingT Handling
        {
            get
            {
                return _handling;
            }
        }
        #endregion IGridViewModel

        #endregion ViewBinding Methods and Properties
    }
}
