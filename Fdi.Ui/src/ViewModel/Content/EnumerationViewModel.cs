/*
 * View model for a parameter whose value is one of a list of labelled enumeration items. The list
 * comes from the parameter's UI template, with null and unlabelled items dropped. Server values
 * arrive as ulong and are matched by Value. A value with no matching item gets a synthetic
 * "unknown" item, added to a copy of the list so the view can still show the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.ViewModel.Content
{
    /// <summary>
    /// ViewModel for parameters with Enumerated values like Parameters with Boolean.
    /// </summary>
    internal sealed class EnumerationViewModel : ParameterViewModelBase, IEnumerationViewModel
    {
        /// <summary>
        /// The list exposed to the view. It is the same instance as _enumerationsFromUid unless an
        /// unknown value has added a synthetic item.
        /// </summary>
        private IEnumerable<EnumerationItemT> _enumerations;
        private IEnumerable<EnumerationItemT> _enumerationsFromUid;
        private EnumerationItemT _currentValue;
        private readonly string _unknownEnumerationHelpText;

        internal EnumerationViewModel(ParameterT uidParameter, DeviceContext deviceContext, LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState, bool isParameterInputRequest)
            : base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
            // Loaded before Update so UpdateEnumerationSelection can label unknown items.
            _unknownEnumerationHelpText = this.GetLocalizedString(ResourceKey.UnknownEnumerationTextKey);
            Update(uidParameter);
        }

        /// <summary>
        /// After the list is rebuilt, the previous selection is looked up again by its value. It
        /// either maps onto a new item or becomes an unknown item. Without a selection, only the
        /// list change is raised.
        /// </summary>
        internal override void Update(object updatedLayout)
        {
            ParameterT updatedParameter;
            if (!ValidateLayoutUpdate(updatedLayout, out updatedParameter))
            {
                return;
            }

            Update(updatedParameter);

            // The flag stays set only for the re-selection, marking it as server-driven.
            IsUpdatingServerValue = true;
            if (_currentValue != null)
            {
                ValueUpdatedByServer(_currentValue.Value);
            }
            else
            {
                OnPropertyChanged("Enumerations");
            }
            IsUpdatingServerValue = false;

            base.Update(updatedLayout);
        }

        private void Update(ParameterT parameter)
        {
            var enumerationList = parameter.UITemplate.Item as EnumerationItemListT;
            if (enumerationList == null || enumerationList.EnumerationItem == null)
            {
                // A missing item list yields an empty array, so later lookups need no null checks.
                _enumerations = _enumerationsFromUid = new EnumerationItemT[0];
                return;
            }

            _enumerations = _enumerationsFromUid = enumerationList.EnumerationItem
                .Where(item => item != null && item.Label != null)
                .ToArray();
        }

        public IEnumerable<EnumerationItemT> Enumerations
        {
            get { return _enumerations; }
        }

        /// <summary>
        /// The setter does not store the given instance. It looks the item up by Value, so the
        /// selection is always an item in Enumerations. Null clears it.
        /// </summary>
        public EnumerationItemT CurrentValue
        {
            get
            {
                return DisplayOptions.HasFlag(DisplayOptions.HideValue) ? null : _currentValue;
            }
            set
            {
                if (value == null)
                {
                    _currentValue = null;
                    OnPropertyChanged("CurrentValue");
                    return;
                }

                UpdateEnumerationSelection(value.Value);
            }
        }

        protected override void ValueUpdatedByServer(object newValue)
        {
            if (newValue == null)
            {
                CurrentValue = null;
                return;
            }

            // Only a boxed ulong matches; any other type is traced and ignored, and the previous
            // selection stays.
            var typedValue = newValue as ulong?;
            if (!typedValue.HasValue)
            {
                Trace(TraceEventTypes.Error, "Parameter value recevied with invalid type. Expected Type :ulong. Actual Type: " + newValue.GetType());
                return;
            }

            UpdateEnumerationSelection(typedValue.Value);
        }

        protected override void OnDisplayOptionsChanged()
        {
            base.OnDisplayOptionsChanged();
            OnPropertyChanged("CurrentValue");
        }

        /// <summary>
        /// Example: value 255 with no matching item gets label "0xFF-" plus the unknown text. The
        /// UID list itself is never changed, so a later known value restores it. Enumerations is
        /// raised before CurrentValue so the list holds the item when the selection changes.
        /// </summary>
        private void UpdateEnumerationSelection(ulong newTypedValue)
        {
            var selectedItem = _enumerationsFromUid.FirstOrDefault(item => item.Value == newTypedValue);
            if (selectedItem == null)
            {
                var extendedEnumerations = _enumerationsFromUid.ToList();
                selectedItem = new EnumerationItemT
                {
                    Help = _unknownEnumerationHelpText,
                    Label = "0x" + newTypedValue.ToString("X") + "-" + _unknownEnumerationHelpText,
                    Value = newTypedValue
                };
                extendedEnumerations.Add(selectedItem);
                _enumerations = extendedEnumerations.ToArray();
            }
            else if (!ReferenceEquals(_enumerations, _enumerationsFromUid))
            {
                _enumerations = _enumerationsFromUid;
            }

            OnPropertyChanged("Enumerations");
            _currentValue = selectedItem;
            OnPropertyChanged("CurrentValue");
        }
    }
}
