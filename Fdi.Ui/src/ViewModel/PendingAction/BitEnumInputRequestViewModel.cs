/*
 * Turns a bit-enumeration input request into a list of checkable items, then back into a single
 * unsigned value. The constructor splits the request's initial value into a checked state for each
 * BitEnumDescription. The view toggles CheckedState on those items. Value ORs the checked items
 * back together, and GetInputValue sends the result as an unsigned integer variant.
 */
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Fdi.Ui.ViewModel.PendingAction
{
    public class BitEnumDescription : ViewModelBase
    {
        private bool _checkedState;
        internal BitEnumDescription(IUidRendererState rendererState): base(rendererState)
        {
        }
        public ulong BitValue
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// Notifies on every assignment, including one that leaves the value unchanged.
        /// </summary>
        public bool CheckedState
        {
            get => _checkedState;
            set
            {
                _checkedState = value;
                OnPropertyChanged(nameof(CheckedState));
            }
        }
    }

    public class BitEnumInputRequestViewModel: InputRequestViewModelBase
    {
        private readonly IEnumerable<BitEnumDescription> _bitEnumDescriptions;
        internal BitEnumInputRequestViewModel(PendingActionViewModel pendingActionViewModel, InputRequestT inputRequest) : base(pendingActionViewModel, inputRequest)
        {
            var enumerationItemList = (BitEnumerationItemListT)inputRequest.InputValue.Type.Item;
            if (enumerationItemList == null || enumerationItemList.BitEnumerationItem == null || enumerationItemList.BitEnumerationItem.Length == 0)
                throw new InvalidOperationException("No bit enumeration items provided for bit enumeration request.");
            var initialValue = inputRequest.InputValue.InitialValue;
            ulong initialValueAsNumber;
            // The initial value must be tagged UnsignedInteger and its text must parse as a ulong;
            // anything else, such as a negative number, throws here.
            if (initialValue.ItemElementName != FdiVariantType.UnsignedInteger || !ulong.TryParse(initialValue.Item.ToString(), out initialValueAsNumber))
                throw new InvalidOperationException("No initial value provided for bit enumeration request");
            var bitEnumDescriptions = new List<BitEnumDescription>();
            foreach (var bitEnumerationItem in enumerationItemList.BitEnumerationItem)
                bitEnumDescriptions.Add(new BitEnumDescription(pendingActionViewModel.RendererState) { Description = bitEnumerationItem.Label, BitValue = bitEnumerationItem.Value, Help = bitEnumerationItem.Help, CheckedState = (bitEnumerationItem.Value & initialValueAsNumber) == bitEnumerationItem.Value });
            _bitEnumDescriptions = bitEnumDescriptions;
        }
        public ulong Value
        {
            get
            {
                // ORs the bits of all checked items, so overlapping items merge: checked items 1
                // and 4 give 5.
                ulong result = 0;
                foreach (var description in _bitEnumDescriptions)
                {
                    if (description.CheckedState)
                        result |= description.BitValue;
                }
                return result;
            }
        }

        public IEnumerable<BitEnumDescription> BitEnumDescriptions => _bitEnumDescriptions;

        /// <summary>
        /// XmlConvert writes the number in invariant decimal form, so 5 becomes "5".
        /// </summary>
        internal override VariantT GetInputValue() => new VariantT { Item = XmlConvert.ToString(Value), ItemElementName = FdiVariantType.UnsignedInteger };
    }
}
