/*
 * WPF code-behind for a view that overrides Tab and Shift+Tab inside a list box whose items hold
 * buttons. On key down, the handler scans the item containers to find the item whose first button
 * has focus. It then moves focus to the neighbouring item's button or hands it back to normal
 * traversal. A recursive visual-tree search finds the button inside each container, and if no
 * button in the list has focus the key is left alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenbeFen.DtmAdapter.UserInterface;

/// <summary>
/// This class represents a user interface of a device type manager.
/// </summary>
internal partial class GuiAdapterView
{
    public GuiAdapterView()
    {
        // Loads the view's XAML markup and must run before any element defined there is used.
        InitializeComponent();
    }

    /// <summary>
    /// KeyDown event is used to move the focus between the buttons inside of the listbox on tab and shift+tab
    /// </summary>
    /// <param name="sender">listbox</param>
    /// <param name="e">event arguments</param>
    private void CustomActionsListBox_OnKeyDown(object sender, KeyEventArgs e)
    {
        ListBox customActionsListBox = (ListBox)sender;
        // Scans the containers from index 0 for the item whose first button has focus; with three
        // items and the second one focused, the loop stops at index 1. A container that isn't
        // generated gives null here, and that item counts as unfocused.
        var index = 0;
        var container = (ListBoxItem)customActionsListBox.ItemContainerGenerator.ContainerFromIndex(0);
        var focusOfListBox = FindVisualChild<Button>(container);
        while (focusOfListBox == null || !focusOfListBox.IsFocused)
        {
            index++;
            if (index >= customActionsListBox.Items.Count)
            {
                // No item's button has focus, so the key is left unhandled.
                return;
            }
            container = (ListBoxItem)customActionsListBox.ItemContainerGenerator.ContainerFromIndex(index);
            focusOfListBox = FindVisualChild<Button>(container);
        }
        if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
        {
            if (focusOfListBox.IsFocused)
            {
                // Shift+Tab on any item but the first goes to the previous item's button if it is
                // enabled; if it is disabled, focus is moved in the Next direction instead.
                if (index != 0 && index <= customActionsListBox.Items.Count - 1)
                {
                    container = (ListBoxItem)customActionsListBox.ItemContainerGenerator.ContainerFromIndex(index-1);
                    Button b = FindVisualChild<Button>(container);
                    if (b.IsEnabled)
                    {
                        b.Focus();
                    }
                    else
                    {
                        focusOfListBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                    e.Handled = true;
                    return;
                }
                // On the first item, Shift+Tab moves focus in the Next direction and marks the key
                // handled.
                focusOfListBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }
        }
        else if (e.Key == Key.Tab)
        {
            if (focusOfListBox.IsFocused)
            {
                // Tab moves to the next item's button unless the focused one is last. With three
                // items, index 1 goes to 2, while index 2 leaves the key unhandled so default tab
                // navigation carries focus out of the list.
                if (index < customActionsListBox.Items.Count - 1)
                {
                    container = (ListBoxItem)customActionsListBox.ItemContainerGenerator.ContainerFromIndex(index + 1);
                    focusOfListBox = FindVisualChild<Button>(container);
                    focusOfListBox.Focus();
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
                return;
            }
        }
        else
        {
            e.Handled = false;
        }
    }

    /// <summary>
    /// Helper function to refer children object in visual tree
    /// </summary>
    /// <typeparam name="TChildItem">Type of children(Button)</typeparam>
    /// <param name="obj">parent object(ListBoxItem)</param>
    /// <returns>Child object</returns>
    private TChildItem? FindVisualChild<TChildItem>(DependencyObject obj)
        where TChildItem : DependencyObject
    {
        if (obj == null)
        {
            return null;
        }
        // Searches depth first: each child is tested before its own descendants, so the first
        // match in tree order is returned, or null if there is none.
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(obj, i);

            if (child != null && child is TChildItem item)
            {
                return item;
            }

            TChildItem? childOfChild = FindVisualChild<TChildItem>(child);

            if (childOfChild != null)
            {
                return childOfChild;
            }
        }
        return null;
    }
}
