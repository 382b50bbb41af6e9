/*
 * Row presenter for the table tree that adds an IsSelected dependency property and redraws
 * parameter rows whenever that property changes.
 */
using System.Windows;
using System.Windows.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews.Table
{
    public class TableViewRowPresenter : GridViewRowPresenter
    {
        /// <summary>
        /// Every change of the value runs OnIsSelectedChanged, whatever the new value is.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TableViewRowPresenter), new UIPropertyMetadata(OnIsSelectedChanged));

        public TableViewRowPresenter()
        {
            // Takes the resource keyed by GridViewRowPresenter, since implicit styles do not match
            // derived types.
            SetResourceReference(StyleProperty, typeof(GridViewRowPresenter));
        }

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        private static void OnIsSelectedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Menu rows and content that is not a parameter view model are left untouched.
            if (source is TableViewRowPresenter presenter &&
                presenter.Content is IParameterViewModelBase parameterViewModel &&
                parameterViewModel.UiTemplateType != UiTemplateType.Menu)
            {
                // Redisplay of parameters is only to be done in case of toggling statuses, no action taken for other item types. Clear the content before updating
                presenter.Content = null;
                presenter.Content = parameterViewModel;
            }
        }
    }
}
