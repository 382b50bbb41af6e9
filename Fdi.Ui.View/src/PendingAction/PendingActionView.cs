/*
 * Builds the screen for a pending action in code, with no XAML. It is a dock panel whose top child
 * is the wrapped prompt, whose bottom child is a right-aligned row of buttons generated from the
 * view model's Buttons collection, and whose last child fills the remaining space with the current
 * request. Every part binds to the IPendingActionViewModel set as DataContext, so a new current
 * request or button list updates the screen without rebuilding it. A nested DataTemplateSelector
 * chooses the request's look from its type, building each template with FrameworkElementFactory.
 * Dispose clears the children and drops the DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.PendingAction;

namespace Fdi.Ui.View.PendingAction
{
    /// <summary>
    /// The screen of a running EDD method (a pending action): the prompt of the current request at
    /// the top, the request itself in the middle (the parameter, text, number, date, enumeration item,
    /// selection or bits to enter, the menu to show, or its label and help), and its buttons (abort,
    /// next, the menu's own) at the bottom.
    /// </summary>
    internal sealed class PendingActionView : DockPanel, IDisposable
    {
        public PendingActionView(IPendingActionViewModel viewModel)
        {
            DataContext = viewModel;
            // With LastChildFill only the child added last fills the space, so the request control
            // is added after both docked parts; added earlier, it would dock left and the buttons
            // would take the rest.
            LastChildFill = true;
            SetBinding(IsEnabledProperty, nameof(IPendingActionViewModel.IsEnabled));

            var prompt = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            prompt.SetBinding(TextBlock.TextProperty, nameof(IPendingActionViewModel.Prompt));
            SetDock(prompt, Dock.Top);
            Children.Add(prompt);

            // The ItemsPanel below swaps the default vertical panel for a horizontal StackPanel,
            // so the buttons line up side by side.
            var buttons = new ItemsControl { Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right };
            var buttonPanel = new FrameworkElementFactory(typeof(StackPanel));
            buttonPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.ItemsPanel = new ItemsPanelTemplate(buttonPanel);
            buttons.ItemTemplate = CreateButtonTemplate();
            buttons.SetBinding(ItemsControl.ItemsSourceProperty, nameof(IPendingActionViewModel.Buttons));
            SetDock(buttons, Dock.Bottom);
            Children.Add(buttons);

            // The selector picks the template from the runtime type of the request object bound as
            // Content.
            var request = new ContentControl { Margin = new Thickness(4), ContentTemplateSelector = new ActionRequestTemplateSelector() };
            request.SetBinding(ContentControl.ContentProperty, nameof(IPendingActionViewModel.CurrentActionRequest));
            Children.Add(request);
        }

        private static DataTemplate CreateButtonTemplate()
        {
            // Each generated button binds its text, command and command parameter to one
            // ButtonViewModel item of the Buttons collection.
            var button = new FrameworkElementFactory(typeof(Button));
            // The 4-unit left margin separates neighbouring buttons; MinWidth 75 keeps short
            // captions from giving narrow buttons.
            button.SetValue(MarginProperty, new Thickness(4, 0, 0, 0));
            button.SetValue(MinWidthProperty, 75.0);
            button.SetBinding(ContentControl.ContentProperty, new Binding(nameof(ButtonViewModel.ButtonText)));
            button.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, new Binding(nameof(ButtonViewModel.Command)));
            button.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandParameterProperty, new Binding(nameof(ButtonViewModel.CommandParameter)));
            return new DataTemplate { VisualTree = button };
        }

        public void Dispose()
        {
            // Clearing the children releases the prompt, buttons and request controls, and a null
            // DataContext leaves their bindings with no view model to read.
            Children.Clear();
            DataContext = null;
        }

        /// <summary>Shows each kind of request with what it carries.</summary>
        private sealed class ActionRequestTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Cases are tested top to bottom, so a request matching several types gets the
                // first listed template; any other request, null included, gets only its label and
                // help.
                switch (item)
                {
                    case ParameterInputRequestViewModel _:
                        return Presenter(nameof(ParameterInputRequestViewModel.ParameterView));
                    case MenuDisplayRequestViewModel _:
                        return Presenter(nameof(MenuDisplayRequestViewModel.UidRenderer));
                    case BitEnumInputRequestViewModel _:
                        return BitEnumerationTemplate();
                    case TextInputRequestViewModelBase _:
                        return InputTemplate(typeof(TextBox), TextBox.TextProperty, nameof(TextInputRequestViewModelBase.Value));
                    case EnumInputRequestViewModel _:
                        // The ComboBox lists Enumerations, shows each item's Label and binds the
                        // chosen object itself, while the ListBox below binds only the index into
                        // Options.
                        return InputTemplate(typeof(ComboBox), System.Windows.Controls.Primitives.Selector.SelectedItemProperty,
                            nameof(EnumInputRequestViewModel.SelectedItem), nameof(EnumInputRequestViewModel.Enumerations), "Label");
                    case SelectionRequestViewModel _:
                        return InputTemplate(typeof(ListBox), System.Windows.Controls.Primitives.Selector.SelectedIndexProperty,
                            nameof(SelectionRequestViewModel.SelectedIndex), nameof(SelectionRequestViewModel.Options));
                    default:
                        return LabelHelpTemplate();
                }
            }

            /// <summary>The request's label and help above an editor whose value is bound both ways to the request.</summary>
            private static DataTemplate InputTemplate(Type editorType, DependencyProperty valueProperty, string valuePath,
                string itemsPath = null, string displayMemberPath = null)
            {
                // Starting from the label and help template puts the editor below the help text in
                // the same stack panel.
                var template = LabelHelpTemplate();
                var editor = new FrameworkElementFactory(editorType);
                editor.SetBinding(valueProperty, new Binding(valuePath)
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                // Only list editors get an items path; the TextBox case passes none.
                if (itemsPath != null)
                {
                    editor.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(itemsPath));
                }

                if (displayMemberPath != null)
                {
                    editor.SetValue(ItemsControl.DisplayMemberPathProperty, displayMemberPath);
                }

                template.VisualTree.AppendChild(editor);
                return template;
            }

            /// <summary>
            /// Parameter and menu requests bring their own view, which the ContentPresenter shows
            /// as is.
            /// </summary>
            private static DataTemplate Presenter(string viewProperty)
            {
                var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
                presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(viewProperty));
                return new DataTemplate { VisualTree = presenter };
            }

            private static DataTemplate BitEnumerationTemplate()
            {
                // One check box per bit description; each box writes its state back to
                // CheckedState through the two-way binding.
                var list = new FrameworkElementFactory(typeof(ItemsControl));
                list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(BitEnumInputRequestViewModel.BitEnumDescriptions)));
                var checkBox = new FrameworkElementFactory(typeof(CheckBox));
                checkBox.SetBinding(ContentControl.ContentProperty, new Binding(nameof(BitEnumDescription.Description)));
                checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
                    new Binding(nameof(BitEnumDescription.CheckedState)) { Mode = BindingMode.TwoWay });
                list.SetValue(ItemsControl.ItemTemplateProperty, new DataTemplate { VisualTree = checkBox });
                return new DataTemplate { VisualTree = list };
            }

            private static DataTemplate LabelHelpTemplate()
            {
                // Every call builds new factories, so InputTemplate can append an editor to its
                // own copy without changing any other template.
                var panel = new FrameworkElementFactory(typeof(StackPanel));
                var label = new FrameworkElementFactory(typeof(TextBlock));
                label.SetBinding(TextBlock.TextProperty, new Binding(nameof(IViewModelBase.Label)));
                label.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                panel.AppendChild(label);
                var help = new FrameworkElementFactory(typeof(TextBlock));
                help.SetBinding(TextBlock.TextProperty, new Binding(nameof(IViewModelBase.Help)));
                help.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
                panel.AppendChild(help);
                return new DataTemplate { VisualTree = panel };
            }
        }
    }
}
