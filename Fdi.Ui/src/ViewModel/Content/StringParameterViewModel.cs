/*
 * Backs a string parameter editor. It keeps the string data type fixed at construction, the
 * selectable options from the parameter's string template, the current raw value and the text
 * shown to the user. Values flow in two directions: ValueUpdatedByServer maps a server value to an
 * option label for display. ParseValue and UpdateChangeStateAndStatusInfo map user text back to an
 * option value, validate it against the data type's character rules and the template's size limit,
 * and set the status code and message. Layout updates refresh the options and re-run the
 * server-value mapping on the stored current value before recomputing the status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    internal sealed class StringParameterViewModel : ParameterViewModelBase, IStringParameterViewModel
    {
        /// <summary>
        /// Format strings loaded once; the size message receives the template size and the
        /// character message receives the rejected character.
        /// </summary>
        private readonly string _maximumLengthText;
        private readonly string _invalidCharacterText;

        private string _currentValue;
        private string _displayValue;

        private IEnumerable<StringOptionT> _options;
        private readonly StringDataT _stringInfo;

        internal StringParameterViewModel(ParameterT uidParameter, DeviceContext deviceContext,
            LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState,
            bool isParameterInputRequest) :
            base(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest)
        {
            // When the base marks the instance as doomed, the constructor stops here, leaving the
            // texts, type info and options unset.
            if (IsDoomed)
            {
                return;
            }

            _maximumLengthText = GetLocalizedString(ResourceKey.MaximumLengthTextKey);
            _invalidCharacterText = GetLocalizedString(ResourceKey.InvalidCharacterTextKey);

            // The type is read once; later layout updates with a different type are rejected
            // instead of changing it.
            _stringInfo = GetStringTypeInfo();
            OnPropertyChanged(nameof(StringTypeInfo));

            // The argument is a ParameterT, so this binds to the private overload and does not
            // call the base Update.
            Update(uidParameter);
        }

        internal override void Update(object updatedLayout)
        {
            if (!ValidateLayoutUpdate(updatedLayout, out ParameterT parameter))
            {
                return;
            }

            base.Update(updatedLayout);
            Update(parameter);
        }

        private void Update(ParameterT parameter)
        {
            var stringTemplate = parameter.UITemplate?.Item as StringTemplateT;

            // A template of another string type aborts the update before options or values change;
            // a missing template passes this check and clears the options below.
            if (stringTemplate is not null && _stringInfo != stringTemplate.DataType)
            {
                Trace(TraceEventTypes.Warning,
                    "Invalid String type <{0}> is received for parameter. Expected <{1}>. Nodepath: {2} ",
                    _stringInfo, stringTemplate.DataType, parameter.NodePath);

                return;
            }

            // Options without a label are dropped, since display and parsing both match on labels;
            // ToArray takes a snapshot so later lookups do not re-enumerate the template.
            _options = stringTemplate?.Options?.Option?.Where(item => item.Label is not null).ToArray();

            IsUpdatingServerValue = true;

            OnPropertyChanged(nameof(Options));
            OnPropertyChanged(nameof(MaxLength));

            // Re-maps the stored value against the new options, so a value whose option label
            // changed is shown with the new label.
            ValueUpdatedByServer(_currentValue);
            IsUpdatingServerValue = false;

            // Only an edit still pending counts as a user modification; for None,
            // ModificationFailed and CompletingModification, a valid value leaves StatusCode
            // unchanged.
            var isModified = ModificationState != ModificationState.None &&
                             ModificationState != ModificationState.ModificationFailed &&
                             ModificationState != ModificationState.CompletingModification;

            UpdateChangeStateAndStatusInfo(_displayValue, isModified);
        }

        public string DisplayValue
        {
            get
            {
                // With HideValue set, the editor shows an empty string while the stored display
                // value is kept.
                if (!DisplayOptions.HasFlag(DisplayOptions.HideValue))
                {
                    return _displayValue;
                }

                return string.Empty;
            }
            set
            {
                _displayValue = value;
                OnPropertyChanged(nameof(DisplayValue));
            }
        }

        public int MaxLength
        {
            get
            {
                if (UidParameter.UITemplate is not null && UidParameter.UITemplate.UiTemplateSizeSpecified)
                {
                    return UidParameter.UITemplate.UiTemplateSize;
                }

                // No size in the template means no length limit.
                return int.MaxValue;
            }
        }

        public StringDataT StringTypeInfo => _stringInfo;

        public IEnumerable<StringOptionT> Options => _options;

        public void UpdateChangeStateAndStatusInfoAfterModification(string text)
        {
            UpdateChangeStateAndStatusInfo(text, true);
        }

        public string ParseValue(string text, out bool isTypeMismatch)
        {
            isTypeMismatch = false;
            // Text matching an option label is translated to that option's value, and other text
            // is used as typed; for example, an option labelled "Manual" with value "M" turns
            // "Manual" into "M".
            var selectedOption = _options?.FirstOrDefault(x => x.Label == text);
            var valueText = selectedOption is null ? text : selectedOption.Value;
            
            // A validation failure clears the current value, sets the mismatch flag and returns
            // null rather than throwing.
            if(ValidateString(valueText, _stringInfo) is not null)
            {
                _currentValue = null;
                isTypeMismatch = true;
                return null;
            }

            // The size limit applies to the translated value, not the label: with UiTemplateSize
            // 4, the label "Manual" passes when its value is "M".
            if (UidParameter.UITemplate is not null &&
                UidParameter.UITemplate.UiTemplateSizeSpecified &&
                valueText.Length > UidParameter.UITemplate.UiTemplateSize)
            {
                _currentValue = null;
                isTypeMismatch = true;
                return null;
            }

            _currentValue = valueText;

            return valueText;
        }

        protected override void ValueUpdatedByServer(object serverValue)
        {
            // A null server value is shown as an empty string.
            var newStringValue = string.Empty;
            if (serverValue is not null)
            {
                newStringValue = serverValue.ToString();
            }

            _currentValue = newStringValue;
            StringOptionT selectedOption = null;

            if (!string.IsNullOrEmpty(newStringValue) && _options is not null)
            {
                // Display maps a value to its label, the reverse of ParseValue; an empty or
                // unmatched value is shown as it is.
                selectedOption = _options.FirstOrDefault(x => x.Value == newStringValue);
            }

            DisplayValue = selectedOption is null ? _currentValue : selectedOption.Label;
        }

        protected override void OnDisplayOptionsChanged()
        {
            base.OnDisplayOptionsChanged();
            // DisplayValue depends on the HideValue flag, so it is re-announced whenever the
            // display options change.
            OnPropertyChanged(nameof(DisplayValue));
        }

        private void UpdateChangeStateAndStatusInfo(string text, bool isUserModification)
        {
            StringOptionT selectedOption = null;

            if (_options is not null)
            {
                selectedOption = _options.FirstOrDefault(x => x.Label == text);
            }

            var valueText = selectedOption is null ? text : selectedOption.Value;

            var invalidCharacter = ValidateString(valueText, _stringInfo);

            if (invalidCharacter != null)
            {
                _currentValue = null;
                StatusCode = StatusCode.Bad_TypeMismatch;
                StatusInfo = $"{StatusInfoFromStatusCode(StatusCode)}{Environment.NewLine}" +
                             $"{string.Format(_invalidCharacterText, invalidCharacter)}";

                return;
            }

            // Unlike in ParseValue, this check is skipped for null or empty text.
            if (UidParameter.UITemplate is not null &&
                UidParameter.UITemplate.UiTemplateSizeSpecified &&
                !string.IsNullOrEmpty(text) &&
                valueText.Length > UidParameter.UITemplate.UiTemplateSize)
            {
                _currentValue = null;
                StatusCode = StatusCode.Bad_TypeMismatch;
                StatusInfo = $"{StatusInfoFromStatusCode(StatusCode)}{Environment.NewLine}" +
                             $"{string.Format(_maximumLengthText, UidParameter.UITemplate.UiTemplateSize)}";

                return;
            }

            _currentValue = valueText;

            // Valid text from a server refresh leaves StatusCode as it was; only user
            // modifications mark it Good_Edited.
            if(isUserModification)
            {
                StatusCode = StatusCode.Good_Edited;
            }
        }

        private StringDataT GetStringTypeInfo()
        {
            // A missing or non-string template falls back to EUC after a warning, so the EUC check
            // is used for validation.
            if (UidParameter.UITemplate is null)
            {
                Trace(TraceEventTypes.Warning,
                    $"layout update is received with invalid UiTemplate. Nodepath: {UidParameter.NodePath}");
                
                return StringDataT.EUC;
            }

            var stringTemplate = UidParameter.UITemplate.Item as StringTemplateT;

            if (stringTemplate is null)
            {
                Trace(TraceEventTypes.Warning,
                    "Invalid UiTemplateType <{0}> is received for parameter of type string, Expected StringTemplate. " +
                    "Nodepath: {1} ",
                    UidParameter.UITemplate.Item, UidParameter.NodePath);

                return StringDataT.EUC;
            }

            return stringTemplate.DataType;
        }

        private static char? ValidateString(string text, StringDataT stringType)
        {
            // Null or empty text is always accepted.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // A non-null result is the character that callers report as invalid; PASSWORD and
            // VISIBLE share the EUC check, and any other type accepts everything.
            return stringType switch
            {
                StringDataT.PACKED_ASCII => DataValidator.ValidatePackedAsciiString(text),
                StringDataT.ASCII => DataValidator.ValidateAsciiString(text),
                StringDataT.BITSTRING => DataValidator.ValidateBitString(text),
                StringDataT.EUC => DataValidator.ValidateEuc(text),
                StringDataT.PASSWORD => DataValidator.ValidateEuc(text),
                StringDataT.VISIBLE => DataValidator.ValidateEuc(text),
                _ => null
            };
        }
    }
}
