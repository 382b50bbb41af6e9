using System.Windows;

namespace Fdi.Ui.View
{
    /// <summary>
    /// A view supporting multi-content using pages, windows, tabs tables, etc.
    /// </summary>
    public interface ITabView
    {
        /// <summary> Gets the number of. </summary>
        /// <value> The count. </value>
        int Count { get; }

        /// <summary> Index of the <paramref name="element"/>. </summary>
        /// <param name="element"> The element. </param>
        /// <returns> The index of <paramref name="element"/>. </returns>
        int IndexOf(UIElement element);

        /// <summary> Inserts. </summary>
        /// <param name="index">   Zero-based index of the. </param>
        /// <param name="element"> The element. </param>
        void Insert(int index, UIElement element);

        /// <summary> Removes x coordinate of the point. </summary>
        /// <param name="element"> The element. </param>
        void Remove(UIElement element);

        /// <summary> Removes at x coordinate of the point. </summary>
        /// <param name="index"> Zero-based index of the. </param>
        void RemoveAt(int index);

        /// <summary> Gets the <see cref="UIElement"/> with the specified index. </summary>
        UIElement this[int index] { get; }

        /// <summary> Contains object. </summary>
        /// <param name="containItem"> The contain item. </param>
        /// <returns> True if it succeeds, false if it fails. </returns>
        bool Contains(object containItem);
    }
}
