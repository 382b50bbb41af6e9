/*
 * Turns a grid view model's list of vectors into a WPF DataGrid, and rebuilds the grid whenever
 * the view model raises LayoutUpdated. Each rebuild clears the grid, then lays the vectors out as
 * columns (vertical) or as rows (horizontal). In both layouts the rows are GridViewRow objects
 * keyed by column index, and each GridViewRowTemplateColumn takes the item at its own index from a
 * row. A separate handler turns check box changes inside a bit-enumeration combo box into a new
 * bitmask, written back through the parameter view model's prepare and complete modification
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.ContentViews.Grid
{
    internal partial class GridView
    {
        private readonly IGridViewModel _viewModel;

        public GridView(IGridViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            
            DataContext = viewModel;

            // Every later layout change from the view model rebuilds the whole grid from scratch.
            viewModel.LayoutUpdated += (sender, args) => ProcessLayoutUpdate();

            // Build once now, since the view model may already hold vectors before any
            // LayoutUpdated is raised.
            ProcessLayoutUpdate();
        }

        private void ProcessLayoutUpdate()
        {
            //clear out the previous dataGrid data/ columns
            dataGrid.ItemsSource = null;
            // ItemsSource is released first because WPF does not allow Items.Clear while an
            // ItemsSource is in use. Old columns must go too, since both builders only ever add
            // columns.
            dataGrid.Items.Clear();
            dataGrid.Columns.Clear();

            // With no vectors the grid stays empty: no columns, no rows, and the header visibility
            // left as last set.
            if (_viewModel.Vectors == null || !_viewModel.Vectors.Any())
                return;

            // An orientation other than Horizontal or Vertical leaves the grid cleared.
            switch (_viewModel.Orientation)
            {
                case Fdi.Ui.DataModel.OrientationT.Horizontal:
                    BuildHorizontalDataGrid();
                    break;
                case Fdi.Ui.DataModel.OrientationT.Vertical:
                    BuidVerticalDataGrid();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Vertical layout: one column per vector, with the vector as header, and one row per item
        /// index. Example: vectors holding 3, 5 and null items give three columns and five rows;
        /// rows 3 and 4 carry only the second vector's items, so the other cells in those rows
        /// render nothing.
        /// </summary>
        private void BuidVerticalDataGrid()
        {
            dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            // Row headers are not used here, and clearing the template undoes what a previous
            // horizontal build set.
            dataGrid.RowHeaderTemplate = null; 

            //each vector will have a content in a row. 
            int columnIndex = 0;
            foreach (var vector in _viewModel.Vectors)
            {
                // The column index is the vector's position in Vectors, which is the same key the
                // inner loop below uses when filling each row.
                dataGrid.Columns.Add(new GridViewRowTemplateColumn(columnIndex++)
                                     {
                                         Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
                                         Header = vector,
                                         HeaderTemplate = FindResource("GridViewColumnHeaderTemplate") as DataTemplate,
                                         CellTemplateSelector = FindResource("GridViewCellTemplateSelector") as DataTemplateSelector,
                                         CellEditingTemplateSelector = FindResource("GridViewCellEdittingTemplateSelector") as DataTemplateSelector
                                     });
            }

            // When no vector has Items, which happens if every vector's Items is null, the row count is 0.
            int numberOfRows = _viewModel.Vectors.Where(vectorViewModel=> vectorViewModel?.Items!=null).Select(vectorViewModel => vectorViewModel.Items.Count).DefaultIfEmpty(0).Max();

            List<GridViewRow> items = new List<GridViewRow>(numberOfRows);
            for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++)
            {
                GridViewRow currentRow = new GridViewRow();
                items.Add(currentRow);
                // Cells are keyed by vector position, so a vector shorter than the current row
                // index just leaves a gap in that row.
                for (var columnVectorIndex = 0; columnVectorIndex < _viewModel.Vectors.Count; columnVectorIndex++)
                {
                    var vector = _viewModel.Vectors[columnVectorIndex];
                    if( vector.Items !=null 
                        && rowIndex < vector.Items.Count )
                    {
                        //our inner items are the columns being set.
                        currentRow.AddItem( columnVectorIndex,vector.Items[rowIndex] );
                    }
                }
            }

            // When every vector's label is empty, the headers would show nothing, so all headers
            // are hidden.
            if( _viewModel.Vectors.All(item => item.Label == string.Empty) )
            {
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.None;
            }

            // ItemsSource is set last, after all columns exist, so rows are generated against the
            // finished column set.
            dataGrid.ItemsSource = items;
        }

        /// <summary>
        /// Horizontal layout: one row per vector, with the vector as row header, and one column per
        /// item index up to the longest vector. Example: vectors holding 2 and 4 items give two
        /// rows and four columns; the first row's columns 2 and 3 stay empty.
        /// </summary>
        private void BuildHorizontalDataGrid()
        {
            // Only row headers are shown, and the columns get an empty header.
            dataGrid.HeadersVisibility = DataGridHeadersVisibility.Row;

            //max index of items in the items list. This equals the number of columns we need to add to our datagrid.
            int columnCount = _viewModel.Vectors.Where(vectorViewModel => vectorViewModel?.Items!=null).Select(vectorViewModel => vectorViewModel.Items.Count).DefaultIfEmpty(0).Max();

            //now lets add our columns to the grid based on the number of vector items.
            for (var columnIndex = 0; columnIndex < columnCount; columnIndex++)
            {
                // Unlike the vertical layout, no header template is given, since column headers
                // are hidden here.
                dataGrid.Columns.Add(new GridViewRowTemplateColumn(columnIndex)
                                     {
                                         Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
                                         Header = string.Empty,
                                         CellTemplateSelector = FindResource( "GridViewCellTemplateSelector") as DataTemplateSelector,
                                         CellEditingTemplateSelector = FindResource("GridViewCellEdittingTemplateSelector") as DataTemplateSelector
                                     });
            }

            //now lets build our rows.
            List<GridViewRow> rows = new List<GridViewRow>(_viewModel.Vectors.Count);
            // Rows follow the order of Vectors, so a row's position matches its vector's position.
            foreach (IVectorViewModel vector in _viewModel.Vectors)
            {
                //new row
                GridViewRow currentRow = new GridViewRow
                                         {
                                             RowHeader = vector
                                         };
                rows.Add(currentRow);

                //add the cells to the row
                for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    // Items past a vector's count are not added. GridViewRow returns null for a
                    // missing index, and the column then renders no element.
                    if (vector.Items != null 
                        && columnIndex < vector.Items.Count)
                    {
                        currentRow.AddItem(columnIndex, vector.Items[columnIndex]);
                    }
                }
            }

            // Same rule as the vertical layout: if all labels are empty, the row headers are
            // hidden as well.
            if( _viewModel.Vectors.All(item => item.Label == string.Empty) )
            {
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.None;
            }

            dataGrid.ItemsSource = rows;
            // The row header template is applied after the rows are bound; it renders each row's
            // RowHeader vector.
            dataGrid.RowHeaderTemplate = FindResource("RowHeaderTemplate") as DataTemplate;
        }

        /// <summary>
        /// Handles a check box inside a bit-enumeration combo box item. It finds the owning
        /// ComboBox, checks that its view model may be modified, then sets or clears that item's
        /// bits in the parameter's current value.
        /// </summary>
        private void CheckBox_StateChanged(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) IsChecked carries no set-or-clear decision, so it is
            // ignored.
            if (sender is not CheckBox checkBoxChanged
                || checkBoxChanged.IsChecked == null)
                return;

            // Changes raised before this view has finished initializing are ignored.
            if (!IsInitialized)
                return;

            //we need to find the combo box that this check box belongs to. The box's data context is the parameter view model.
            DependencyObject parent = VisualTreeHelper.GetParent(checkBoxChanged);
            // Walk up the visual tree to the enclosing ComboBoxItem; reaching the root without
            // finding one ends the walk with null.
            while (parent != null)
            {
                if (parent is ComboBoxItem)
                    break;

                parent = VisualTreeHelper.GetParent(parent);
            }

            //we didnt find it.
            if (parent == null)
                return;

            // The item container leads back to its ComboBox, whose DataContext is expected to be
            // the parameter view model.
            if (ItemsControl.ItemsControlFromItemContainer(parent as ComboBoxItem) is not ComboBox parentComboBox)
                return;

            // Changes made while IsUpdatingServerValue is set are not turned into a modification.
            if (parentComboBox.DataContext is not IBitEnumerationViewModel parameterViewModel
                || parameterViewModel.IsUpdatingServerValue)
                return;

            // The check box's Tag carries the enumeration item whose Value is the bit mask to set
            // or clear.
            if (checkBoxChanged.Tag is not IBitEnumerationItemViewModel selectedEnumItem)
                return;

            // A modification starts only from Displaying or UpdateFailed; in every other state the
            // change is dropped and nothing is written.
            switch (parameterViewModel.ModificationState)
            {
                case ModificationState.Displaying:
                case ModificationState.UpdateFailed:
                    // The callback acts only if the view model reports DataIsModified by then, and
                    // its exception argument is not examined. IsChecked is read when the callback
                    // runs, not when the event fired.
                    parameterViewModel.PrepareModification((exception) =>
                                                           {
                                                               if( parameterViewModel.ModificationState == ModificationState.DataIsModified )
                                                               {
                                                                   var toUpdate = selectedEnumItem.Value;
                                                                   // With no current value, the result is the item's
                                                                   // bits when checked or 0 when unchecked; otherwise
                                                                   // the bits are ORed in or masked out. Example:
                                                                   // current 0b0101 and item 0b0010 give 0b0111 when
                                                                   // checked, and unchecking on 0b0111 gives 0b0101.
                                                                   var newValue = !parameterViewModel.CurrentValue.HasValue
                                                                               ? checkBoxChanged.IsChecked.Value ? toUpdate : 0
                                                                               : checkBoxChanged.IsChecked.Value
                                                                                    ? parameterViewModel.CurrentValue.Value | toUpdate
                                                                                        : parameterViewModel.CurrentValue.Value & ~toUpdate;
                                                                   parameterViewModel.CompleteModification(newValue, null);
                                                               }
                                                           });
                    break;
                case ModificationState.PreparingForModification:
                case ModificationState.DataIsModified:
                case ModificationState.BeingSaved:
                default:
                    return;
            }
        }
    }
}
