/*
 * The constructor lays label, value editor, unit and change-state icon into four columns, all
 * bound through DataContext to one view model. CreateValueEditor picks the editor. The text box
 * and combo box edit in two steps: PrepareModification when focus arrives or the drop-down opens,
 * then completion or cancellation only while ModificationState is ModificationPending. The check
 * box prepares and completes within one click through a callback. The width properties let a
 * caller align several rows or close a column. ParameterEditorConverter, for example, sets label
 * and unit to 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Fdi.Ui.View.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.ContentViews
{
    /// <summary>
    /// A parameter of the layout in one row: label, value, unit and change-state icon, each in a
    /// column whose width the panel sets (LabelLength, UnitLength, StatusiconLength) so that the
    /// parameters of a column line up. The value is edited as its view model's kind allows: a text
    /// box (numbers, strings, octets, dates), a combo box (enumerations) or a check box (booleans);
    /// a bit enumeration shows its value as text. Editing runs the view model's modification steps:
    /// prepare on entering, complete with the parsed value on Enter or on leaving, cancel on Escape.
    /// </summary>
    internal sealed class ParameterView : System.Windows.Controls.Grid, IDisposable
    {
        private readonly IParameterViewModelBase _viewModel;
        /// <summary>
        /// Label, unit and status columns size to their content until a width is set. The value
        /// column always takes the remaining space.
        /// </summary>
        private readonly ColumnDefinition _labelColumn = new ColumnDefinition { Width = GridLength.Auto };
        private readonly ColumnDefinition _valueColumn = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
        private readonly ColumnDefinition _unitColumn = new ColumnDefinition { Width = GridLength.Auto };
        private readonly ColumnDefinition _statusColumn = new ColumnDefinition { Width = GridLength.Auto };

        public ParameterView(IParameterViewModelBase viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            ColumnDefinitions.Add(_labelColumn);
            ColumnDefinitions.Add(_valueColumn);
            ColumnDefinitions.Add(_unitColumn);
            ColumnDefinitions.Add(_statusColumn);

            var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            label.SetBinding(TextBlock.TextProperty, nameof(IParameterViewModelBase.Label));
            label.SetBinding(VisibilityProperty, nameof(IParameterViewModelBase.LabelVisibility));
            var toolTip = new CustomToolTip();
            toolTip.SetBinding(ContentControl.ContentProperty, new Binding { Source = viewModel });
            ToolTipService.SetToolTip(label, toolTip);
            Add(label, 0);

            var value = CreateValueEditor(viewModel);
            value.SetBinding(VisibilityProperty, nameof(IParameterViewModelBase.ValueVisibility));
            value.SetBinding(IsEnabledProperty, nameof(IParameterViewModelBase.IsEnabled));
            Add(value, 1);

            var unit = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 0, 0) };
            unit.SetBinding(TextBlock.TextProperty, nameof(IParameterViewModelBase.Unit));
            unit.SetBinding(VisibilityProperty, nameof(IParameterViewModelBase.UnitVisibility));
            Add(unit, 2);

            var status = new ContentControl { VerticalAlignment = VerticalAlignment.Center, Focusable = false };
            status.SetBinding(ContentControl.ContentProperty, nameof(IParameterViewModelBase.ChangeStateImage));
            status.SetBinding(ToolTipProperty, nameof(IParameterViewModelBase.ChangeStateToolTipText));
            Add(status, 3);

            SetBinding(VisibilityProperty, nameof(IContentViewModelBase.Visibility));
        }

        /// <summary>
        /// The getter returns the rendered width, which is 0 before layout. The setter fixes a
        /// pixel width, and 0 closes the column.
        /// </summary>
        public double LabelLength
        {
            get => _labelColumn.ActualWidth;
            set => _labelColumn.Width = new GridLength(value);
        }

        public double UnitLength
        {
            get => _unitColumn.ActualWidth;
            set => _unitColumn.Width = new GridLength(value);
        }

        public double StatusiconLength
        {
            get => _statusColumn.ActualWidth;
            set => _statusColumn.Width = new GridLength(value);
        }

        private void Add(UIElement element, int column)
        {
            SetColumn(element, column);
            Children.Add(element);
        }

        private FrameworkElement CreateValueEditor(IParameterViewModelBase viewModel)
        {
            // The cases are tested in order, so the first interface a view model implements
            // decides the editor. Any other kind gets a text box.
            switch (viewModel)
            {
                case IEnumerationViewModel enumeration:
                    return CreateComboBox(enumeration);
                case IBooleanParameterViewModel boolean:
                    return CreateCheckBox(boolean);
                case IBitEnumerationViewModel _:
                    var bitEnumeration = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                    // One-way and without modification handlers, so a bit enumeration cannot be
                    // edited here.
                    bitEnumeration.SetBinding(TextBlock.TextProperty, new Binding("DisplayValue") { Mode = BindingMode.OneWay });
                    return bitEnumeration;
                default:
                    return CreateTextBox();
            }
        }

        private TextBox CreateTextBox()
        {
            var textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            // One-way, so typing never writes back. The typed text reaches the view model only
            // through CompleteTextModification.
            textBox.SetBinding(TextBox.TextProperty, new Binding("DisplayValue") { Mode = BindingMode.OneWay });
            textBox.SetBinding(System.Windows.Controls.Primitives.TextBoxBase.IsReadOnlyProperty, new Binding(nameof(IParameterViewModelBase.IsReadOnly)) { Mode = BindingMode.OneWay });
            textBox.GotKeyboardFocus += (sender, args) => PrepareModification();
            // If Enter has already completed the edit and the state has left ModificationPending,
            // the guard in CompleteTextModification makes this call do nothing.
            textBox.LostKeyboardFocus += (sender, args) => CompleteTextModification(textBox.Text);
            textBox.KeyDown += (sender, args) =>
            {
                if (args.Key == Key.Enter)
                {
                    CompleteTextModification(textBox.Text);
                }
                else if (args.Key == Key.Escape && _viewModel.ModificationState == ModificationState.ModificationPending)
                {
                    _viewModel.CancelModification();
                    // A one-way binding does not undo typed text by itself, so this pulls
                    // DisplayValue back into the box.
                    textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                }
            };
            return textBox;
        }

        private ComboBox CreateComboBox(IEnumerationViewModel enumeration)
        {
            var comboBox = new ComboBox { DisplayMemberPath = "Label" };
            comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IEnumerationViewModel.Enumerations)) { Mode = BindingMode.OneWay });
            comboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty,
                new Binding(nameof(IEnumerationViewModel.CurrentValue)) { Mode = BindingMode.OneWay });
            comboBox.DropDownOpened += (sender, args) => PrepareModification();
            comboBox.DropDownClosed += (sender, args) =>
            {
                // Closing the drop-down without a pending modification changes nothing.
                if (_viewModel.ModificationState != ModificationState.ModificationPending)
                {
                    return;
                }

                // An item that is not an EnumerationItemT becomes null and cancels the edit.
                var selected = comboBox.SelectedItem as DataModel.EnumerationItemT;
                // Choosing the item that is already current, compared by reference, cancels the
                // edit instead of writing the same value.
                if (selected == null || ReferenceEquals(selected, enumeration.CurrentValue))
                {
                    _viewModel.CancelModification();
                }
                else
                {
                    _viewModel.CompleteModification(selected.Value);
                }
            };
            return comboBox;
        }

        private CheckBox CreateCheckBox(IBooleanParameterViewModel boolean)
        {
            var checkBox = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
            checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
                new Binding(nameof(IBooleanParameterViewModel.CurrentValue)) { Mode = BindingMode.OneWay });
            checkBox.Click += (sender, args) =>
            {
                // Read after the click has toggled the box, and captured before the asynchronous
                // prepare.
                var newValue = checkBox.IsChecked == true;
                _viewModel.PrepareModification(exception =>
                {
                    // The value is written only when the prepare step reports no exception.
                    if (exception == null)
                    {
                        _viewModel.CompleteModification(newValue);
                    }
                });
            };
            return checkBox;
        }

        private void PrepareModification()
        {
            // Read-only parameters never enter a modification. A pending one is not prepared
            // again, for example when focus returns to the box.
            if (!_viewModel.IsReadOnly && _viewModel.ModificationState != ModificationState.ModificationPending)
            {
                _viewModel.PrepareModification();
            }
        }

        /// <summary>
        /// Completes a pending modification with the text parsed by the view model; a text that
        /// does not parse (wrong type, out of range) fails the modification instead.
        /// </summary>
        private void CompleteTextModification(string text)
        {
            // Ignores calls made with no edit pending, such as a second call after Enter has
            // already completed the edit.
            if (_viewModel.ModificationState != ModificationState.ModificationPending)
            {
                return;
            }

            bool isTypeMismatch;
            // Starts as false because the string and octet parsers report only type mismatches.
            var isOutOfRange = false;
            object value;
            switch (_viewModel)
            {
                case INumericParameterViewModel numeric:
                    value = numeric.ParseValue(text, out isTypeMismatch, out isOutOfRange);
                    break;
                case IDateTimeOrTimestampParameterViewModelBase dateTime:
                    value = dateTime.ParseValue(text, out isTypeMismatch, out isOutOfRange);
                    break;
                case IStringParameterViewModel stringParameter:
                    value = stringParameter.ParseValue(text, out isTypeMismatch);
                    break;
                case IOctetParameterViewModel octets:
                    value = octets.ParseValue(text, out isTypeMismatch);
                    break;
                default:
                    // Other kinds pass the raw text on unparsed.
                    value = text;
                    isTypeMismatch = false;
                    break;
            }

            // For example, "abc" in a numeric box is a type mismatch and fails the modification,
            // while "5" within range completes it with the parsed number.
            if (isTypeMismatch || isOutOfRange)
            {
                _viewModel.FailModification();
            }
            else
            {
                _viewModel.CompleteModification(value);
            }
        }

        public void Dispose()
        {
            // Clearing the children and the data context drops this view's bindings to the view
            // model.
            Children.Clear();
            DataContext = null;
        }
    }
}
