using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Content;
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel.Layout;
using Fdi.Frame;
using System.Diagnostics;

namespace Fdi.Ui.ViewModel.Content
{
    using ResourceKey = Fdi.Ui.View.ResourceKey;
    /// <summary>
    /// ViewModel for bit-enumerations
    /// </summary>
    internal class BitEnumerationItemViewModel : ViewModelBase, IBitEnumerationItemViewModel
    {
        private bool? _checkedState;
 
        internal BitEnumerationItemViewModel(IUidRendererState rendererState) : base(rendererState)
        {
        }
                
        /// <inheritdoc/>
        public ulong Value { get; set; }

        /// <inheritdoc/>
        public string Description { get; set; }

        /// <inheritdoc/>
        public bool? CheckedState
        {
            get => _checkedState;
            set
            {
                _checkedState = value;                
                OnPropertyChanged("CheckedState");
            }
        }        
    }

    /// <summary>
    /// View model for a bit-enumeration parameter. Each item is checked when all of its bits are
    /// set in the value. A single-item enumeration is shown as on/off text under that item's label.
    /// </summary>
    internal sealed class BitEnumerationViewModel : ParameterViewModelBase , IBitEnumerationViewModel
    {
        #region Fields
        private ulong? _currentValue;
        private string _displayValue;
        private BitEnumerationItemViewModel[] _bitEnumDescriptions;
        private readonly IUidRendererState _rendererState;
        #endregion fields

        #region Constructor
        /// <summary>
        /// parameter constructor
        /// </summary>
        internal BitEnumerationViewModel(ParameterT uidParameter, DeviceContext deviceContext, LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState, bool isParameterInputRequest) : base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
            _rendererState = rendererState;

            // default layout of the parameter is available, update the view accordingly.
            if (uidParameter.UITemplate == null)
            {
                // else await for layout update!
                return;
            }

            Update(uidParameter);
        }

        internal override void Update(Object updatedLayout)
        {
            base.Update(updatedLayout);            
            if (!ValidateLayoutUpdate(updatedLayout, out var parameter))
            {
                return;
            }

            Update(parameter);
        }

        private void Update(ParameterT parameter)
        {
            var bitEnumListT = parameter.UITemplate.Item as BitEnumerationItemListT;
            if (bitEnumListT == null || bitEnumListT.BitEnumerationItem== null)
            {
                Trace(TraceEventTypes.Error, "Layout information with empty bit-enumerations recevied.");
                // With no items, the bits are not updated, and the display falls back to hex.
                _bitEnumDescriptions = null;
            }
            else
            {
                _bitEnumDescriptions = new BitEnumerationItemViewModel[bitEnumListT.BitEnumerationItem.Length];
                for (var i = 0; i < _bitEnumDescriptions.Length; i++)
                {
                    var bitEnumItem = bitEnumListT.BitEnumerationItem[i];
                    // An item without its own help inherits the parameter's help. This writes the
                    // help back into the layout object as well.
                    if (bitEnumItem.Help == null)
                    {
                        bitEnumItem.Help = parameter.Help;
                    }                    
                    _bitEnumDescriptions[i] = new BitEnumerationItemViewModel(_rendererState) { Value = bitEnumItem.Value, Description = bitEnumItem.Label, Help = bitEnumItem.Help};                    
                }
            }

            OnPropertyChanged("BitEnumDescriptions");

            // for Bit-Enumeration with just one entry allow user to control the value via a toggle button.
            // we have to set the parameter label properly.
            if (_bitEnumDescriptions?.Length == 1 && !IsLabelVisible)
            {
                Label = _bitEnumDescriptions[0].Description;
                Help = _bitEnumDescriptions[0].Help;
            }

            // update current value.
            this.IsUpdatingServerValue = true;
            // Re-applies the cached value so the checked state and display text match the rebuilt
            // items.
            ValueUpdatedByServer(_currentValue);
            this.IsUpdatingServerValue = false;
        }

