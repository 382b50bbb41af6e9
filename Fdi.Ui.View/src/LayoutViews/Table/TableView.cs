using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews.Table
{
    /// <summary>
    /// A menu of style TABLE: a tree list with the columns label, value, unit and status (headers
    /// from the view model), whose one top row is the table itself, opened at once so that its
    /// items are read and shown as rows.
    /// </summary>
    internal sealed class TableView : TreeListView, IDisposable
    {
        private readonly TableItemView _rootItem;

        public TableView(ITableViewModel viewModel)
        {
            DataContext = viewModel;
            Columns.Add(CreateColumn(viewModel.LabelHeaderText, nameof(IViewModelBase.Label)));
            Columns.Add(CreateColumn(viewModel.ValueHeaderText, "DisplayValue"));
            Columns.Add(CreateColumn(viewModel.UnitHeaderText, nameof(IParameterViewModelBase.Unit)));
            Columns.Add(CreateColumn(viewModel.StatusHeaderText, nameof(IParameterViewModelBase.StatusInfo)));

            _rootItem = new TableItemView(viewModel);
            Items.Add(_rootItem);
            _rootItem.IsExpanded = true;
        }

        private static GridViewColumn CreateColumn(string header, string path)
        {
            return new GridViewColumn
            {
                Header = header,
                DisplayMemberBinding = new Binding(path) { Mode = BindingMode.OneWay }
            };
        }

        public void Dispose()
        {
            Items.Clear();
            _rootItem.Dispose();
        }
    }
}
