using System;
using ZenbeFen.DtmManager.Environment.Mvvm;

namespace ZenbeFen.DtmManager.View.Filters
{
    /// <summary>
    /// One choice of a filter group: shown with its text, selected at first; a list row passes the item when the
    /// item is selected and accepts the row.
    /// </summary>
    internal abstract class FilterItem<T> : BaseViewModel
    {
        private bool _IsSelected = true;

        protected FilterItem(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (SetProperty(ref _IsSelected, value))
                    SelectionChanged?.Invoke();
            }
        }

        public event Action SelectionChanged;

        public abstract bool TryAccept(T item);

        /// <summary>
        /// Two items of the same kind with the same text filter alike (one per manufacturer, protocol, ...).
        /// </summary>
        public bool IsSameFilterAs(FilterItem<T> other)
        {
            return other != null && other.GetType() == GetType() && other.Text == Text;
        }

        protected static bool Contains(string text, string part)
        {
            return text != null && text.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