        #endregion Constructor

        #region ViewBinding
        /// <inheritdoc />
        public ulong? CurrentValue
        {
            get
            {
                // Hiding the value makes the getter return null. The bits then read unknown even
                // though the cached value remains.
                return DisplayOptions.HasFlag(DisplayOptions.HideValue) ? (ulong?)default : _currentValue;
            }

            set
            {
                _currentValue = value;                
                OnPropertyChanged("CurrentValue");

                UpdateBitsState();                
                SetDisplayVlaue();
            }
        }      

        public string DisplayValue
        {
            get { return DisplayOptions.HasFlag(DisplayOptions.HideValue) ? String.Empty : _displayValue; }

            private set
            {
                _displayValue = value;
                OnPropertyChanged("DisplayValue");
            }
        }

        /// <inheritdoc />
        public IEnumerable<IBitEnumerationItemViewModel> BitEnumDescriptions
        {
            get
            {
                return _bitEnumDescriptions;
            }
        }
        #endregion ViewBinding

        /// <inheritdoc />
        protected override  void ValueUpdatedByServer(Object newValue)
        {
            // value can be null in case server looses communication
            // this will cause all visual changes to be reverted.
            if (newValue == null)
            {
                // A null value clears all check boxes to the indeterminate state and empties the
                // display text.
                CurrentValue = null;
                return;
            }

            var ulongValue = newValue as ulong?;
            if (!ulongValue.HasValue)
            {
                Trace(TraceEventTypes.Warning, "Parameter value recevied with invalid type. Expected Type :ulong. Actual Type: " + newValue.GetType()?.ToString());
                // Values of the wrong type are ignored, and the previous value stays.
                return;
            }

            CurrentValue = ulongValue.Value;            
        }

        protected override void OnDisplayOptionsChanged()
        {
            base.OnDisplayOptionsChanged();
			OnPropertyChanged("CurrentValue"); // we need this otherwise CheckBox flag does not refresh
            OnPropertyChanged("DisplayValue");
            
            UpdateBitsState();            
        }
        
        // update the state of bits based on the current value.
        private void UpdateBitsState()
        {
            if (BitEnumDescriptions == null)
            {
                return;
            }

            // update the change state of all the bits.
            foreach (var bit in BitEnumDescriptions)
            {
                // Check boxes are only synced while the value is unchanged or already committed as
                // modified. In any other change state, the user's in-progress ticks are left
                // alone.
                if (ChangeState == ChangeState.NotSpecified || ChangeState == ChangeState.None || ChangeState == ChangeState.Modified)
                {
                    (bit as IBitEnumerationItemViewModel).CheckedState = CurrentValue.HasValue ? (bool?)((CurrentValue.Value & bit.Value) == bit.Value) : default;
                }                
            }
        }

        // update the display value for bit-enum or simple enum with one entry
        private void SetDisplayVlaue()
        {
            // empty value
            if (!_currentValue.HasValue)
            {
                DisplayValue = String.Empty;
                return;
            }
            // for simple bit-enum descriptor list having only one bit-specifier are treated as as pseudo simple enums'.
            // this will end up showing 'Value' '0'/'1' combo-boxes next to the parameter in connect ui.
            if (_bitEnumDescriptions != null && _bitEnumDescriptions.Count() == 1)
            {
                // With a single item, the display is the localized on or off text. Otherwise it is
                // hexadecimal, for example 0x1A for 26.
                DisplayValue = ((_bitEnumDescriptions[0].Value & _currentValue.Value) == _bitEnumDescriptions[0].Value) ? GetLocalizedString(ResourceKey.BitEnumerationOnTextKey) : GetLocalizedString(ResourceKey.BitEnumerationOffTextKey);
                return;
            }
                        
            DisplayValue = "0x" + _currentValue.Value.ToString("X");
        }                
    }
}
