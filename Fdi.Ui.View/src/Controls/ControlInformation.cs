/*
 * Measures one child view placed in a layout grid cell and splits its width into label, status
 * icon, input field and unit parts, so rows of controls can be lined up. The constructor stores
 * the cell position and span and immediately computes default widths from the child's type and
 * view model, measuring text with a throwaway TextBlock. TotalWidth and AbsoulteWidth add the
 * parts back together for the layout code. Callers may then widen or replace the parts through
 * UpdateInputFieldWidth or UpdateWidth. InvalidateWidth afterwards writes the stored widths back
 * onto the child view.
 */
using Fdi.Ui.DataModel;
using Fdi.Ui.View.ContentViews;
using Fdi.Ui.View.LayoutViews;
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.Layout;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui.View.Controls
{
    public class ControlInformation
    {

        private double _labelWidth;
        private double _inputFieldWidth;
        /// <summary>
        /// Width measured for the input field when the child was built, or last set by UpdateWidth.
        /// UpdateInputFieldWidth never lets the input field drop below it.
        /// </summary>
        private double _defaultFieldWidth;
        private double _unitWidth;
        private double _statusIconWidth;

        private object _child;
        private int _rowNumber;
        private int _columnNumber;
        private int _columnSpan;
        private ControlTypes _controlTypes;
        private Fdi.Ui.UidLayoutSettings _uidLayoutSettings;
        private int _GroupBoxLevel;
        /// <summary>
        /// Smallest width given to window, plugin and action buttons. Shorter captions are padded
        /// up to this value.
        /// </summary>
        private const int minimumButtonWidth = 80;
        /// <summary>
        /// Starting width for enumeration input fields before their item labels are measured.
        /// </summary>
        private const int minimumInputFieldWidth = 100;

        public ControlInformation(object child, int rowNumber, int columnNumber, int? columnSpan, ControlTypes controlTypes, UidLayoutSettings uidLayoutSettings)
        {
            this._child = child;
            this._rowNumber = rowNumber;
            this._columnNumber = columnNumber;
            this._controlTypes = controlTypes;
            // A null span counts as one column. An explicit 0 is kept here; only the tab and
            // fallback branches turn it into 1.
            this._columnSpan = columnSpan == null ? 1 : (int)columnSpan;
            this._uidLayoutSettings = uidLayoutSettings;
            UpdateDefaultSizeOftheControl();

        }

        public object Child => _child;
        public int RowNumber => _rowNumber;
        public int ColumnNumber => _columnNumber;
        public int ColumnSpan => _columnSpan;
        public ControlTypes ControType => _controlTypes;
        public int GroupBoxLevel
        {
            get { return _GroupBoxLevel; }
            set { _GroupBoxLevel = value; }
        }
        public double LabelWidth => _labelWidth;
        public double InputFieldWidth => _inputFieldWidth;
        public double UnitWidth => _unitWidth;
        public double StatusIconWidth => _statusIconWidth;
        public double TotalWidth
        {
            get
            {
                if (_controlTypes == ControlTypes.Group)
                {
                    // Group controls get a fixed 12 extra units instead of gutters for the columns
                    // they span.
                    return _labelWidth + _statusIconWidth + _inputFieldWidth + _unitWidth + 12;
                }
                else if (ColumnSpan > 1)
                {
                    // A control spanning several columns also covers the gutters between them. For
                    // example, span 3 with a gutter of 10 adds 20 to the summed parts.
                    return _labelWidth + _statusIconWidth + _inputFieldWidth + _unitWidth + (ColumnSpan - 1) * _uidLayoutSettings.Gutter;
                }
                else
                {
                    return _labelWidth + _statusIconWidth + _inputFieldWidth + _unitWidth;
                }
            }
        }

        public double AbsoulteWidth
        {
            get
            {
                if (_controlTypes == ControlTypes.Group)
                {
                    double width = 0;
                    // For groups, the middle part is the widest row of the group's inner panel
                    // rather than the stored input field width. It stays 0 when the panel has no
                    // rows.
                    var contentPanel = (_child as GroupView).Content as UidPanel2;
                    if (contentPanel != null && contentPanel.PanelRows.Count > 0)
                        width = contentPanel.PanelRows.Max(r => r.AbsoluteWidth);
                    return _labelWidth + _statusIconWidth + width + _unitWidth;
                }
                else
                {
                    return _labelWidth + _statusIconWidth + _inputFieldWidth + _unitWidth;
                }
            }


        }

        /// <summary>
        /// Picks the width rules by the child's view type, checked in order. Each branch sets the
        /// input width and its default together so both start equal. Branches that don't match
        /// leave widths at 0.
        /// </summary>
        internal void UpdateDefaultSizeOftheControl()
        {
            if (Child is ParameterView && (Child as ParameterView).DataContext is IParameterViewModelBase)
            {
                var childView = Child as ParameterView;
                var dataContext = (IParameterViewModelBase)childView.DataContext;
                // Left alignment stops the view stretching across its cell, so the width assigned
                // later takes effect.
                childView.HorizontalAlignment = HorizontalAlignment.Left;
                this._labelWidth = MeasureString(dataContext?.Label).Width;
                // The 2 units of extra space keep the unit text from touching the next element.
                this._unitWidth = MeasureString(dataContext?.Unit).Width + 2;
                // Sets the view's status icon slot and the stored width to 18 in one step.
                this._statusIconWidth = childView.StatusiconLength = 18;

                if (dataContext is IEnumerationViewModel)
                {
                    // The input field grows to fit the widest item label plus 30 padding. For
                    // example, a single item measuring 120 gives 150; labels under 100 leave the
                    // minimum.
                    _inputFieldWidth = _defaultFieldWidth = minimumInputFieldWidth;
                    var enumerationModel = dataContext as Fdi.Ui.ViewModel.IEnumerationViewModel;
                    foreach (var item in enumerationModel.Enumerations)
                    {
                        var measure = MeasureString(item.Label);
                        if (_inputFieldWidth < measure.Width)
                            _defaultFieldWidth = _inputFieldWidth = measure.Width + 30;
                    }
                }
                else if (dataContext is IBitEnumerationViewModel)
                {
                    var bitEnumerationModel = dataContext as Fdi.Ui.ViewModel.IBitEnumerationViewModel;
                    // A bit enumeration starts at 0 and takes the widest description plus 48. For
                    // example, 90 gives 138.
                    _inputFieldWidth = _defaultFieldWidth = 0;
                    foreach (var item in bitEnumerationModel.BitEnumDescriptions)
                    {
                        var measure = MeasureString(item.Description);
                        if (_inputFieldWidth < measure.Width + 48)
                            _defaultFieldWidth = _inputFieldWidth = measure.Width + 48;
                    }
                    // Displaying the bits as a group box adds 5 units to the label width.
                    if (bitEnumerationModel.LayoutSettings != null && bitEnumerationModel.LayoutSettings.DisplayBitEnumerationAsGroupBox)
                        _labelWidth = _labelWidth + 5;
                }
                else
                {
                    // Other parameter types take their field width from LayoutUtility, given 350
                    // and the parameter.
                    _inputFieldWidth = _defaultFieldWidth = Ui.View.LayoutUtility.GetFieldWidth(350, dataContext?.UidParameter);

                }
            }
            else if (Child is TextView)
            {
                var childView = Child as TextView;
                if (childView.DataContext is ITextViewModel)
                {
                    var dataContext = childView.DataContext as ITextViewModel;
                    // Text width is the label's measured width capped at 350. The measurement is
                    // then scaled by the span.
                    _inputFieldWidth = _defaultFieldWidth = MeasureString(dataContext.Label).Width > 350 ? 350 : MeasureString(dataContext.Label).Width;
                    if (ColumnSpan != 0)
                    {
                        // Scaling is skipped for span 0, which would otherwise zero the width. For
                        // example, 400 is capped to 350, and with span 2 becomes 700.
                        _inputFieldWidth = _defaultFieldWidth = _inputFieldWidth * ColumnSpan;
                    }

                }

            }
            else if (Child is WindowButtonView && (Child as WindowButtonView).DataContext is IWindowButtonViewModel)
            {
                var childView = Child as WindowButtonView;
                // A window button whose content isn't a TextBlock returns here, keeping its widths
                // at 0.
                if (!(childView.Content is TextBlock))
                    return;
                childView.HorizontalAlignment = HorizontalAlignment.Left;

                _inputFieldWidth = _defaultFieldWidth = MeasureString((childView.DataContext as IWindowButtonViewModel).Label).Width;

                // Captions wider than 80 get 18 units of extra space; others become 80. For
                // example, 60 gives 80 and 100 gives 118.
                _inputFieldWidth = _defaultFieldWidth = _inputFieldWidth > minimumButtonWidth ? _inputFieldWidth + 18 : minimumButtonWidth;
            }
            else if (Child is PluginView)
            {
                var childView = Child as PluginView;
                if (childView.DataContext is IPluginViewModel)
                {
                    childView.HorizontalAlignment = HorizontalAlignment.Left;
                    _inputFieldWidth = _defaultFieldWidth = MeasureString((childView.DataContext as IPluginViewModel).Label).Width;
                    // Same rule as window buttons but with 48 units of extra space, so a label of
                    // 100 gives 148.
                    _inputFieldWidth = _defaultFieldWidth = _inputFieldWidth > minimumButtonWidth ? _inputFieldWidth + 48 : minimumButtonWidth;
                }
            }
            else if (Child is ActionButtonView)
            {
                var childView = Child as ActionButtonView;
                if (childView.DataContext is IActionViewModel)
                {
                    childView.HorizontalAlignment = HorizontalAlignment.Left;
                    _inputFieldWidth = _defaultFieldWidth = MeasureString((childView.DataContext as IActionViewModel).Label).Width;
                    _inputFieldWidth = _defaultFieldWidth = _inputFieldWidth > minimumButtonWidth ? _inputFieldWidth + 48 : minimumButtonWidth;
                }

            }
            else if (Child is ImageView)
            {
                var childView = Child as ImageView;

                childView.HorizontalAlignment = HorizontalAlignment.Left;

                var imageViewModel = childView.DataContext as IImageViewModel;
                if (imageViewModel != null)
                {
                    // An animated image takes priority over a static one. The chosen width is
                    // multiplied by a non-zero span.
                    if (imageViewModel.AnimatedImageSource != null)
                    {
                        _inputFieldWidth = _defaultFieldWidth = imageViewModel.AnimatedImageSource.Width;
                    }
                    else if (imageViewModel.ImageSource != null)
                    {
                        _inputFieldWidth = _defaultFieldWidth = imageViewModel.ImageSource.Width;
                    }
                    if (ColumnSpan != 0)
                    {
                        _inputFieldWidth = _defaultFieldWidth = _inputFieldWidth * ColumnSpan;

                    }
                }
            }

            else if (Child is TabView)
            {
                var childView = Child as TabView;
                childView.HorizontalAlignment = HorizontalAlignment.Left;
                // Span 0 or 1 becomes 1 before it is used as a multiplier.
                this._columnSpan = (_columnSpan == 0 || _columnSpan == 1) ? 1 : _columnSpan;
                // During construction the input width is still 0, so the result is 346 per spanned
                // column, for example 692 for span 2.
                _inputFieldWidth = _defaultFieldWidth = (_inputFieldWidth > 346 * _columnSpan) ? _inputFieldWidth : 346 * _columnSpan;

            }
            else if (Child is GroupView && (Child as GroupView).DataContext is IMenuLayoutViewModel)
            {
                var childView = Child as GroupView;
                var menudataContext = childView.DataContext as IMenuLayoutViewModel;
                childView.HorizontalAlignment = HorizontalAlignment.Left;
                // The menu group's title width plus 5 units sets its initial input width.
                _inputFieldWidth = _defaultFieldWidth = MeasureString(menudataContext.Label).Width + 5;
            }
            else if (_child is FrameworkElement)
            {
                var childView = _child as FrameworkElement;
                childView.HorizontalAlignment = HorizontalAlignment.Left;
                this._columnSpan = (_columnSpan == 0 || _columnSpan == 1) ? 1 : _columnSpan;
                // Any other element gets 346 units per column, like a tab view.
                _inputFieldWidth = _defaultFieldWidth = (_inputFieldWidth > 346 * _columnSpan) ? _inputFieldWidth : 346 * _columnSpan;
            }
        }
        /// <summary>
        /// Pushes the stored widths onto the child view after layout has settled the parts. For
        /// groups and tab views it also refreshes the input width from what the child now measures.
        /// </summary>
        internal void InvalidateWidth()
        {
            if (Child is ParameterView)
            {
                var childView = Child as ParameterView;
                if (childView.DataContext is IBitEnumerationViewModel)
                {
                    var dataContext = childView.DataContext as IBitEnumerationViewModel;
                    // Bit enumerations drawn as a group box get 16 extra label units on the view.
                    // This is separate from the 5 units added during measuring.
                    if (dataContext?.LayoutSettings?.DisplayBitEnumerationAsGroupBox == true)
                        childView.LabelLength = this.LabelWidth + 16;
                    else
                        childView.LabelLength = this.LabelWidth;
                }
                else
                    childView.LabelLength = this.LabelWidth;
                childView.UnitLength = this.UnitWidth;
                childView.StatusiconLength = this.StatusIconWidth;
                // Parameter views receive every part individually and the sum as their overall
                // width.
                childView.Width = this.TotalWidth;
            }
            else if (Child is ActionButtonView || Child is WindowButtonView || Child is TextView)
            {
                var childView = _child as FrameworkElement;
                if (childView != null)
                {
                    // Buttons and text views have no label or unit parts, so only the input field
                    // width is applied.
                    childView.Width = this.InputFieldWidth;
                }
            }
            else if (_child is GroupView)
            {
                var childView = _child as GroupView;
                double measuredWidth = 0;


                var panel = (childView.Content as UidPanel2);
                if (panel.PanelRows.Count > 0)
                {
                    var dataContext = childView.DataContext as IMenuLayoutViewModel;
                    var widthOfTitle = MeasureString(dataContext?.Label).Width + 5;
                    measuredWidth = panel.PanelRows.Max(r => r.Width);
                    // The group's input width becomes the largest of its title width, its widest
                    // row and its current value. For example, title 120, rows 200 and current 150
                    // give 200.
                    _inputFieldWidth = _defaultFieldWidth = Math.Max(widthOfTitle > measuredWidth ? widthOfTitle : measuredWidth, _inputFieldWidth);
                    // The inner rows are re-widthed and rearranged before the group's own width is
                    // set from TotalWidth.
                    panel.PanelRows.InvalidateWidth();
                    panel.InvalidateArrange();
                    childView.Width = this.TotalWidth;
                }
                else
                {
                    panel.PanelRows.InvalidateWidth();
                    panel.InvalidateArrange();
                }

            }

            else if (_child is TabView)
            {
                var childView = _child as TabView;
                if (childView != null)
                {
                    // Measuring with unlimited space gives the tab view's natural width, which
                    // becomes its input width. The view's Width itself is not set here.
                    childView.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    this._inputFieldWidth = this._defaultFieldWidth = childView.DesiredSize.Width;
                }
            }

            else if (_child is ImageView)
            {
                var childView = _child as ImageView;
                if (childView != null)
                {
                    childView.Width = this.TotalWidth;
                    // A non-zero image width asks the panel that holds the enclosing group to
                    // measure again, so the group can grow to fit the image.
                    if (this.TotalWidth != 0)
                    {
                        (((childView.Parent as UidPanel2)?.Parent as GroupView)?.Parent as UidPanel2)?.InvalidateMeasure();
                    }
                }
            }
            else if (_child is FrameworkElement)
            {
                var childView = _child as FrameworkElement;
                childView.Width = this.TotalWidth;

            }
        }

        /// <summary>
        /// Measures text as a single unconstrained TextBlock with default font settings and returns
        /// its desired size.
        /// </summary>
        private Size MeasureString(string text)
        {
            var textBlock = new TextBlock()
            {
                Text = text,
            };
            textBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            return textBlock.DesiredSize;
        }
        /// <summary>
        /// Only widens past the default measured width. With a default of 100, a request of 80 is
        /// ignored and 150 is applied. A later 120 would still be applied, because the check is
        /// against the default, not the current width.
        /// </summary>
        public void UpdateInputFieldWidth(double inputFieldWidth)
        {
            if (_defaultFieldWidth < inputFieldWidth)
                _inputFieldWidth = inputFieldWidth;
        }
        /// <summary>
        /// Replaces all four parts and resets the default input width too. Later
        /// UpdateInputFieldWidth calls compare against this new value.
        /// </summary>
        public void UpdateWidth(double labelWidth, double inputFieldWidth, double unitWidth, double statusIcon)
        {
            this._labelWidth = labelWidth;
            this._defaultFieldWidth = this._inputFieldWidth = inputFieldWidth;
            this._unitWidth = unitWidth;
            this._statusIconWidth = statusIcon;
        }
    }
}
